/*
 * Lets the user edit, validate, save and print the output rows of one S453 board in the DataGrid
 * dgrRele. schedaS453 must be assigned before apriScheda binds its Uscite to the grid and fills
 * the list columns; the grid's edit events then enforce a chain from wired formula to unit, line
 * and zone, clearing values further down the chain and marking the control unsaved. CanClose,
 * ControllaSalvataggio and SaveOutput decide whether pending edits are saved or dropped; saving
 * serializes the whole Globals.Impianto to XML. LayoutUpdated keeps the two group labels above the
 * grid aligned with the column widths and the horizontal scroll, and StampaScheda writes the rows
 * to a PDF table.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using S040Configurazione.Classi;
using Image = System.Windows.Controls.Image;

namespace S040Configurazione.UserControls
{
    /// <summary>
    /// Logica di interazione per ucS453.xaml
    /// </summary>
    public partial class ucS453 : ITabbedMDI
    {
        /// <summary>
        /// Each value is both an index into dgrRele.Columns and the value compared with
        /// DisplayIndex in the edit handlers, so it must match the column order in the XAML and the
        /// columns must stay in that order at run time.
        /// </summary>
        private enum Colonne
        {
            Num = 0,
            Abilitato,
            T1,
            T2,
            T3,
            CT,
            NumFormulaCablata,
            Unita,
            Linea,
            Zona,
            NumFormulaComplessa,
            Descrizione
        }
        private const int Timer_infinito = 3599;
        private readonly string name;
        /// <summary>
        /// Must be set before apriScheda, SaveOutput, StampaScheda or the new-formula button run,
        /// since all of them dereference it without a null check.
        /// </summary>
        public SchedaS453 schedaS453;
        /// <summary>
        /// The grid's inner ScrollViewer, cached by GetScrollViewer; once it is found, the visual
        /// tree is not searched again.
        /// </summary>
        private ScrollViewer sv;
        /// <summary>
        /// Set by every CellEditEnding, whatever the edit action or column, and cleared only by a
        /// successful SaveOutput; it drives the prompt in CanClose and ControllaSalvataggio.
        /// </summary>
        private bool unsaved;

        public ucS453(string n)
        {
            InitializeComponent();
            name = n;
            // While a cell is being edited, the TextBoxes of the T1, T2 and T3 columns accept at
            // most 4 characters and CT accepts 1. The casts require these four columns to be
            // DataGridTextColumn.
            var Stile = new Style(typeof(TextBox));
            Stile.Setters.Add(new Setter(TextBox.MaxLengthProperty, 4));
            ((DataGridTextColumn)dgrRele.Columns[(int)Colonne.T1]).EditingElementStyle = Stile;
            ((DataGridTextColumn)dgrRele.Columns[(int)Colonne.T2]).EditingElementStyle = Stile;
            ((DataGridTextColumn)dgrRele.Columns[(int)Colonne.T3]).EditingElementStyle = Stile;
            var Stile2 = new Style(typeof(TextBox));
            Stile2.Setters.Add(new Setter(TextBox.MaxLengthProperty, 1));
            ((DataGridTextColumn)dgrRele.Columns[(int)Colonne.CT]).EditingElementStyle = Stile2;
        }

        public event delClosed CloseInitiated;

        #region ITabbedMDI Members

        public string UniqueTabName
        {
            get { return "tbS453"; }
        }

        public string Title
        {
            // Built from the "Uscita" resource and the name passed to the constructor, so tabs for
            // different boards get different titles while UniqueTabName stays fixed.
            get { return FindResource("Uscita") + " - 453 " + name; }
        }

        public string ImageSource { get { return ""; } }

        /// <summary>
        /// Returns true at once when nothing is pending; otherwise the answer comes from
        /// ControllaSalvataggio, which may save or ask the user.
        /// </summary>
        public bool CanClose(bool confermato)
        {
            return (!unsaved || ControllaSalvataggio(confermato));
        }

        public void RefreshControl()
        {
            // Clearing ItemsSource first makes apriScheda's new binding regenerate the rows even
            // when Uscite is the same collection instance.
            dgrRele.ItemsSource = null;
            apriScheda();
        }

        #endregion

        #region Stampa

        public void Stampa()
        {
            try
            {
                // The suggested file name is "S453-" plus the current time as
                // day-month-year-hourminutesecond and ".pdf". The file is launched only when
                // StampaScheda reports success; otherwise a print error message is shown. Failures
                // while writing or launching are logged by the inner catch, and failures in the
                // dialog by the outer one.
                var s = new System.Windows.Forms.SaveFileDialog();
                Globals.Stampa(ref s, "S453-" + DateTime.Now.ToString("dd-MM-yyyy-HHmmss") + ".pdf");
                Process p = new Process();
                if (s.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        if (StampaScheda(s.FileName))
                        {
                            p.EnableRaisingEvents = false;
                            p.StartInfo.FileName = s.FileName;
                            p.Start();
                        }
                        else
                        {
                            MessageBox.Show(FindResource("ErroreStampa").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    catch (Exception exc)
                    {
                        App.log.WriteLog(GetType().Name, MethodInfo.GetCurrentMethod().Name, "Errore nell'apertura della stampa", exc);
                    }
                }
            }
            catch (Exception exc1)
            {
                App.log.WriteLog(GetType().Name, MethodInfo.GetCurrentMethod().Name, "Errore nella stampa", exc1);
            }
        }

        #endregion

        #region Metodi Pubblici

        /// <summary>
        /// With confermato the data is saved first: a successful save clears unsaved, so no
        /// question is asked and the result is true. If validation fails, unsaved stays set and the
        /// user gets the Yes/No/Cancel prompt. Cancel returns false to keep the tab open, Yes
        /// returns the save result, and No returns true while leaving the edits unsaved in memory.
        /// </summary>
        public bool ControllaSalvataggio(bool confermato)
        {
            if (confermato)
                SaveOutput();
            if (unsaved)
            {
                switch (
                    MessageBox.Show(FindResource("MsgSalva").ToString(), App.App_Name, MessageBoxButton.YesNoCancel,
                        MessageBoxImage.Question))
                {
                    case MessageBoxResult.Cancel:
                        return false;
                    case MessageBoxResult.Yes:
                        return SaveOutput();
                    default:
                        return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Validation is delegated to ControlloOutput on the board; on failure a warning is shown
        /// and unsaved stays as it was. On success the whole plant in Globals.Impianto is
        /// serialized, not only this board.
        /// </summary>
        public bool SaveOutput()
        {
            //Controllo la scheda
            if (!schedaS453.ControlloOutput())
            {
                MessageBox.Show(FindResource("ucS453.avvRele").ToString(), App.App_Name, MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
                return false;
            }

            unsaved = false;
            Globals.SerializeToXml(Globals.Impianto);
            return true;
        }

        public void apriScheda()
        {
            try
            {
                // Rows are bound first and each combo column's item list is set next. Unit, line
                // and zone receive plant-wide lists here; dgrRele_PreparingCellForEdit narrows
                // line and zone per row when a cell is edited. An exception is logged and can
                // leave later columns without their lists.
                dgrRele.ItemsSource = schedaS453.Uscite;
                var c1 = (DataGridComboBoxColumn)dgrRele.Columns[(int)Colonne.NumFormulaCablata];
                c1.ItemsSource = Globals.GetFormulae(TipoScheda.S453, this);
                var c2 = (DataGridComboBoxColumn)dgrRele.Columns[(int)Colonne.NumFormulaComplessa];
                c2.ItemsSource = Globals.GetComplexFormulae(schedaS453, new List<ComboBoxItem>(), this);
                var c3 = (DataGridComboBoxColumn)dgrRele.Columns[(int)Colonne.Unita];
                c3.ItemsSource = Globals.GetUnitsForFormula(null);
                var c4 = (DataGridComboBoxColumn)dgrRele.Columns[(int)Colonne.Linea];
                c4.ItemsSource = Globals.GetLines();
                var c5 = (DataGridComboBoxColumn)dgrRele.Columns[(int)Colonne.Zona];
                c5.ItemsSource = Globals.GetZones();
            }
            catch (Exception exc)
            {
                App.log.WriteLog(GetType().Name, MethodInfo.GetCurrentMethod().Name, "Errore nell'apertura della scheda", exc);
            }
        }

        #region Gestione Eventi DataGrid

        /// <summary>
        /// Line and Zona edits get combo items from the module named in the row's Unita. Zones are
        /// filtered by NumLinea as well. When no module has that name, the editor keeps the
        /// column-wide list from apriScheda. SelectedValue is reassigned after ItemsSource so that
        /// the row's current number is shown as selected in the new list.
        /// </summary>
        private void dgrRele_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            try
            {
                if (e.Column.DisplayIndex == (int)Colonne.Linea)
                {
                    var cmb = (ComboBox)e.EditingElement;
                    var r = (OutCtr) e.Row.Item;
                    var modScheda = Globals.Impianto.GetModuleFromName(r.Unita);
                    if (modScheda != null) cmb.ItemsSource = Globals.GetLines(modScheda);
                    cmb.SelectedValue = r.NumLinea;
                }
                if (e.Column.DisplayIndex == (int)Colonne.Zona)
                {
                    var cmb = (ComboBox)e.EditingElement;
                    var r = (OutCtr) e.Row.Item;
                    var modScheda = Globals.Impianto.GetModuleFromName(r.Unita);
                    if (modScheda != null) cmb.ItemsSource = Globals.GetZones(modScheda, r.NumLinea, true);
                    cmb.SelectedValue = r.NumZona;
                }
            }
            catch (Exception exc)
            {
                App.log.WriteLog(GetType().Name, MethodInfo.GetCurrentMethod().Name, "Errore", exc);
            }
        }

        private void dgrRele_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            try
            {
                if (e.EditAction == DataGridEditAction.Commit && e.Column.DisplayIndex == (int)Colonne.NumFormulaCablata)
                {
                    var cmb = (ComboBox) e.EditingElement;
                    ((OutCtr)e.Row.Item).NumFormulaCablata = Convert.ToInt32(cmb.SelectedValue != null && cmb.SelectedValue.ToString() != "" ? cmb.SelectedValue : "0");
                    var c1 = Globals.GetCell(dgrRele, e.Row, (int)Colonne.Unita);
                    c1.Content = "";
                    ((OutCtr) e.Row.Item).Unita = "";
                    var c2 = Globals.GetCell(dgrRele, e.Row, (int)Colonne.Linea);
                    var c3 = Globals.GetCell(dgrRele, e.Row, (int)Colonne.Zona);
                    c2.Content = "0";
                    ((OutCtr)e.Row.Item).NumLinea = 0;
                    c3.Content = "0";
                    ((OutCtr)e.Row.Item).NumZona = 0;
                }
                if (e.EditAction == DataGridEditAction.Commit && e.Column.DisplayIndex == (int)Colonne.Unita)
                {
                    var cmb = (ComboBox) e.EditingElement;
                    ((OutCtr)e.Row.Item).Unita = cmb.Text;
                    var c2 = Globals.GetCell(dgrRele, e.Row, (int)Colonne.Linea);
                    var c3 = Globals.GetCell(dgrRele, e.Row, (int)Colonne.Zona);
                    c2.Content = "0";
                    ((OutCtr)e.Row.Item).NumLinea = 0;
                    c3.Content = "0";
                    ((OutCtr)e.Row.Item).NumZona = 0;
                }
                if (e.EditAction == DataGridEditAction.Commit && e.Column.DisplayIndex == (int)Colonne.Linea)
                {
                    var cmb = (ComboBox) e.EditingElement;
                    if (cmb.SelectedValue != null)
                        ((OutCtr)e.Row.Item).NumLinea = Convert.ToInt32(cmb.SelectedValue.ToString() != "" ? cmb.SelectedValue.ToString() : "0");
                    else
                        ((OutCtr)e.Row.Item).NumLinea = 0;
                    var c4 = Globals.GetCell(dgrRele, e.Row, (int)Colonne.Zona);
                    c4.Content = "0";
                    ((OutCtr)e.Row.Item).NumZona = 0;
                }
                if (e.EditAction == DataGridEditAction.Commit && e.Column.DisplayIndex == (int)Colonne.Zona)
                {
                    var cmb = (ComboBox) e.EditingElement;
                    if (cmb.SelectedValue != null)
                        ((OutCtr)e.Row.Item).NumZona = Convert.ToInt32(cmb.SelectedValue.ToString() != "" ? cmb.SelectedValue.ToString() : "0");
                    else
                        ((OutCtr)e.Row.Item).NumZona = 0;
                }
                unsaved = true;
            }
            catch (Exception exc)
            {
                App.log.WriteLog(GetType().Name, MethodInfo.GetCurrentMethod().Name, "Errore", exc);
            }
        }

        /// <summary>
        /// Editing is allowed only along the chain: Unita needs a wired formula other than 0 and
        /// outside 3 to 6, Linea also needs a non-empty Unita, and Zona also needs NumLinea other
        /// than 0. For example, formula 4 locks all three columns, and formula 2 with an empty unit
        /// allows Unita but locks Linea and Zona.
        /// </summary>
        private void dgrRele_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            try
            {
                #region Gestione Abilitazione dei Controlli
                switch (e.Column.DisplayIndex)
                {
                    case (int)Colonne.Unita:
                        if (((OutCtr)e.Row.Item).NumFormulaCablata == 0 || (((OutCtr)e.Row.Item).NumFormulaCablata >= 3 && ((OutCtr)e.Row.Item).NumFormulaCablata <= 6))
                        {
                            e.Cancel = true;
                        }
                        break;
                    case (int)Colonne.Linea:
                        if (((OutCtr)e.Row.Item).NumFormulaCablata == 0 || (((OutCtr)e.Row.Item).NumFormulaCablata >= 3 && ((OutCtr)e.Row.Item).NumFormulaCablata <= 6) || ((OutCtr)e.Row.Item).Unita == "")
                        {
                            e.Cancel = true;
                        }
                        break;
                    case (int)Colonne.Zona:
                        if (((OutCtr)e.Row.Item).NumFormulaCablata == 0 || (((OutCtr)e.Row.Item).NumFormulaCablata >= 3 && ((OutCtr)e.Row.Item).NumFormulaCablata <= 6) || ((OutCtr)e.Row.Item).Unita == "" || ((OutCtr)e.Row.Item).NumLinea == 0)
                        {
                            e.Cancel = true;
                        }
                        break;
                }
                #endregion
            }
            catch (Exception exc)
            {
                App.log.WriteLog(GetType().Name, MethodInfo.GetCurrentMethod().Name, "Errore", exc);
            }
        }

        /// <summary>
        /// Runs on every layout pass. Label1 spans the columns from the enable checkbox to CT,
        /// shifted left by the horizontal scroll offset when the scroll bar is visible and clamped
        /// at 0 once scrolled fully past them. Label2 sums the formula, unit, line and zone widths
        /// without the offset. The constants 6 and 2 are added to the summed widths.
        /// </summary>
        private void LayoutUpdated(object sender, EventArgs e)
        {
            try
            {
                //calcoliamo l'offset del contenuto dello Scrollviewer interno al datagrid
                double offset = 0;
                GetScrollViewer(dgrRele);
                if (!ReferenceEquals(null, sv))
                    if (sv.ComputedHorizontalScrollBarVisibility == Visibility.Visible)
                        offset = sv.ContentHorizontalOffset;
                //adattiamo le etichette dei gruppi alle nuove dimensioni
                var l1 = chkAbilitato.ActualWidth + NumRele.ActualWidth + TempoT1.ActualWidth + DurataT2.ActualWidth +
                         DurataT3.ActualWidth + ContatoreCT.ActualWidth - offset + 6;
                Label1.Width = l1 < 0 ? 0 : l1;
                Label2.Width = NumFormulaCablata.ActualWidth + Unita.ActualWidth + NumLinea.ActualWidth + NumZona.ActualWidth + 2;
            }
            catch (Exception exc)
            {
                App.log.WriteLog(GetType().Name, MethodInfo.GetCurrentMethod().Name, "Errore", exc);
            }
        }

        /// <summary>
        /// Depth-first walk of the visual tree that stops at the ScrollViewer named
        /// "DG_ScrollViewer". ScrollViewers with other names are searched like any other element,
        /// and the check at the top ends the rest of the walk once sv is set. If none is found, sv
        /// stays null, LayoutUpdated uses offset 0 and the search repeats on the next pass.
        /// </summary>
        private void GetScrollViewer(DependencyObject obj)
        {
            try
            {
                if (!ReferenceEquals(null, sv))
                    return;
                var scroll = obj as ScrollViewer;
                if (!ReferenceEquals(null, scroll))
                {
                    if (scroll.Name.Equals("DG_ScrollViewer"))
                        sv = scroll;
                    else
                        for (var i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                            GetScrollViewer(VisualTreeHelper.GetChild(obj, i));

                }
                else
                    for (var i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                        GetScrollViewer(VisualTreeHelper.GetChild(obj, i));
            }
            catch (Exception exc)
            {
                App.log.WriteLog(GetType().Name, MethodInfo.GetCurrentMethod().Name, "Errore", exc);
            }
        }

        #endregion

        #endregion

        #region Eventi Controlli Specifici

        /// <summary>
        /// The formula window opens only when NuovaFormula returns true on the board. The grid is
        /// rebound either way, so the complex-formula column lists any formula just created.
        /// </summary>
        private void btnNuovaFormula_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var wFormula = new Forms.wndFormula();
                wFormula.Title = (FindResource("ucScheda.NuovaFormula").ToString() + " " + schedaS453.NomeScheda);
                wFormula.ucFormula.scheda = schedaS453;
                if (wFormula.ucFormula.NuovaFormula())
                {
                    wFormula.ShowDialog();
                }
                dgrRele.ItemsSource = null;
                apriScheda();
            }
            catch (Exception exc)
            {
                App.log.WriteLog(GetType().Name, MethodInfo.GetCurrentMethod().Name, "Errore nel caricamento della nuova formula", exc);
            }
        }

        /// <summary>
        /// Only warns when ControllaOutCtr rejects the row; the commit is not cancelled, so the
        /// invalid row stays in Uscite until SaveOutput refuses it.
        /// </summary>
        private void dgrRele_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            OutCtr r = (OutCtr)e.Row.Item;
            if (!r.ControllaOutCtr())
            {
                MessageBox.Show(FindResource("ucS453.avvRele").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            
        }

        #endregion

        #region Metodi privati

        /// <summary>
        /// Writes an A4 PDF with the margins from Globals, and pdfPage handles the page events with
        /// the title. FileMode.Create overwrites an existing file of the same name. It returns true
        /// on success, and false after closing whatever was opened, so Stampa can report the error.
        /// </summary>
        private bool StampaScheda(string path)
        {
            iTextSharp.text.Document document = null;
            FileStream fs = null;
            try
            {
                string Titolo = FindResource("Output") + " - 453 " + schedaS453.NomeScheda;
                document = new iTextSharp.text.Document(iTextSharp.text.PageSize.A4, Globals.MLeft, Globals.MRight, Globals.MTopTab, Globals.MBottom);
                var pag = new pdfPage(Titolo, this, true);
                fs = new FileStream(path, FileMode.Create);
                var writer = iTextSharp.text.pdf.PdfWriter.GetInstance(document, fs);
                writer.PageEvent = pag;
                document.Open();
                iTextSharp.text.Font cellFont = iTextSharp.text.FontFactory.GetFont("Helvetica", 8, iTextSharp.text.Font.NORMAL);
                iTextSharp.text.Font headerFont = iTextSharp.text.FontFactory.GetFont("Helvetica", 8, iTextSharp.text.Font.BOLD);
                //Uscite
                if (schedaS453.Uscite.Count > 0)
                {
                    // Relative widths over ten columns that sum to 57, in a table set to full
                    // width. The description column gets 17/57, about 30%. The grid's enable and
                    // description columns are not printed.
                    int[] colsWidths = { 3, 3, 3, 3, 3, 10, 9, 3, 3, 17 };
                    var Tabella1 = new iTextSharp.text.Table(10);
                    Tabella1.Width = 100;
                    Tabella1.Spacing = 1;
                    Tabella1.Padding = 1;
                    Tabella1.BorderColor = iTextSharp.text.BaseColor.Black;
                    Tabella1.SetWidths(colsWidths);
                    Tabella1.DefaultHorizontalAlignment = iTextSharp.text.Cell.ALIGN_LEFT;
                    Tabella1.DefaultVerticalAlignment = iTextSharp.text.Cell.ALIGN_MIDDLE;
                    var c1 = new iTextSharp.text.Cell(new iTextSharp.text.Phrase("Num.", headerFont));
                    Tabella1.AddCell(c1);
                    c1 = new iTextSharp.text.Cell(new iTextSharp.text.Phrase("T1", headerFont));
                    Tabella1.AddCell(c1);
                    c1 = new iTextSharp.text.Cell(new iTextSharp.text.Phrase("T2", headerFont));
                    Tabella1.AddCell(c1);
                    c1 = new iTextSharp.text.Cell(new iTextSharp.text.Phrase("T3", headerFont));
                    Tabella1.AddCell(c1);
                    c1 = new iTextSharp.text.Cell(new iTextSharp.text.Phrase("CT", headerFont));
                    Tabella1.AddCell(c1);
                    // The second "Num." header is for the wired formula number, printed below as
                    // the number plus its resource text.
                    c1 = new iTextSharp.text.Cell(new iTextSharp.text.Phrase("Num.", headerFont));
                    Tabella1.AddCell(c1);
                    c1 = new iTextSharp.text.Cell(new iTextSharp.text.Phrase(FindResource("Unita").ToString(), headerFont));
                    Tabella1.AddCell(c1);
                    c1 = new iTextSharp.text.Cell(new iTextSharp.text.Phrase(FindResource("NumLinea").ToString(), headerFont));
                    Tabella1.AddCell(c1);
                    c1 = new iTextSharp.text.Cell(new iTextSharp.text.Phrase(FindResource("NumZona").ToString(), headerFont));
                    Tabella1.AddCell(c1);
                    c1 = new iTextSharp.text.Cell(new iTextSharp.text.Phrase(FindResource("FormulaComplessa1").ToString(), headerFont));
                    Tabella1.AddCell(c1);
                    foreach (OutCtr uscita in schedaS453.Uscite)
                    {
                        c1 = new iTextSharp.text.Cell(new iTextSharp.text.Phrase(uscita.NumOutput.ToString(), cellFont));
                        Tabella1.AddCell(c1);
                        c1 = new iTextSharp.text.Cell(new iTextSharp.text.Phrase(uscita.TempoT1.ToString(), cellFont));
                        Tabella1.AddCell(c1);
                        c1 = new iTextSharp.text.Cell(new iTextSharp.text.Phrase(uscita.DurataT2.ToString(), cellFont));
                        Tabella1.AddCell(c1);
                        c1 = new iTextSharp.text.Cell(new iTextSharp.text.Phrase(uscita.DurataT3.ToString(), cellFont));
                        Tabella1.AddCell(c1);
                        c1 = new iTextSharp.text.Cell(new iTextSharp.text.Phrase(uscita.ContatoreCT.ToString(), cellFont));
                        Tabella1.AddCell(c1);
                        if (uscita.NumFormulaCablata != 0)
                        {
                            // The label comes from the resource named "FormCablata" followed by
                            // the number, so formula 2 prints "2 - " plus resource FormCablata2.
                            // Formula 0 prints "NA".
                            c1 = new iTextSharp.text.Cell(new iTextSharp.text.Phrase(uscita.NumFormulaCablata + " - " + FindResource("FormCablata" + uscita.NumFormulaCablata), cellFont));
                        }
                        else
                        {
                            c1 = new iTextSharp.text.Cell(new iTextSharp.text.Phrase("NA", cellFont));
                        }
                        Tabella1.AddCell(c1);
                        c1 = new iTextSharp.text.Cell(new iTextSharp.text.Phrase(uscita.Unita, cellFont));
                        Tabella1.AddCell(c1);
                        c1 = new iTextSharp.text.Cell(new iTextSharp.text.Phrase(uscita.NumLinea.ToString(), cellFont));
                        Tabella1.AddCell(c1);
                        c1 = new iTextSharp.text.Cell(new iTextSharp.text.Phrase(uscita.NumZona.ToString(), cellFont));
                        Tabella1.AddCell(c1);
                        c1 = new iTextSharp.text.Cell(new iTextSharp.text.Phrase(uscita.Formula1 + " - " + FindResource("FormulaComplessa"), cellFont));
                        Tabella1.AddCell(c1);
                    }
                    document.Add(Tabella1);
                }
                // The document is closed before the stream so that the final PDF content is
                // written while the FileStream is still open.
                document.Close();
                fs.Close();
                return true;
            }
            catch (Exception exc)
            {
                if (document != null && document.IsOpen()) document.Close();
                if (fs != null) fs.Close();
                App.log.WriteLog(GetType().Name, MethodInfo.GetCurrentMethod().Name, "Errore nella stampa", exc);
                return false;
            }
        }

        #endregion
    }
}
