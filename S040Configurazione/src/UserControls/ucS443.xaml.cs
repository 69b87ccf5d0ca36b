/*
 * Edits the relay rows of an S443 card in a DataGrid, saves the whole plant to XML and exports the
 * rows as a PDF table. The host sets the public schedaS443 field and then calls apriScheda,
 * directly or through RefreshControl, which binds the relay list and fills the combo-box columns.
 * Three edit handlers chain the hardwired-formula, unit, line and zone columns: BeginningEdit
 * locks a column until the ones before it are set, PreparingCellForEdit narrows the line and zone
 * choices to the row's unit, and CellEditEnding resets the dependent columns and marks the control
 * unsaved. That flag drives CanClose and ControllaSalvataggio, which may call SaveRele. Columns
 * are addressed through the Colonne enum, so its values must follow the grid's column order.
 */
using S040Configurazione.Classi;
using S040Configurazione.Forms;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.IO;
using System.Windows.Controls.Primitives;

namespace S040Configurazione.UserControls
{
    /// <summary>
    /// Interaction logic for ucS443.xaml
    /// </summary>
    public partial class ucS443 : System.Windows.Controls.UserControl, ITabbedMDI
    {
        /// <summary>
        /// Set by the constructor and read only by Title.
        /// </summary>
        private string name;
        /// <summary>
        /// Must be assigned before apriScheda, SaveRele, StampaScheda or the new-formula button
        /// run, because all of them dereference it without a null check.
        /// </summary>
        public SchedaS443 schedaS443;
        /// <summary>
        /// Cached by GetScrollViewer on its first successful search and never searched for again
        /// after that.
        /// </summary>
        private ScrollViewer sv;
        /// <summary>
        /// Set after any cell edit that ends without an exception, and cleared only by a SaveRele
        /// call that passes validation.
        /// </summary>
        private bool unsaved = false;
        /// <summary>
        /// Backing delegate list for the CloseInitiated accessors below.
        /// </summary>
        delClosed closeInitiated;

        /// <summary>
        /// The name passed in becomes the last part of the tab title.
        /// </summary>
        public ucS443(string n)
        {
            InitializeComponent();

            name = n;
            // Applied only as an editing style, so T1, T2 and T3 accept at most 4 typed characters
            // while their displayed values are left as they are.
            Style ss = new Style(typeof(System.Windows.Controls.TextBox));
            ss.Setters.Add(new Setter(System.Windows.Controls.TextBox.MaxLengthProperty, 4));

            ((DataGridTextColumn)dgrRele.Columns[(int)Colonne.T1]).EditingElementStyle = ss;
            ((DataGridTextColumn)dgrRele.Columns[(int)Colonne.T2]).EditingElementStyle = ss;
            ((DataGridTextColumn)dgrRele.Columns[(int)Colonne.T3]).EditingElementStyle = ss;
            // The CT column gets its own style, which allows a single character.
            Style ssCT = new Style(typeof(System.Windows.Controls.TextBox));
            ssCT.Setters.Add(new Setter(System.Windows.Controls.TextBox.MaxLengthProperty, 1));
            ((DataGridTextColumn)dgrRele.Columns[(int)Colonne.CT]).EditingElementStyle = ssCT;
        }

