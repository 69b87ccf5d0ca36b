/*
 * Shows the sensors of one board line in an editable grid inside a tab. As cells are committed it
 * keeps each sensor's model, type, enabled flag and zone in step with the line's zone lists, and
 * it can export the same rows as a PDF table. The host must set linea, scheda and parent before
 * apriScheda runs, because that method binds the grid to linea.Sensori and fills the model and
 * zone combo columns. Committed edits set unsaved, which CanClose and ControllaSalvataggio use to
 * decide whether to prompt. aggiornaDS carries a pending grid rebind from CellEditEnding to
 * CurrentCellChanged.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml.Serialization;

using iTextSharp.text;
using iTextSharp.text.pdf;
using Microsoft.Win32;

using S040Configurazione.Classi;
using S040Configurazione.Forms;

namespace S040Configurazione.UserControls
{
    /// <summary>
    /// Logica di interazione per ucSensori.xaml
    /// </summary>
    public partial class ucSensori : UserControl, ITabbedMDI
    {
        /// <summary>
        /// Set when a model edit needs the grid re-shown; the rebind itself waits for
        /// CurrentCellChanged, after the edit has finished.
        /// </summary>
        bool aggiornaDS = false;
        public LineaS442 linea;
        public wndMain parent;
        public SchedaS442 scheda;

        /// <summary>
        /// True after a committed edit until SaveSensori runs; it decides whether closing the tab
        /// asks the user.
        /// </summary>
        private bool unsaved;
        /// <summary>
        /// The values index dgrSensori.Columns, so their order must match the columns declared in
        /// the grid; the edit handlers also compare them with DisplayIndex, which holds only while
        /// the columns stay in declared order.
        /// </summary>
        private enum Colonne { NumSensore, Abilitato, Titolazione, Modello, Zona };

        // Delegate
        public event delClosed CloseInitiated;

        public ucSensori()
        {
            this.InitializeComponent();

            var style = new Style(typeof(TextBox));
            // Limits typing in the Titolazione cell editor to 21 characters.
            style.Setters.Add(new Setter(TextBox.MaxLengthProperty, 21));
            ((DataGridTextColumn)(dgrSensori.Columns[(int)Colonne.Titolazione])).EditingElementStyle = style;
        }

        #region ITabbedMDI Members
        public string UniqueTabName
        {
            get
            {
                return "tbSensori";
            }
        }
        public string Title
        {
            get { return this.FindResource("Sensori").ToString(); }
        }
        public string ImageSource
        {
            get { return ""; }
        }
        public bool CanClose(bool confermato)
        {
            // With pending edits the decision goes to ControllaSalvataggio; otherwise the tab can
            // always close.
            if (unsaved)
                return ControllaSalvataggio(confermato);
            else
                return true;
        }
        public void RefreshControl()
        {
            apriScheda();
        }
        #endregion

        #region Stampa
        public void Stampa()
        {
            try
            {
                System.Windows.Forms.SaveFileDialog dlgFileSave = new System.Windows.Forms.SaveFileDialog();
                // Globals.Stampa prepares the dialog with a suggested name that carries the
                // current time down to the second, so repeated exports get distinct names.
                Globals.Stampa(ref dlgFileSave, this.FindResource("Sensori") + "-" + DateTime.Now.ToString("dd-MM-yyyy-HHmmss") + ".pdf");

                System.Diagnostics.Process pdfProcess = new System.Diagnostics.Process();

                if (dlgFileSave.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        // The file is handed to Process.Start only when the export succeeds; a
                        // failure shows the ErroreStampa message instead.
                        if (StampaSensori(dlgFileSave.FileName))
                        {
                            pdfProcess.EnableRaisingEvents = false;
                            pdfProcess.StartInfo.FileName = dlgFileSave.FileName;
                            pdfProcess.Start();
                        }
                        else
                        {
                            MessageBox.Show(this.FindResource("ErroreStampa").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Failures while writing or opening the PDF are logged, not shown to the
                        // user.
                        App.log.WriteLog(this.GetType().Name, "Stampa", "Errore nell'apertura della stampa", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "Stampa", "Errore nella stampa", ex);
            }
        }
        #endregion
        #region Public
        /// <summary>
        /// With confermato true it saves first, which clears unsaved, so no prompt appears and it
        /// returns true. Otherwise pending changes raise a Yes/No/Cancel question: Cancel returns
        /// false to keep the tab open, Yes saves and returns true, and No returns true but leaves
        /// unsaved set.
        /// </summary>
        public bool ControllaSalvataggio(bool confermato)
        {
            if (confermato)
                SaveSensori();
            if (unsaved)
            {
                switch (MessageBox.Show(this.FindResource("MsgSalva").ToString(), App.App_Name, MessageBoxButton.YesNoCancel, MessageBoxImage.Question))
                {
                    case MessageBoxResult.Cancel:
                        return false;
                    case MessageBoxResult.Yes:
                        return SaveSensori();
                    default:
                        return true;
                }
            }
            return true;
        }
        /// <summary>
        /// Clears unsaved before writing and serialises the whole Globals.Impianto, not only this
        /// line; as shown it always returns true.
        /// </summary>
        public bool SaveSensori()
        {
            unsaved = false;
            Globals.SerializeToXml(Globals.Impianto);
            return true;
        }
        public void apriScheda()
        {
            try
            {
                // Setting null first forces the grid to rebuild its rows even when linea.Sensori
                // is the same list as before.
                dgrSensori.ItemsSource = null;
                dgrSensori.ItemsSource = linea.Sensori;

                // ModelloSensore
                List<ComboBoxItem> lstModelloSensori = new List<ComboBoxItem>();
                DataGridComboBoxColumn c = (DataGridComboBoxColumn)(dgrSensori.Columns[(int)Colonne.Modello]);
                ComboBoxItem cbi = new ComboBoxItem();
                // Models 0 to 3 take their labels from the resources MSensore0 to MSensore3; each
                // Tag holds the matching ModelloSensore value.
                for (int i = 0; i <= 3; i++)
                {
                    cbi = new ComboBoxItem();
                    cbi.Content = (this.FindResource("MSensore" + i)).ToString();
                    cbi.Tag = (ModelloSensore)i;
                    lstModelloSensori.Add(cbi);
                }

                // BaseIndirizzata is offered only when at least one sensor on this line already
                // has the BaseIndirizzata type.
                if (linea.Sensori.FindAll(delegate(Sensore s) { return s.TSensore == TipoSensore.BaseIndirizzata; }).Count > 0)
                {
                    cbi = new ComboBoxItem();
                    cbi.Content = "BaseIndirizzata";
                    cbi.Tag = ModelloSensore.BaseIndirizzata;
                    lstModelloSensori.Add(cbi);
                }
                c.ItemsSource = lstModelloSensori;

                // NumZona
                c = (DataGridComboBoxColumn)(dgrSensori.Columns[(int)Colonne.Zona]);
                // Zone choices come from Globals.GetZones for this board and line number.
                c.ItemsSource = Globals.GetZones(scheda, linea.NumLinea, false);
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "apriScheda", "Errore nell'apertura della scheda", ex);
            }
        }
        #endregion
        #region Events
        /// <summary>
        /// Applies a committed model or zone edit to both the row item and the sensor that linea
        /// returns for the same number. It then refreshes the parent's zones and marks the tab
        /// unsaved.
        /// </summary>
        private void dgrSensori_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            try
            {
                Sensore s = linea.GetSensorFromNum(((Sensore)e.Row.Item).NumSensore);

                int OldNumZona = 0;
                // Cleared at every edit end; only a model change below sets it again.
                aggiornaDS = false;

                if (e.EditAction == DataGridEditAction.Commit && e.Column.DisplayIndex == (int)Colonne.Modello)
                {
                    ComboBox cb = (ComboBox)(e.EditingElement);
                    if (cb.SelectedValue != null)
                    {
                        // An empty selection counts as 0. Choosing Sconosciuto is refused: the
                        // cell and the row go back to s's current model, a warning appears, and
                        // the return skips the zone handling, the parent refresh and unsaved.
                        if (Convert.ToInt32(cb.SelectedValue.ToString() != "" ? cb.SelectedValue : "0") == (int)ModelloSensore.Sconosciuto)
                        {
                            cb.SelectedValue = ((Sensore)e.Row.Item).MSensore = s.MSensore;
                            MessageBox.Show(this.FindResource("ErroreModelloSconosciuto").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            aggiornaDS = true;
                            return;
                        }
                        else if (s.MSensore != (ModelloSensore)Convert.ToInt32(cb.SelectedValue.ToString() != "" ? cb.SelectedValue : "0"))
                        {
                            // A different model asks for a rebind so the other cells of the row
                            // show the new state.
                            aggiornaDS = true;
                        }

                        // Writes the model to s and to the row, then derives the type: NA gives
                        // NA, R102 gives Automatico and R104 gives FiammaIR; any other model keeps
                        // its current type.
                        switch (s.MSensore = ((Sensore)e.Row.Item).MSensore = (ModelloSensore)Convert.ToInt32(cb.SelectedValue.ToString() != "" ? cb.SelectedValue : "0"))
                        {
                            case ModelloSensore.NA:
                                s.TSensore = ((Sensore)e.Row.Item).TSensore = TipoSensore.NA;
                                break;
                            case ModelloSensore.R102:
                                s.TSensore = ((Sensore)e.Row.Item).TSensore = TipoSensore.Automatico;
                                break;
                            case ModelloSensore.R104:
                                s.TSensore = ((Sensore)e.Row.Item).TSensore = TipoSensore.FiammaIR;

                                break;
                        }
                    }

                    // NA clears the zone in the cell, in the data and in the zone's sensor list.
                    // A sensor counts as enabled exactly when its model is not NA.
                    if (((Sensore)e.Row.Item).MSensore == ModelloSensore.NA)
                    {
                        DataGridCell dgCell = Globals.GetCell(dgrSensori, e.Row, (int)Colonne.Zona);
                        dgCell.Content = "0";
                        // Zone 0 means no zone, so the zone list lookup happens only for a nonzero
                        // zone.
                        if (s.NumZona != 0) linea.GetZoneFromNum(s.NumZona).Sensori.Remove(((Sensore)e.Row.Item).NumSensore);
                        ((Sensore)e.Row.Item).NumZona = s.NumZona = 0;
                    }
                    ((Sensore)e.Row.Item).Abilitato = s.Abilitato = (((Sensore)e.Row.Item).MSensore != ModelloSensore.NA);
                }
                else if (e.EditAction == DataGridEditAction.Commit && e.Column.DisplayIndex == (int)Colonne.Zona)
                {
                    ComboBox cb = (ComboBox)(e.EditingElement);
                    if (cb.SelectedValue != null)
                    {
                        // Captured before the overwrite so the sensor can leave its previous
                        // zone's list.
                        OldNumZona = s.NumZona;

                        ((Sensore)e.Row.Item).NumZona = s.NumZona = Convert.ToInt32(cb.SelectedValue.ToString() != "" ? cb.SelectedValue : "0");

                        Zona zOld = linea.GetZoneFromNum(OldNumZona);
                        Zona zNew = linea.GetZoneFromNum(((Sensore)e.Row.Item).NumZona);
                        // For example, moving sensor 5 from zone 2 to zone 3 removes 5 from zone
                        // 2's list and adds it to zone 3's; coming from zone 0 nothing is removed.
                        if (OldNumZona != 0)
                        {
                            if (OldNumZona != Convert.ToInt32(cb.SelectedValue.ToString() != "" ? cb.SelectedValue : "0") && zOld.Sensori.Contains(((Sensore)e.Row.Item).NumSensore))
                            {
                                zOld.Sensori.Remove(((Sensore)e.Row.Item).NumSensore);
                            }
                        }
                        // The Contains check keeps the zone list free of duplicates when the same
                        // zone is picked again.
                        if (!zNew.Sensori.Contains(((Sensore)e.Row.Item).NumSensore))
                        {
                            zNew.Sensori.Add(((Sensore)e.Row.Item).NumSensore);
                        }
                    }
                }

                // Reached after every edit end that does not return early, including cancelled
                // edits and other columns, so those also mark the tab unsaved.
                parent.AggiornaZone();

                unsaved = true;
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "dgrSensori_CellEditEnding", "Errore", ex);
            }
        }
        /// <summary>
        /// Together with the NA branch in CellEditEnding, this keeps every NA sensor at zone 0.
        /// </summary>
        private void dgrSensori_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            try
            {
                // The zone cannot be edited while the model is NA.
                if (e.Column.DisplayIndex == (int)Colonne.Zona && ((Sensore)e.Row.Item).MSensore == ModelloSensore.NA)
                    e.Cancel = true;
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "dgrSensori_BeginningEdit", "Errore", ex);
            }
        }
        private void dgrSensori_CurrentCellChanged(object sender, EventArgs e)
        {
            try
            {
                // CommitEdit and then CancelEdit end any edit still open before ItemsSource is
                // reset, which the grid does not allow during an edit.
                if (dgrSensori.CurrentCell.Column != null && aggiornaDS)
                {
                    dgrSensori.CommitEdit();
                    dgrSensori.CancelEdit();

                    dgrSensori.ItemsSource = null;
                    dgrSensori.ItemsSource = linea.Sensori;

                    aggiornaDS = false;
                }
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "dgrSensori_CurrentCellChanged", "Errore", ex);
            }
        }
        #endregion

        # region Private
        /// <summary>
        /// Writes an A4 PDF to path, with pdfPage handling the page events, and adds a five-column
        /// table of the line's sensors. If anything throws it closes whatever was opened, logs the
        /// error and returns false.
        /// </summary>
        private bool StampaSensori(string path)
        {
            Document document = null;
            FileStream fs = null;
            try
            {
                string titoloLinea = "";
                if (this.linea.NumLinea == 1)
                    titoloLinea = " - " + this.FindResource("Ucc.Linea1");
                else
                    titoloLinea = " - " + this.FindResource("Ucc.Linea2");
                string titolo = this.FindResource("Sensori") + " " + this.FindResource("Scheda") + " " + this.scheda.NomeScheda + titoloLinea;

                document = new Document(iTextSharp.text.PageSize.A4, Globals.MLeft, Globals.MRight, Globals.MTopTab, Globals.MBottom);
                pdfPage evento = new pdfPage(titolo, this, true);
                // FileMode.Create overwrites any file that already exists at path.
                fs = new FileStream(path, FileMode.Create);
                PdfWriter writer = PdfWriter.GetInstance(document, fs);
                writer.PageEvent = evento;

                document.Open();
                Font f = FontFactory.GetFont("Helvetica", 8, Font.NORMAL);
                Font fb = FontFactory.GetFont("Helvetica", 8, Font.BOLD);

                // With no sensors the table is skipped, and the document is still written and
                // reported as a success.
                if (this.linea.Sensori.Count > 0)
                {
                    // Relative widths out of a total of 57: the Titolazione column gets 18/57,
                    // about 32% of the table width.
                    int[] widths = new int[] { 3, 4, 18, 16, 16 };
                    Table tSensori = new Table(5);
                    tSensori.Width = 100;
                    tSensori.Spacing = 1;
                    tSensori.Padding = 1;
                    tSensori.BorderColor = iTextSharp.text.BaseColor.Black;
                    tSensori.SetWidths(widths);
                    tSensori.DefaultHorizontalAlignment = Element.ALIGN_LEFT;
                    tSensori.DefaultVerticalAlignment = Element.ALIGN_MIDDLE;
                    // Bold header cells, in the same order as the grid columns.
                    Cell cSensori = new Cell(new Phrase("Num.", fb));
                    tSensori.AddCell(cSensori);
                    cSensori = new Cell(new Phrase(this.FindResource("Abilitato").ToString(), fb));
                    tSensori.AddCell(cSensori);
                    cSensori = new Cell(new Phrase(this.FindResource("Titolazione").ToString(), fb));
                    tSensori.AddCell(cSensori);
                    cSensori = new Cell(new Phrase(this.FindResource("ModelloSensore").ToString(), fb));
                    tSensori.AddCell(cSensori);
                    cSensori = new Cell(new Phrase(this.FindResource("NumZona").ToString(), fb));
                    tSensori.AddCell(cSensori);
                    foreach (Sensore s in this.linea.Sensori)
                    {
                        cSensori = new Cell(new Phrase(s.NumSensore.ToString(), f));
                        tSensori.AddCell(cSensori);
                        // An enabled sensor prints X; otherwise the cell holds a blank.
                        cSensori = new Cell(new Phrase((s.Abilitato)?"X":" ", f));
                        tSensori.AddCell(cSensori);
                        cSensori = new Cell(new Phrase(s.Titolazione, f));
                        tSensori.AddCell(cSensori);
                        // The label resource is MSensore followed by the model's numeric value,
                        // for example MSensore2 for value 2.
                        cSensori = new Cell(new Phrase(this.FindResource("MSensore" + (int)s.MSensore).ToString(), f));
                        tSensori.AddCell(cSensori);
                        // Zone 0 prints a blank; any other zone prints that zone's title from the
                        // line.
                        cSensori = new Cell(new Phrase((s.NumZona == 0)?" ":this.linea.GetZoneFromNum(s.NumZona).sTitolazione, f));
                        tSensori.AddCell(cSensori);
                    }
                    document.Add(tSensori);
                }

                // The document is closed before the stream it writes to.
                document.Close();
                fs.Close();
                return true;
            }
            catch (Exception ex)
            {
                // Closes the document only if it was opened, since the failure may come before
                // document.Open.
                if (document != null && document.IsOpen()) document.Close();
                if (fs != null) fs.Close();
                App.log.WriteLog(this.GetType().Name, "StampaSensori", "Errore nella stampa", ex);
                return false;
            }
        }
        #endregion
    }
}
