/*
 * Shows the zones of one line in a data grid hosted as an MDI tab, lets the user edit them in the
 * grid or in a separate zone window, and exports them to a PDF table. The host sets linea and
 * scheda, then calls apriScheda to bind linea.Zone and fill the zone-type combo. Grid edits set
 * unsaved, and CanClose routes through ControllaSalvataggio, which can serialize Globals.Impianto
 * through SaveZone. A type change in the combo sets aggiornaDS in CellEditEnding, and the next
 * CurrentCellChanged clears it by rebinding the grid. Stampa asks for a file name, StampaZone
 * writes the PDF with iTextSharp, and the file is then opened.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using S040Configurazione.Classi;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.IO;
using System.Windows.Interop;

namespace S040Configurazione.UserControls
{
    /// <summary>
    /// Interaction logic for ucZone.xaml
    /// </summary>
    public partial class ucZone : UserControl, ITabbedMDI
    {
        /// <summary>
        /// Set by dgrZone_CellEditEnding when a committed combo edit changes a zone's type, and
        /// cleared by dgrZone_CurrentCellChanged after it rebinds the grid.
        /// </summary>
        private bool aggiornaDS = false;

        /// <summary>
        /// Must be set before apriScheda, RefreshControl or StampaZone run, since they read
        /// linea.Zone and linea.NumLinea without a null check.
        /// </summary>
        public LineaS442 linea;
        public SchedaS442 scheda;

        /// <summary>
        /// True after any cell edit ends, even a cancelled one; only SaveZone sets it back to
        /// false.
        /// </summary>
        private bool unsaved = false;

        /// <summary>
        /// Holds the copy of linea taken by ObjectCopier.Clone in apriScheda.
        /// </summary>
        public LineaS442 vecchiaLinea;

        public event delClosed CloseInitiated;

        /// <summary>
        /// Column positions in dgrZone; Tipo (3) is used both to fetch the combo column and to
        /// compare against DisplayIndex.
        /// </summary>
        private enum Colonne
        {
            NumZona = 0,
            Abilitato = 1,
            Titolazione = 2,
            Tipo = 3,
            Sensori = 4,
            Moduli = 5
        };

        public ucZone()
        {
            InitializeComponent();
        }

        #region Interfaccia IMDITab
        #region proprietà

        public string UniqueTabName
        {
            get { return "tbZone"; }
        }

        public String Title
        {
            get { return this.FindResource("Zone").ToString(); }
        }

        public String ImageSource
        {
            get { return ""; }
        }

        #endregion /proprietà

        #region metodi

        /// <summary>
        /// Returns true at once when nothing is unsaved; otherwise the result of
        /// ControllaSalvataggio, which is false only when the user picks Cancel.
        /// </summary>
        public bool CanClose(bool confermato)
        {
            return unsaved ? ControllaSalvataggio(confermato) : true;
        }

        public void RefreshControl()
        {
            // Clearing ItemsSource first makes the grid rebuild its rows even though linea.Zone is
            // the same collection reference.
            dgrZone.ItemsSource = null;
            dgrZone.ItemsSource = linea.Zone;
        }

        /// <summary>
        /// Exceptions from the dialog or from opening the file are logged and swallowed, so the
        /// caller never sees a failure.
        /// </summary>
        public void Stampa()
        {
            try
            {
                System.Windows.Forms.SaveFileDialog sfdSave = new System.Windows.Forms.SaveFileDialog();
                // The suggested file name is the tab title plus a day-month-year-hourminutesecond
                // timestamp, which keeps repeated exports from sharing a name.
                Globals.Stampa(ref sfdSave, Title + "-" + DateTime.Now.ToString("dd-MM-yyyy-HHmmss") + ".pdf");
                Process proc = new Process();
                if (sfdSave.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        // The file is opened only when StampaZone returns true; on false the user
                        // sees the ErroreStampa message.
                        if (StampaZone(sfdSave.FileName))
                        {
                            proc.EnableRaisingEvents = false;
                            proc.StartInfo.FileName = sfdSave.FileName;
                            proc.Start();
                        }
                        else
                        {
                            System.Windows.MessageBox.Show(this.FindResource("ErroreStampa").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                    }
                    catch (Exception err)
                    {
                        App.log.WriteLog(this.GetType().Name, "Stampa", "Errore nell'apertura della stampa", err);
                    }
                }
            }
            catch (Exception err)
            {
                App.log.WriteLog(this.GetType().Name, "Stampa", "Errore nella stampa", err);
            }
        }

        #endregion /metodi

        #endregion /Interfaccia IMDITab

        /// <summary>
        /// With confermato true, SaveZone runs first and clears unsaved, so the Yes/No/Cancel
        /// prompt is skipped and true is returned.
        /// </summary>
        public bool ControllaSalvataggio(bool confermato)
        {
            if (confermato)
                SaveZone();
            if (unsaved)
            {
                // Yes saves and returns SaveZone's result, No returns true and leaves the edits
                // unsaved, Cancel returns false so the tab stays open.
                switch (System.Windows.MessageBox.Show(this.FindResource("MsgSalva").ToString(), App.App_Name, MessageBoxButton.YesNoCancel, MessageBoxImage.Question))
                {
                    case MessageBoxResult.Cancel:
                        return false;
                    case MessageBoxResult.Yes:
                        return SaveZone();
                    case MessageBoxResult.No:
                        return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the whole Globals.Impianto object, not only this line, so edits held in any other
        /// part of that object are saved too; as shown it always returns true.
        /// </summary>
        public bool SaveZone()
        {
            unsaved = false;

            Globals.SerializeToXml(Globals.Impianto);

            return true;
        }

        /// <summary>
        /// Binds the grid and builds the five type choices; any exception is logged and leaves the
        /// grid partly set up.
        /// </summary>
        public void apriScheda()
        {
            try
            {
                vecchiaLinea = ObjectCopier.Clone<LineaS442>(linea);
                dgrZone.ItemsSource = linea.Zone;

                // Cerco la colonna della lista dei tipi ingresso
                DataGridComboBoxColumn colonnaTipoZona = (DataGridComboBoxColumn)(dgrZone.Columns[(int)Colonne.Tipo]);
                // preparo la lista
                List<ComboBoxItem> lstItemSource = new List<ComboBoxItem>();
                ComboBoxItem item = new ComboBoxItem();
                // Runs for i = 0 to 4, so the combo holds five entries whose text comes from
                // resources TZona0 to TZona4 and whose Tag is the matching TipoZona value.
                for (int i = 0; i <= 4; i++)
                {
                    item = new ComboBoxItem();
                    item.Content = this.FindResource("TZona" + i).ToString();
                    item.Tag = (TipoZona)i;
                    lstItemSource.Add(item);
                }
                // La attacco alla colonna
                colonnaTipoZona.ItemsSource = lstItemSource;
            }
            catch (Exception err)
            {
                App.log.WriteLog(this.GetType().Name, "apriScheda", "Errore nell'apertura della scheda", err);
            }
        }

        /// <summary>
        /// Does nothing but warn when no row is selected, since SelectedIndex is -1 then.
        /// </summary>
        private void btnModifica_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (dgrZone.SelectedIndex >= 0)
                {
                    Zona zActual = (Zona)dgrZone.SelectedItem;
                    Forms.wndZona wZona = new S040Configurazione.Forms.wndZona();
                    wZona.Title = this.FindResource("ucZone.ModificaZona") + zActual.NumZona.ToString() + " - " + this.FindResource("Linea") + linea.NumLinea + " - " + this.FindResource("Unita") + " " + scheda.NomeScheda;
                    wZona.ucZona.zona = zActual;

                    wZona.ucZona.linea = linea;
                    wZona.ucZona.scheda = scheda;
                    wZona.ucZona.zona = (Zona)dgrZone.SelectedItem;

                    // apriZona must run after linea, scheda and zona are set, since those are the
                    // values the edit window works on.
                    wZona.ucZona.apriZona();

                    // ShowDialog blocks until the window closes, so the lines below read its state
                    // only after editing ends.
                    wZona.ShowDialog();

                    // Aggiorno linea con quella dentro la maschera d'editing
                    linea = wZona.ucZona.linea;

                    // Aggiorno la griglia
                    dgrZone.ItemsSource = null;
                    dgrZone.ItemsSource = linea.Zone;
                }
                else
                {
                    System.Windows.MessageBox.Show(this.FindResource("SelezionaZona").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            }
            catch (Exception err)
            {
                App.log.WriteLog(this.GetType().Name, "btnModifica_Click", "Errore nella modifica della scheda", err);
            }
        }

        #region Gestione forzata della combo all'interno della datagrid

        /// <summary>
        /// Looks up the edited zone by its number in linea and writes the new type to both that
        /// zone and the row item, keeping the two in step if they are different objects.
        /// </summary>
        private void dgrZone_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            try
            {
                Zona zModified = linea.GetZoneFromNum(((Zona)e.Row.Item).NumZona);
                aggiornaDS = false;

                if (e.EditAction == DataGridEditAction.Commit)
                {
                    // Colonna Tipo
                    if (e.Column.DisplayIndex == (int)Colonne.Tipo)
                    {
                        ComboBox cmb = (ComboBox)e.EditingElement;
                        if (cmb.SelectedValue != null)
                        {
                            // An empty SelectedValue counts as "0"; e.g. a zone of type 2 with an
                            // empty selection compares 2 against 0, so aggiornaDS becomes true and
                            // the type becomes TipoZona 0.
                            if ((int)zModified.TZona != Convert.ToInt32((cmb.SelectedValue.ToString() != "") ? cmb.SelectedValue : "0"))
                            {
                                aggiornaDS = true;
                            }
                            ((Zona)e.Row.Item).TZona = zModified.TZona = (TipoZona)(Convert.ToInt32((cmb.SelectedValue.ToString() != "") ? cmb.SelectedValue : "0"));
                        }

                        // Abilito la zona se il tipo è diverso dal primo tipo e da non utilizzata, altrimenti la disabilito
                        ((Zona)e.Row.Item).Abilitata = zModified.Abilitata = (((Zona)e.Row.Item).TZona != TipoZona.NA && ((Zona)e.Row.Item).TZona != TipoZona.NonUtilizzata) ? true : false;
                    }
                }
                // Reached for commits and cancels alike, and for any column, so any edit ending
                // marks the tab as unsaved.
                unsaved = true;
            }
            catch (Exception err)
            {
                App.log.WriteLog(this.GetType().Name, "dgrZone_CellEditEnding", "Errore", err);
            }
        }

        private void dgrZone_CurrentCellChanged(object sender, EventArgs e)
        {
            try
            {
                // CurrentCell has no column while the grid has no current cell, e.g. during the
                // rebinding below, so the handler returns early.
                if (this.dgrZone.CurrentCell.Column == null) { return; }

                // Aggiorno la datagrid per evitare che la modifica in quella cella ricopi il valore in tutta la colonna
                if (aggiornaDS)
                {
                    // Commit then cancel ends any open edit before ItemsSource is swapped, since
                    // the grid does not allow changing ItemsSource while an edit is pending.
                    dgrZone.CommitEdit();
                    dgrZone.CancelEdit();
                    dgrZone.ItemsSource = null;
                    dgrZone.ItemsSource = linea.Zone;
                    aggiornaDS = false;
                }
            }
            catch (Exception err)
            { 
                App.log.WriteLog(this.GetType().Name, "dgrZone_CurrentCellChanged", "Errore", err);
            }
        }

        #endregion /Gestione forzata della combo all'interno della datagrid

        /// <summary>
        /// Returns true after writing the PDF to path, or false after logging any exception; the
        /// error path closes the document only if it was opened and always closes the stream.
        /// </summary>
        private bool StampaZone(string path)
        {
            iTextSharp.text.Document doc = null;
            FileStream fs = null;
            try
            {
                // This local string shadows the linea field, so the field is read through
                // this.linea in the rest of the method.
                string linea = "";
                // Line number 1 uses the Ucc.Linea1 heading text; any other number, including 0,
                // uses Ucc.Linea2.
                if (this.linea.NumLinea == 1)
                {
                    linea = " - " + this.FindResource("Ucc.Linea1");
                }
                else
                {
                    linea = " - " + this.FindResource("Ucc.Linea2");
                }
                string intestazione = this.FindResource("Zone") + " " + this.FindResource("Scheda") + " " + this.scheda.NomeScheda + linea;
                doc = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4, Globals.MLeft, Globals.MRight, Globals.MTopTab, Globals.MBottom);
                // The page event object receives the heading text and this control and is attached
                // to the writer before doc.Open, so it is in place for the first page.
                pdfPage pgEvent = new pdfPage(intestazione, this, true);
                fs = new FileStream(path, FileMode.Create);
                PdfWriter writer = PdfWriter.GetInstance(doc, fs);
                writer.PageEvent = pgEvent;
                doc.Open();
                Font NormalFont = FontFactory.GetFont("Helvetica", 8, Font.NORMAL);
                Font TitleFont = FontFactory.GetFont("Helvetica", 8, Font.BOLD);

                // The table is added only when the line has at least one module; with none, the
                // PDF is closed with no zone table.
                if (this.linea.Moduli.Count > 0)
                {
                    // Relative column widths summing to 57, so e.g. the Num. column gets 3/57,
                    // about 5%, of the full table width.
                    int[] widths = new int[] { 3, 4, 16, 14, 10, 10 };
                    iTextSharp.text.Table tabellaElenco = new iTextSharp.text.Table(6);
                    tabellaElenco.Width = 100;
                    tabellaElenco.Spacing = 1;
                    tabellaElenco.Padding = 1;
                    tabellaElenco.BorderColor = iTextSharp.text.BaseColor.Black;
                    tabellaElenco.SetWidths(widths);
                    tabellaElenco.DefaultHorizontalAlignment = Element.ALIGN_LEFT;
                    tabellaElenco.DefaultVerticalAlignment = Element.ALIGN_MIDDLE;

                    iTextSharp.text.Cell cell = new iTextSharp.text.Cell(new Phrase("Num.", TitleFont));
                    tabellaElenco.AddCell(cell);
                    cell = new iTextSharp.text.Cell(new Phrase(this.FindResource("Abilitato").ToString(), TitleFont));
                    tabellaElenco.AddCell(cell);
                    cell = new iTextSharp.text.Cell(new Phrase(this.FindResource("Titolazione").ToString(), TitleFont));
                    tabellaElenco.AddCell(cell);
                    cell = new iTextSharp.text.Cell(new Phrase(this.FindResource("TipoZona").ToString(), TitleFont));
                    tabellaElenco.AddCell(cell);
                    cell = new iTextSharp.text.Cell(new Phrase(this.FindResource("Sensori").ToString(), TitleFont));
                    tabellaElenco.AddCell(cell);
                    cell = new iTextSharp.text.Cell(new Phrase(this.FindResource("Moduli").ToString(), TitleFont));
                    tabellaElenco.AddCell(cell);

                    foreach (Zona loop in this.linea.Zone)
                    {
                        cell = new iTextSharp.text.Cell(new Phrase(loop.NumZona.ToString(), NormalFont));
                        tabellaElenco.AddCell(cell);
                        cell = new iTextSharp.text.Cell(new Phrase((loop.Abilitata ? "X" : " "), NormalFont));
                        tabellaElenco.AddCell(cell);
                        cell = new iTextSharp.text.Cell(new Phrase(loop.Titolazione, NormalFont));
                        tabellaElenco.AddCell(cell);
                        // The type text uses the same TZona resource keys as the grid combo, e.g.
                        // a zone of type 2 prints the TZona2 text.
                        cell = new iTextSharp.text.Cell(new Phrase(this.FindResource("TZona" + (int)loop.TZona).ToString(), NormalFont));
                        tabellaElenco.AddCell(cell);
                        cell = new iTextSharp.text.Cell(new Phrase(loop.sSensori, NormalFont));
                        tabellaElenco.AddCell(cell);
                        cell = new iTextSharp.text.Cell(new Phrase(loop.sModuli, NormalFont));
                        tabellaElenco.AddCell(cell);
                    }
                    doc.Add(tabellaElenco);
                }

                // The document is closed before the stream so iTextSharp can finish writing the
                // file before the handle is released.
                doc.Close();
                fs.Close();
                return true;
            }
            catch (Exception err)
            {
                if (doc != null && doc.IsOpen()) doc.Close();
                if (fs != null) fs.Close();
                App.log.WriteLog(this.GetType().Name, "StampaZone", "Errore nella stampa", err);
                return false;
            }
        }

    }
}