        /// <summary>
        /// Evento chiusura dialogo
        /// </summary>
        public event delClosed CloseInitiated
        {
            // Lock-free add: if another thread replaced closeInitiated between the read and the
            // swap, CompareExchange returns the newer delegate and the loop retries with it, so
            // no subscriber is lost.
            add
            {
                delClosed prevHandler;
                delClosed handler = closeInitiated;
                do
                {
                    prevHandler = handler;
                    delClosed newHandler = (delClosed)Delegate.Combine(prevHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange<delClosed>(ref closeInitiated, newHandler, prevHandler);
                }
                while (handler != prevHandler);
            }
            // Same retry loop as add, using Delegate.Remove; removing a handler that was never
            // added leaves the list unchanged.
            remove
            {
                delClosed prevHandler;
                delClosed handler = closeInitiated;
                do
                {
                    prevHandler = handler;
                    delClosed newHandler = (delClosed)Delegate.Remove(prevHandler, value);
                    handler = System.Threading.Interlocked.CompareExchange<delClosed>(ref closeInitiated, newHandler, prevHandler);
                }
                while (handler != prevHandler);
            }
        }

        /// <summary>
        /// Ritorna il nome univoco della scheda 
        /// </summary>
        public string UniqueTabName
        {
            get
            {
                // Constant, so every instance reports the same tab name whichever card it shows.
                return "tbS443";
            }
        }
        /// <summary>
        /// Ritorna il titolo della scheda
        /// </summary>
        public string Title
        {
            get
            {
                // Built from the localized "Rele" resource, for example name "X" gives "<Rele
                // text> - 443 X"; FindResource throws if the key is missing.
                return (string)this.FindResource("Rele") + " - 443 " + name;
            }
        }
        /// <summary>
        /// Ritorna la sorgente dell'immagine da visualizzare sulla scheda
        /// </summary>
        public string ImageSource
        {
            get
            {
                // No image path is supplied for the tab.
                return "";
            }
        }
        /// <summary>
        /// Ritorna se è possibile procedere alla chiusura
        /// </summary>
        public bool CanClose(bool confermato)
        {
            // With nothing unsaved it closes at once; otherwise ControllaSalvataggio decides, and
            // it may save or prompt.
            if (!unsaved || ControllaSalvataggio(confermato))
                return true;
            return false;
        }
        /// <summary>
        /// Pulisce e riassegna i dati della schermata
        /// </summary>
        public void RefreshControl()
        {
            // Clearing the source first means that assigning the same collection again in
            // apriScheda still rebuilds the rows and repopulates the combo columns.
            dgrRele.ItemsSource = null;
            apriScheda();
        }

        /// <summary>
        /// Asks for a target path, writes the PDF through StampaScheda and then opens the result.
        /// </summary>
        public void Stampa()
        {
            try
            {
                System.Windows.Forms.SaveFileDialog f = new System.Windows.Forms.SaveFileDialog();
                // The suggested file name carries the current time in dd-MM-yyyy-HHmmss form, so
                // repeated prints get distinct names; Globals.Stampa receives the dialog by
                // reference to prepare it.
                Globals.Stampa(ref f, "S443-" + System.DateTime.Now.ToString("dd-MM-yyyy-HHmmss") + ".pdf");

                Process p = new Process();
                if (f.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        if (StampaScheda(f.FileName))
                        {
                            // Starts the saved PDF itself as the process, so it opens in whatever
                            // program the system associates with the file.
                            p.EnableRaisingEvents = false;
                            p.StartInfo.FileName = f.FileName;
                            p.Start();
                        }
                        else
                        {
                            // StampaScheda has already logged the cause; the user only gets a
                            // generic error.
                            System.Windows.MessageBox.Show(this.FindResource("ErroreStampa").ToString(),
                             App.App_Name,
                             MessageBoxButton.OK,
                             MessageBoxImage.Error);
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure to launch the viewer is logged only, with no message to the
                        // user.
                        App.log.WriteLog(this.GetType().Name, "Stampa", "Errore nell'apertura della stampa", e);
                    }
                }
            }
            catch (Exception e)
            {
                App.log.WriteLog(this.GetType().Name, "Stampa", "Errore nella stampa", e);
            }
        }
        /// <summary>
        /// Controlla il salvataggio
        /// </summary>
        public bool ControllaSalvataggio(bool confermato)
        {
            // When confirmed, it first tries a silent save. If that passes validation, unsaved
            // becomes false and the prompt below is skipped. If it fails, the validation warning
            // appears and the prompt still follows.
            if (confermato)
                SaveRele();
            if (unsaved)
            {
                MessageBoxResult res =
                    System.Windows.MessageBox.Show(this.FindResource("MsgSalva").ToString(),
                    App.App_Name,
                    MessageBoxButton.YesNoCancel,
                    MessageBoxImage.Question);

                // Cancel keeps the tab open. Yes returns the save result, so a failed validation
                // also keeps it open. No returns true without saving, but the edited Rele objects
                // keep their in-memory changes.
                if (res == MessageBoxResult.Cancel)
                    return false;
                if (res == MessageBoxResult.Yes)
                    return SaveRele();
            }
            return true;
        }
        /// <summary>
        /// Salva le modifiche allo schema
        /// </summary>
        public bool SaveRele()
        {
            // On a validation failure nothing is written and unsaved keeps its value.
            if (!schedaS443.ControlloRele())
            {
                System.Windows.MessageBox.Show(this.FindResource("ucS443.avvRele").ToString(),
                    App.App_Name,
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);

                return false;
            }
            unsaved = false;
            // Writes the whole Globals.Impianto object, not only this card.
            Globals.SerializeToXml(Globals.Impianto);
            return true;
        }
        /// <summary>
        /// Apre la scheda
        /// </summary>
        public void apriScheda()
        {
            try
            {
                // The relay list is bound before the combo sources are filled; each column's list
                // is replaced on every call.
                dgrRele.ItemsSource = schedaS443.Relee;

                DataGridComboBoxColumn cb = (DataGridComboBoxColumn)dgrRele.Columns[(int)Colonne.NumFormulaCablata];
                // Hardwired formulas come from the list kept for the S443 card type.
                cb.ItemsSource = Globals.GetFormulae(TipoScheda.S443, this);

                cb = (DataGridComboBoxColumn)dgrRele.Columns[(int)Colonne.NumFormulaComplessa];
                // Complex formulas defined for this card, collected into a new empty list.
                cb.ItemsSource = Globals.GetComplexFormulae(schedaS443, new List<ComboBoxItem>(), this);

                cb = (DataGridComboBoxColumn)dgrRele.Columns[(int)Colonne.Unita];
                // One unit list shared by all rows; only the line and zone editors get per-row
                // lists, in PreparingCellForEdit.
                cb.ItemsSource = Globals.GetUnitsForFormula(null);

                cb = (DataGridComboBoxColumn)dgrRele.Columns[(int)Colonne.Linea];
                // These column-wide line and zone lists serve for display; the editing combo's
                // list is replaced per row when a cell enters edit mode.
                cb.ItemsSource = Globals.GetLines();

                cb = (DataGridComboBoxColumn)dgrRele.Columns[(int)Colonne.Zona];
                cb.ItemsSource = Globals.GetZones();
            }
            catch (Exception e)
            {
                // On an exception the grid may be left with only some combo columns filled.
                App.log.WriteLog(this.GetType().Name, "apriScheda", "Errore nell'apertura della scheda", e);
            }
        }

        private void dgrRele_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            try
            {
                // The column is identified by display position, so this matches only while columns
                // keep the enum order.
                if ((Colonne)e.Column.DisplayIndex == Colonne.Linea)
                {
                    ComboBox c = (ComboBox)e.EditingElement;
                    Rele r = (Rele)e.Row.Item;
                    // If no module has the row's unit name, the editor keeps the column-wide list.
                    Scheda s = Globals.Impianto.GetModuleFromName(r.Unita);
                    if (s != null)
                        c.ItemsSource = Globals.GetLines(s);
                    // The value is assigned again after the source changes, so the row's current
                    // line stays selected.
                    c.SelectedValue = r.NumLinea;
                }
                if ((Colonne)e.Column.DisplayIndex == Colonne.Zona)
                {
                    ComboBox c = (ComboBox)e.EditingElement;
                    Rele r = (Rele)e.Row.Item;
                    Scheda s = Globals.Impianto.GetModuleFromName(r.Unita);
                    // Zones are narrowed to the row's unit and its chosen line.
                    if (s != null)
                        c.ItemsSource = Globals.GetZones(s, r.NumLinea, true);
                    c.SelectedValue = r.NumZona;
                }
            }
            catch (Exception err)
            {
                App.log.WriteLog(this.GetType().Name, "dgrRele_PreparingCellForEdit", "Errore", err);
            }
        }

        private void dgrRele_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            try
            {
                Rele r = null;
                // Every branch requires Commit, so a cancelled edit changes no data.
                if (e.EditAction == DataGridEditAction.Commit && (Colonne)e.Column.DisplayIndex == Colonne.NumFormulaCablata)
                {
                    // An empty or missing selected value is stored as 0.
                    ComboBox c = (ComboBox)e.EditingElement;
                    ((Rele)e.Row.Item).NumFormulaCablata = Convert.ToInt32(c.SelectedValue != null && c.SelectedValue.ToString() != "" ? c.SelectedValue : "0");

                    // resetto la scheda
                    DataGridCell dc = Globals.GetCell(dgrRele, e.Row, (int)Colonne.Unita);
                    // A new hardwired formula invalidates unit, line and zone. Both the displayed
                    // cells and the Rele fields are cleared, so the grid shows the reset without a
                    // rebind.
                    dc.Content = "";
                    r = ((Rele)e.Row.Item);
                    r.Unita = "";

                    DataGridCell dcl = Globals.GetCell(dgrRele, e.Row, (int)Colonne.Linea);
                    DataGridCell dcz = Globals.GetCell(dgrRele, e.Row, (int)Colonne.Zona);

                    dcl.Content = "0";
                    r.NumLinea = 0;

                    dcz.Content = "0";
                    r.NumZona = 0;
                }
                if (e.EditAction == DataGridEditAction.Commit && (Colonne)e.Column.DisplayIndex == Colonne.Unita)
                {
                    ComboBox c = (ComboBox)e.EditingElement;
                    r = ((Rele)e.Row.Item);
                    // The unit is taken from the combo's Text, not SelectedValue, and a new unit
                    // resets line and zone to 0.
                    r.Unita = c.Text;

                    DataGridCell dcl = Globals.GetCell(dgrRele, e.Row, (int)Colonne.Linea);
                    DataGridCell dcz = Globals.GetCell(dgrRele, e.Row, (int)Colonne.Zona);

                    dcl.Content = "0";
                    r.NumLinea = 0;

                    dcz.Content = "0";
                    r.NumZona = 0;
                }
                // A null or empty selection stores 0, and "3" stores 3. A non-numeric value makes
                // Convert throw; the catch logs it, and unsaved is then not set.
                if (e.EditAction == DataGridEditAction.Commit && (Colonne)e.Column.DisplayIndex == Colonne.Linea)
                {
                    ComboBox c = (ComboBox)e.EditingElement;
                    if (c.SelectedValue != null)
                        ((Rele)e.Row.Item).NumLinea = Convert.ToInt32(c.SelectedValue.ToString() != "" ? c.SelectedValue.ToString() : "0");
                    else
                        ((Rele)e.Row.Item).NumLinea = 0;

                    DataGridCell dcz = Globals.GetCell(dgrRele, e.Row, (int)Colonne.Zona);

                    // A new line invalidates the zone, which is reset to 0.
                    dcz.Content = "0";
                    r = ((Rele)e.Row.Item);
                    r.NumZona = 0;
                }
                // Zone is last in the chain, so nothing depends on it.
                if (e.EditAction == DataGridEditAction.Commit && (Colonne)e.Column.DisplayIndex == Colonne.Zona)
                {
                    ComboBox c = (ComboBox)e.EditingElement;
                    if (c.SelectedValue != null)
                        ((Rele)e.Row.Item).NumZona = Convert.ToInt32(c.SelectedValue.ToString() != "" ? c.SelectedValue.ToString() : "0");
                    else
                        ((Rele)e.Row.Item).NumZona = 0;
                }
                // Reached for every column and every edit action, including cancelled edits,
                // provided no branch threw.
                unsaved = true;
            }
            catch (Exception err)
            {
                App.log.WriteLog(this.GetType().Name, "dgrRele_CellEditEnding", "Errore", err);
            }
        }

        private void dgrRele_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            try
            {
                // Locks each system column until the ones before it are set. For example,
                // NumFormulaCablata 4 locks unit, line and zone; 2 with an empty unit lets only
                // the unit be edited; a unit with NumLinea 0 still locks the zone.
                switch ((Colonne)e.Column.DisplayIndex)
                {
                    case Colonne.Unita:
                        if (((Rele)e.Row.Item).NumFormulaCablata == 0
                            || (((Rele)e.Row.Item).NumFormulaCablata >= 3 && ((Rele)e.Row.Item).NumFormulaCablata <= 6))
                            e.Cancel = true;
                        break;
                    case Colonne.Linea:
                        if (((Rele)e.Row.Item).NumFormulaCablata == 0
                            || (((Rele)e.Row.Item).NumFormulaCablata >= 3 && ((Rele)e.Row.Item).NumFormulaCablata <= 6)
                            || ((Rele)e.Row.Item).Unita == "")
                            e.Cancel = true;
                        break;
                    case Colonne.Zona:
                        if (((Rele)e.Row.Item).NumFormulaCablata == 0
                            || (((Rele)e.Row.Item).NumFormulaCablata >= 3 && ((Rele)e.Row.Item).NumFormulaCablata <= 6)
                            || ((Rele)e.Row.Item).Unita == ""
                            || ((Rele)e.Row.Item).NumLinea == 0)
                            e.Cancel = true;
                        break;
                }
            }
            catch (Exception err)
            {
                App.log.WriteLog(this.GetType().Name, "dgrRele_BeginningEdit", "Errore", err);
            }
        }

        /// <summary>
        /// Evento che permette di posizionare correttamente gli header
        /// </summary>
        private void LayoutUpdated(object sender, EventArgs e)
        {
            try
            {
                // la dimensione orizzontale è data dalla sommatoria delle colonne riferite all'header.

                double width = 0;

                // Finds the grid's inner scroll viewer once and keeps it in sv.
                GetScrollViewer(dgrRele);

                // The horizontal offset counts only while the scrollbar is visible, so the first
                // header label shrinks as the grid scrolls sideways.
                if (sv != null && sv.ComputedHorizontalScrollBarVisibility == Visibility.Visible)
                    width = sv.ContentHorizontalOffset;

                // Label1 spans the five timing columns minus the scroll offset plus 6, floored at
                // 0. For example, five columns of 40 with offset 50 give 156. Label2 spans the
                // four system columns plus 2 and ignores scrolling.
                double tempo = NumRele.ActualWidth + TempoT1.ActualWidth + DurataT2.ActualWidth + DurataT3.ActualWidth + ContatoreCT.ActualWidth - width + 6;
                Label1.Width = tempo < 0 ? 0 : tempo;
                double sistema = NumFormulaCablata.ActualWidth + Unita.ActualWidth + NumLinea.ActualWidth + NumZona.ActualWidth + 2;
                Label2.Width = sistema;
            }
            catch (Exception err)
            {
                App.log.WriteLog(this.GetType().Name, "LayoutUpdated", "Errore", err);
            }
        }
        /// <summary>
        /// Ritorna lo scrollviewer
        /// </summary>
        private void GetScrollViewer(DependencyObject obj)
        {
            try
            {
                // Every recursive call checks this too, so once a match is found the remaining
                // siblings are skipped.
                if (sv != null)
                    return;
                ScrollViewer c = obj as ScrollViewer;
                if (c != null)
                {
                    // Only a ScrollViewer named "DG_ScrollViewer" is taken; others are searched
                    // through. If none matches, sv stays null and the search runs again on the
                    // next layout pass.
                    if (c.Name.Equals("DG_ScrollViewer"))
                        sv = c;
                    else
                        for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                            GetScrollViewer(VisualTreeHelper.GetChild(obj, i));
                }
                else
                    for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
                        GetScrollViewer(VisualTreeHelper.GetChild(obj, i));
            }
            catch (Exception e)
            {
                App.log.WriteLog(this.GetType().Name, "GetScrollViewer", "Errore", e);
            }
        }
        private void btnNuovaFormula_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // apro la maschera di nuova formula complessa
                wndFormula f = new wndFormula();
                // The window title combines the localized "new formula" text with the card's name.
                f.Title = (string)this.FindResource("ucScheda.NuovaFormula") + " " + schedaS443.NomeScheda;
                f.ucFormula.scheda = schedaS443;
                // The dialog opens only if NuovaFormula returns true, but the grid is rebuilt
                // either way, so a newly added complex formula appears in its combo.
                if (f.ucFormula.NuovaFormula())
                    f.ShowDialog();

                // aggiorno i dati
                dgrRele.ItemsSource = null;
                apriScheda();
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "btnNuovaFormula_Click", "Errore nel caricamento della nuova formula", ex);
            }
        }

        private void dgrRele_RowEditEnding(object sender, DataGridRowEditEndingEventArgs e)
        {
            // Row validation only warns. The edit is not cancelled, so the row keeps its values.
            Rele r = (Rele)e.Row.Item;
            if (!r.ControllaRele())
                System.Windows.MessageBox.Show(this.FindResource("ucS443.avvRele").ToString(),
                    App.App_Name,
                    MessageBoxButton.OK,
                    MessageBoxImage.Exclamation);
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// The values index dgrRele.Columns and are compared with DisplayIndex, so they must match
        /// the grid's column order.
        /// </summary>
        private enum Colonne
        {
            Num = 0,
            T1 = 1,
            T2 = 2,
            T3 = 3,
            CT = 4,
            NumFormulaCablata = 5,
            Unita = 6,
            Linea = 7,
            Zona = 8,
            NumFormulaComplessa = 9,
            Descrizione = 10
        }

        /// <summary>
        /// Writes an A4 PDF and returns true, or logs the error and returns false. The title uses
        /// NomeScheda, not the name given to the constructor. With no relays the document is still
        /// produced, without the table.
        /// </summary>
        private bool StampaScheda(string path)
        {
            Document doc = null;
            FileStream fs = null;
            try
            {
                string titolo = this.FindResource("Rele") + " - 443 " + schedaS443.NomeScheda;

                //Create the PDF Document, sets the page size to A4 and set the margins
                doc = new Document(iTextSharp.text.PageSize.A4, Globals.MLeft, Globals.MRight, Globals.MTopTab, Globals.MBottom);

                //initialize the pageevenhandler class
                pdfPage page = new pdfPage(titolo, this, true);

                //assin the class to the writer class for firing events
                fs = new FileStream(path, FileMode.Create);
                // The writer is tied to the document and stream, and its page event is set before
                // Open, so the pdfPage handler already sees the first page.
                PdfWriter writer = PdfWriter.GetInstance(doc, fs);
                writer.PageEvent = page;
                
                //open the PDF Document
                doc.Open();

                iTextSharp.text.Font standard = FontFactory.GetFont(FontFactory.HELVETICA, 8, iTextSharp.text.Font.NORMAL);
                iTextSharp.text.Font bold = FontFactory.GetFont(FontFactory.HELVETICA, 8, iTextSharp.text.Font.BOLD);

                if (schedaS443.Relee.Count > 0)
                {
                    // Ten relative weights, one for each column; the table spans the full page
                    // width.
                    int[] widths = new int[] { 3, 3, 3, 3, 3, 10, 9, 3, 3, 17 };

                    Table table1 = new Table(10);
                    table1.Width = 100;
                    table1.Spacing = 1;
                    table1.Padding = 1;
                    table1.BorderColor = iTextSharp.text.BaseColor.Black;
                    table1.SetWidths(widths);
                    table1.DefaultHorizontalAlignment = Element.ALIGN_LEFT;
                    table1.DefaultVerticalAlignment = Element.ALIGN_MIDDLE;

                    Cell h;
                    // The header has two "Num." columns: the first is the relay number and the
                    // sixth is the hardwired formula number.
                    h = new Cell(new Phrase("Num.", bold));
                    table1.AddCell(h);
                    h = new Cell(new Phrase("T1", bold));
                    table1.AddCell(h);
                    h = new Cell(new Phrase("T2", bold));
                    table1.AddCell(h);
                    h = new Cell(new Phrase("T3", bold));
                    table1.AddCell(h);
                    h = new Cell(new Phrase("CT", bold));
                    table1.AddCell(h);
                    h = new Cell(new Phrase("Num.", bold));
                    table1.AddCell(h);
                    h = new Cell(new Phrase(this.FindResource("Unita").ToString(), bold));
                    table1.AddCell(h);
                    h = new Cell(new Phrase(this.FindResource("NumLinea").ToString(), bold));
                    table1.AddCell(h);
                    h = new Cell(new Phrase(this.FindResource("NumZona").ToString(), bold));
                    table1.AddCell(h);
                    h = new Cell(new Phrase(this.FindResource("FormulaComplessa1").ToString(), bold));
                    table1.AddCell(h);

                    foreach (Rele r in schedaS443.Relee)
                    {
                        h = new Cell (new Phrase(r.NumRele.ToString(), standard));
                        table1.AddCell(h);
                        h = new Cell(new Phrase(r.TempoT1.ToString(), standard));
                        table1.AddCell(h);
                        h = new Cell(new Phrase(r.DurataT2.ToString(), standard));
                        table1.AddCell(h);
                        h = new Cell(new Phrase(r.DurataT3.ToString(), standard));
                        table1.AddCell(h);
                        h = new Cell(new Phrase(r.ContatoreCT.ToString(), standard));
                        table1.AddCell(h);
                        // A hardwired formula of 0 prints as "NA". Otherwise the number and its
                        // label are looked up by key; for example, 2 reads resource
                        // "FormCablata2", and a missing key throws, which makes the method return
                        // false.
                        if (r.NumFormulaCablata != 0)
                            h = new Cell(new Phrase(r.NumFormulaCablata + " - " + this.FindResource("FormCablata" + r.NumFormulaCablata), standard));
                        else
                            h = new Cell(new Phrase("NA", standard));
                        table1.AddCell(h);
                        h = new Cell(new Phrase(r.Unita, standard));
                        table1.AddCell(h);
                        h = new Cell(new Phrase(r.NumLinea.ToString(), standard));
                        table1.AddCell(h);
                        h = new Cell(new Phrase(r.NumZona.ToString(), standard));
                        table1.AddCell(h);
                        // Formula1 is printed with the generic localized "FormulaComplessa" label.
                        h = new Cell(new Phrase(r.Formula1 + " - " + this.FindResource("FormulaComplessa"), standard));
                        table1.AddCell(h);
                    }
                    doc.Add(table1);
                }

                // The document is closed before the stream, so the PDF is completed before the
                // file is released.
                doc.Close();
                fs.Close();

                return true;
            }
            catch (Exception e)
            {
                // The document is closed only if it was opened, and the stream only if it was
                // created, so a failure part way through leaves neither open.
                if (doc != null && doc.IsOpen()) doc.Close();
                if (fs != null) fs.Close();
                App.log.WriteLog(this.GetType().Name, "StampaScheda", "Errore nella stampa", e);
                return false;
            }
        }
    }
}
