/*
 * Edits the modules of one line of an S442 board in a DataGrid bound to linea.Moduli, and prints
 * them to a PDF table with iTextSharp. Callers must set linea, parent and schedaS442 before
 * RefreshControl or apriScheda, which binds the grid and fills the model, zone and formula combo
 * columns. BeginningEdit blocks cells that the row's model does not allow. CellEditEnding copies
 * committed model and zone values into the module held by linea and keeps each zone's module list
 * in step. It also sets the unsaved and aggiornaDS flags, and CurrentCellChanged rebinds the grid
 * whenever aggiornaDS is set. ControllaSalvataggio and SaveModuli decide whether closing may go
 * ahead and write the whole plant to XML.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Forms;
using iTextSharp.text;
using iTextSharp.text.pdf;
using S040Configurazione.Classi;
using S040Configurazione.Forms;
using System.IO;

namespace S040Configurazione.UserControls
{
    /// <summary>
    /// Interaction logic for ucModuli.xaml
    /// </summary>
    public partial class ucModuli : System.Windows.Controls.UserControl, ITabbedMDI
    {
        /// <summary>
        /// These values are compared with DisplayIndex, passed to GetCell and used as Columns[]
        /// indices. They must follow the column order in the XAML.
        /// </summary>
        private enum Colonne
        {
            NumModulo = 0,
            Abilitato = 1,
            Titolazione = 2,
            Modello = 3,
            Zona = 4,
            RitardoAttivazione = 5,
            NumFormulaCablata1 = 6,
            NumFormulaCablata2 = 7,
            NumFormulaCablata3 = 8,
            NumFormulaCablata4 = 9,
            NumFormulaCablata5 = 10
        }

        /// <summary>
        /// Rebind request. CellEditEnding clears it on entry and sets it when the model changes or
        /// is refused. CurrentCellChanged reads it, rebinds the grid and clears it again.
        /// </summary>
        private bool aggiornaDS = false;

        /// <summary>
        /// Line whose Moduli list is the grid's source. Its GetModuleFromNum and GetZoneFromNum are
        /// used for edits and printing, so it must be set before apriScheda.
        /// </summary>
        public LineaS442 linea;
        /// <summary>
        /// Main window whose AggiornaZone is called after each cell edit ends.
        /// </summary>
        public wndMain parent;
        /// <summary>
        /// Board that supplies the complex formulas, the zone list, the target of a new formula and
        /// the PDF title.
        /// </summary>
        public SchedaS442 schedaS442;
        /// <summary>
        /// Set by CellEditEnding when it runs to the end, and cleared only by SaveModuli.
        /// </summary>
        private bool unsaved;

        #region ITabbedMDI Members
        public event delClosed CloseInitiated;

        public string UniqueTabName
        {
            // Every instance returns this same constant.
            get { return "tbModuli"; }
        }

        public string Title
        {
            // Comes from the "Moduli" resource, so FindResource throws if that key is missing.
            get { return this.FindResource("Moduli").ToString(); }
        }

        public string ImageSource
        {
            get { return ""; }
        }
        #endregion

        #region ITabbedMDI Methods

        /// <summary>
        /// Returns true at once when nothing is pending. Otherwise ControllaSalvataggio may save,
        /// ask the user or refuse.
        /// </summary>
        public bool CanClose(bool confermato)
        {
            return !unsaved || ControllaSalvataggio(confermato);
        }

        #endregion ITabbedMDI Methods

        public ucModuli()
        {
            InitializeComponent();

            // The label is limited to 21 characters, but only while typing in the grid.
            Style s = new Style(typeof(System.Windows.Controls.TextBox));
            s.Setters.Add(new Setter(System.Windows.Controls.TextBox.MaxLengthProperty, 21));
            ((DataGridTextColumn)dgrModuli.Columns[(int)Colonne.Titolazione]).EditingElementStyle = s;
        }

        public void RefreshControl()
        {
            // Rebuilds everything through apriScheda. btnNuovaFormula_Click also calls it, so a
            // newly created formula appears in the formula combos.
            apriScheda();
        }

        public void Stampa()
        {
            try
            {
                SaveFileDialog sfd = new SaveFileDialog();
                // Globals.Stampa prepares the dialog with a default name: the "Moduli" resource
                // text, a dash, a day-month-year-time stamp and ".pdf".
                Globals.Stampa(ref sfd, this.FindResource("Moduli") + "-" + System.DateTime.Now.ToString("dd-MM-yyyy-HHmmss") + ".pdf");
                // Used only after the PDF is written. It opens the saved file by its path.
                Process p = new Process();

                if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        // StampaModuli logs its own failures and returns false, which leads to the
                        // error box below. Exceptions from opening the file are only logged.
                        if (StampaModuli(sfd.FileName))
                        {
                            p.EnableRaisingEvents = false;
                            p.StartInfo.FileName = sfd.FileName;
                            p.Start();
                        }
                        else
                        {
                            System.Windows.MessageBox.Show(this.FindResource("ErroreStampa").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    catch (Exception ex)
                    { App.log.WriteLog(this.GetType().Name, "Stampa", "Errore nella stampa dei moduli", ex); }
                }
            }
            catch (Exception ex)
            { App.log.WriteLog(this.GetType().Name, "Stampa", "Errore", ex); }
        }

        public bool ControllaSalvataggio(bool confermato)
        {
            // With confermato the data is saved without asking. SaveModuli clears unsaved, so no
            // prompt follows and true is returned.
            if (confermato) SaveModuli();
            if (unsaved)
            {
                // Yes saves. No returns true and leaves unsaved set, which discards nothing in
                // memory. Cancel returns false so the control stays open.
                switch (System.Windows.MessageBox.Show(this.FindResource("MsgSalva").ToString(), App.App_Name, System.Windows.MessageBoxButton.YesNoCancel, System.Windows.MessageBoxImage.Question))
                {
                    case System.Windows.MessageBoxResult.Cancel: return false;
                    case MessageBoxResult.Yes: return SaveModuli();
                    default: return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Clears the flag, then serializes the whole Globals.Impianto, not only this line. Returns
        /// true whenever the serializer call returns.
        /// </summary>
        public bool SaveModuli()
        {
            unsaved = false;
            Globals.SerializeToXml(Globals.Impianto);
            return true;
        }

        public void apriScheda()
        {
            try
            {

                // Shared by all five formula columns: the standard S442 formulas, extended by
                // GetComplexFormulae with the board's complex formulas.
                List<System.Windows.Controls.ComboBoxItem> lstFormulae = Globals.GetFormulae(TipoScheda.S442, this);
                lstFormulae = Globals.GetComplexFormulae(schedaS442, lstFormulae, this);

                // Setting null first forces a full rebind even when linea.Moduli is the same list
                // instance.
                dgrModuli.ItemsSource = null;
                dgrModuli.ItemsSource = linea.Moduli;

                List<System.Windows.Controls.ComboBoxItem> lstModelloModuli = new List<System.Windows.Controls.ComboBoxItem>();
                DataGridComboBoxColumn c = (DataGridComboBoxColumn)dgrModuli.Columns[(int)Colonne.Modello];
                ComboBoxItem cbi = new ComboBoxItem();
                // Models 0 to 4 each get one item. Its text is the resource MModulo0 to MModulo4
                // and its Tag is the enum value cast from i, so this bound must match both the
                // resources and the enum.
                for (int i = 0; i <= 4; i++)
                {
                    cbi = new System.Windows.Controls.ComboBoxItem();
                    cbi.Content = this.FindResource("MModulo" + i).ToString();
                    cbi.Tag = (ModelloModulo)i;

                    lstModelloModuli.Add(cbi);
                }
                c.ItemsSource = lstModelloModuli;

                c = (DataGridComboBoxColumn)dgrModuli.Columns[(int)Colonne.Zona];
                // Only zones of this board and of this line's number are offered.
                c.ItemsSource = Globals.GetZones(schedaS442, linea.NumLinea, false);

                // The same list instance is given to each of the five formula columns.
                c = (DataGridComboBoxColumn)dgrModuli.Columns[(int)Colonne.NumFormulaCablata1];
                c.ItemsSource = lstFormulae;
                c = (DataGridComboBoxColumn)dgrModuli.Columns[(int)Colonne.NumFormulaCablata2];
                c.ItemsSource = lstFormulae;
                c = (DataGridComboBoxColumn)dgrModuli.Columns[(int)Colonne.NumFormulaCablata3];
                c.ItemsSource = lstFormulae;
                c = (DataGridComboBoxColumn)dgrModuli.Columns[(int)Colonne.NumFormulaCablata4];
                c.ItemsSource = lstFormulae;
                c = (DataGridComboBoxColumn)dgrModuli.Columns[(int)Colonne.NumFormulaCablata5];
                c.ItemsSource = lstFormulae;
            }
            catch (Exception ex)
            { App.log.WriteLog(this.GetType().Name, "apriScheda", "Errore nel caricamento dei moduli", ex); }
        }

        /// <summary>
        /// The row item and m, found by module number, are written together on every change. Only
        /// committed edits on the model or zone column change data. Every other ending, cancelled
        /// ones included, still refreshes zones in the main window and marks the control unsaved.
        /// </summary>
        private void dgrModuli_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            try
            {
                // If no module has this number, m is null and the first access to it throws. The
                // catch below logs that.
                Modulo m = linea.GetModuleFromNum(((Modulo)e.Row.Item).NumModulo);
                int oldNumZona = 0;

                // Cleared first so that a flag left by an earlier edit does not trigger a rebind.
                aggiornaDS = false;
                
                if (e.EditAction == DataGridEditAction.Commit && e.Column.DisplayIndex == (int)Colonne.Modello)
                {
                    System.Windows.Controls.ComboBox cb = (System.Windows.Controls.ComboBox)e.EditingElement;
                    // With no selection the model is left as it was, but the NA checks below still
                    // run on the row's current model.
                    if (cb.SelectedValue != null)
                    {
                        // Sconosciuto is refused. The combo and the row go back to the model stored
                        // on m, a warning is shown and a rebind is requested. The early return also
                        // skips AggiornaZone and the unsaved flag. An empty selection counts as 0.
                        if (Convert.ToInt32(cb.SelectedValue.ToString() != "" ? cb.SelectedValue : "0") == (int)S040Configurazione.Classi.ModelloModulo.Sconosciuto) //selezionato modello sconosciuto
                        {
                            cb.SelectedValue = ((Modulo)e.Row.Item).MModulo = m.MModulo;
                            System.Windows.MessageBox.Show(this.FindResource("ErroreModelloSconosciuto").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            aggiornaDS = true;
                            return;
                        }

                        // Example: m is R010I and R010U is chosen, so the values differ and the
                        // grid is rebound on the next cell change. That refreshes the zone and
                        // formula cells, which depend on the model.
                        if ((int)m.MModulo != Convert.ToInt32(cb.SelectedValue.ToString() != "" ? cb.SelectedValue : "0"))
                        {
                            aggiornaDS = true;
                        }

                        ((Modulo)e.Row.Item).MModulo = m.MModulo = (ModelloModulo)Convert.ToInt32(cb.SelectedValue.ToString() != "" ? cb.SelectedValue : "0");

                        // Derives the module type from the model. A model not named in the cases
                        // keeps its previous TModulo.
                        switch (m.MModulo)
                        {
                            case S040Configurazione.Classi.ModelloModulo.NA:
                                ((Modulo)e.Row.Item).TModulo = m.TModulo = TipoModulo.NA;
                                break;
                            case S040Configurazione.Classi.ModelloModulo.R010I:
                                ((Modulo)e.Row.Item).TModulo = m.TModulo = TipoModulo.Ingresso;
                                break;
                            case S040Configurazione.Classi.ModelloModulo.R010U:
                                ((Modulo)e.Row.Item).TModulo = m.TModulo = TipoModulo.Uscita;
                                break;
                            case S040Configurazione.Classi.ModelloModulo.R010IU:
                                ((Modulo)e.Row.Item).TModulo = m.TModulo = TipoModulo.IngressoUscita;
                                break;
                        }
                    }

                    // Model NA has no zone. The module leaves its zone's list, the zone is reset
                    // to 0 and its cell blanked, and BeginningEdit then blocks the zone cell.
                    if (((Modulo)e.Row.Item).MModulo == S040Configurazione.Classi.ModelloModulo.NA)
                    {
                        // The visible cell is overwritten directly because the bound value is
                        // shown only after the next rebind.
                        System.Windows.Controls.DataGridCell dgc = Globals.GetCell(dgrModuli, e.Row, (int)Colonne.Zona);
                        dgc.Content = "";
                        // Zone 0 means none, so it is never looked up. Otherwise the module number
                        // is taken out of its old zone's list.
                        if (m.NumZona != 0) linea.GetZoneFromNum(m.NumZona).Moduli.Remove(((Modulo)e.Row.Item).NumModulo);
                        ((Modulo)e.Row.Item).NumZona = m.NumZona = 0;
                    }

                    ((Modulo)e.Row.Item).Abilitato = m.Abilitato = (((Modulo)e.Row.Item).MModulo != S040Configurazione.Classi.ModelloModulo.NA);
                    // Only models that take formulas keep them. For any other model, and for model
                    // NA, all five formulas and the delay are set to 0. The visible cells are
                    // overwritten as well, so they show "NA" and "0" before the next rebind.
                    if (!SelezionaFormula(((Modulo)e.Row.Item).MModulo) || ((Modulo)e.Row.Item).MModulo == S040Configurazione.Classi.ModelloModulo.NA)
                    {
                        System.Windows.Controls.DataGridCell dgc = Globals.GetCell(dgrModuli, e.Row, (int)Colonne.NumFormulaCablata1);
                        dgc.Content = "NA";
                        ((Modulo)e.Row.Item).Formula1 = m.Formula1 = 0;

                        dgc = Globals.GetCell(dgrModuli, e.Row, (int)Colonne.NumFormulaCablata2);
                        dgc.Content = "NA";
                        ((Modulo)e.Row.Item).Formula2 = m.Formula2 = 0;

                        dgc = Globals.GetCell(dgrModuli, e.Row, (int)Colonne.NumFormulaCablata3);
                        dgc.Content = "NA";
                        ((Modulo)e.Row.Item).Formula3 = m.Formula3 = 0;

                        dgc = Globals.GetCell(dgrModuli, e.Row, (int)Colonne.NumFormulaCablata4);
                        dgc.Content = "NA";
                        ((Modulo)e.Row.Item).Formula4 = m.Formula4 = 0;

                        dgc = Globals.GetCell(dgrModuli, e.Row, (int)Colonne.NumFormulaCablata5);
                        dgc.Content = "NA";
                        ((Modulo)e.Row.Item).Formula5 = m.Formula5 = 0;

                        dgc = Globals.GetCell(dgrModuli, e.Row, (int)Colonne.RitardoAttivazione);
                        dgc.Content = "0";
                        ((Modulo)e.Row.Item).RitardoAttivazione = m.RitardoAttivazione = 0;
                    }
                }

                // Example: module 3 moves from zone 2 to zone 5. oldNumZona is 2 and m.NumZona
                // becomes 5; 3 is removed from zone 2's list and added to zone 5's. Choosing the
                // same zone again changes no list.
                if (e.EditAction == DataGridEditAction.Commit && e.Column.DisplayIndex == (int)Colonne.Zona)
                {
                    System.Windows.Controls.ComboBox cb = (System.Windows.Controls.ComboBox)e.EditingElement;
                    if (cb.SelectedValue != null)
                    {
                        // Read before the overwrite on the next line, which is the only place the
                        // previous zone is kept.
                        oldNumZona = m.NumZona;
                        ((Modulo)e.Row.Item).NumZona = m.NumZona = Convert.ToInt32(cb.SelectedValue.ToString() != "" ? cb.SelectedValue : "0");
                        // Looked up even for number 0, but it is used only when the old number is
                        // non-zero.
                        Zona oldZona = linea.GetZoneFromNum(oldNumZona);
                        Zona newZona = linea.GetZoneFromNum(((Modulo)e.Row.Item).NumZona);

                        if (oldNumZona != 0)
                            if (oldNumZona != Convert.ToInt32(cb.SelectedValue.ToString() != "" ? cb.SelectedValue : "0"))
                            {
                                if (oldZona.Moduli.Contains(((Modulo)e.Row.Item).NumModulo))
                                {
                                    oldZona.Moduli.Remove(((Modulo)e.Row.Item).NumModulo);
                                }
                            }

                        // The Contains check keeps a zone's list free of duplicate module numbers.
                        if (!(newZona.Moduli.Contains(((Modulo)e.Row.Item).NumModulo)))
                            newZona.Moduli.Add(((Modulo)e.Row.Item).NumModulo);
                    }
                }

                // Also runs for cancelled edits and for other columns, such as the label, whose
                // values reach the module through binding.
                parent.AggiornaZone();
                unsaved = true;
            }
            catch (Exception ex)
            { App.log.WriteLog(this.GetType().Name, "dgrModuli_CellEditEnding", "Errore nel salvataggio dei moduli", ex); }
        }

        /// <summary>
        /// True only for R010IU and R010U. These are the models the switch above maps to
        /// IngressoUscita and Uscita, the only ones that keep formulas and a delay.
        /// </summary>
        private bool SelezionaFormula(ModelloModulo mod)
        {
            return ((mod == S040Configurazione.Classi.ModelloModulo.R010IU) || (mod == S040Configurazione.Classi.ModelloModulo.R010U));
        }

        /// <summary>
        /// Reads the model stored on the row item. A model committed in CellEditEnding therefore
        /// decides what the next edit on that row may touch.
        /// </summary>
        private void dgrModuli_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            try
            {
                // The five formula cells and the activation delay share one rule: editable only
                // for models accepted by SelezionaFormula.
                if ((e.Column.DisplayIndex == (int)Colonne.NumFormulaCablata1 || e.Column.DisplayIndex == (int)Colonne.NumFormulaCablata2 || e.Column.DisplayIndex == (int)Colonne.NumFormulaCablata3 || e.Column.DisplayIndex == (int)Colonne.NumFormulaCablata4 || e.Column.DisplayIndex == (int)Colonne.NumFormulaCablata5 || e.Column.DisplayIndex == (int)Colonne.RitardoAttivazione))
                {
                    if (!SelezionaFormula(((Modulo)e.Row.Item).MModulo))
                        e.Cancel = true;
                }
                // A module of model NA has no zone, so its zone cell cannot be edited.
                if (e.Column.DisplayIndex == (int)Colonne.Zona)
                {
                    if (((Modulo)e.Row.Item).MModulo == S040Configurazione.Classi.ModelloModulo.NA)
                        e.Cancel = true;
                }
            }
            catch (Exception ex)
            { App.log.WriteLog(this.GetType().Name, "dgrModuli_BeginningEdit", "Errore", ex); }
        }

        /// <summary>
        /// The window is shown only if NuovaFormula returns true for this board. After it closes,
        /// RefreshControl reloads the formula lists.
        /// </summary>
        private void btnNuovaFormula_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                wndFormula wnd = new wndFormula();
                wnd.Title = this.FindResource("ucScheda.NuovaFormula") + " " + schedaS442.NomeScheda;
                wnd.ucFormula.scheda = schedaS442;
                if (wnd.ucFormula.NuovaFormula())
                {
                    wnd.ShowDialog();
                    RefreshControl();
                }
            }
            catch (Exception ex)
            { App.log.WriteLog(this.GetType().Name, "btnNuovaFormula_Click", "Errore nella creazione della nuova formula", ex); }
        }

        /// <summary>
        /// Skips the moments when no cell is current. CommitEdit and then CancelEdit end any
        /// pending edit, because the grid's view refuses a refresh while an item is being edited.
        /// </summary>
        private void dgrModuli_CurrentCellChanged(object sender, EventArgs e)
        {
            try
            {
                if (dgrModuli.CurrentCell.Column != null && aggiornaDS)
                {
                    dgrModuli.CommitEdit();
                    dgrModuli.CancelEdit();

                    dgrModuli.ItemsSource = null;
                    dgrModuli.ItemsSource = linea.Moduli;
                    aggiornaDS = false;
                }
            }
            catch (Exception ex)
            { App.log.WriteLog(this.GetType().Name, "dgrModuli_CurrentCellChanged", "Errore nell'aggiornamento dei moduli", ex); }
        }

        /// <summary>
        /// Writes an A4 PDF with margins from Globals. pdfPage, set as the page event, receives the
        /// title. Returns true once the document and stream are closed; on any exception it closes
        /// both, logs and returns false.
        /// </summary>
        private bool StampaModuli(string path)
        {
            Document doc = null;
            FileStream fs = null;
            try
            {
                string LineaTitle = "";
                if (linea.NumLinea == 1)
                {
                    LineaTitle = " - " + this.FindResource("Ucc.Linea1");
                }
                else
                {
                    LineaTitle = " - " + this.FindResource("Ucc.Linea2");
                }

                string titolo = this.FindResource("Moduli") + " " + this.FindResource("Scheda") + " " + schedaS442.NomeScheda + LineaTitle;
                doc = new iTextSharp.text.Document(PageSize.A4, Globals.MLeft, Globals.MRight, Globals.MTopTab, Globals.MBottom);
                pdfPage page = new pdfPage(titolo, this, true);
                // FileMode.Create overwrites a file that already exists at the chosen path.
                fs = new FileStream(path, FileMode.Create);
                PdfWriter wri = PdfWriter.GetInstance(doc, fs);
                wri.PageEvent = page;
                doc.Open();

                Font f = FontFactory.GetFont("Helvetica", 8, Font.NORMAL);
                Font fb = FontFactory.GetFont("Helvetica", 8, Font.BOLD);

                // With no modules the document gets no table, only what the page event writes.
                if (linea.Moduli.Count > 0)
                {
                    // Eleven relative widths in the same order as Colonne. They sum to 57, so the
                    // number column gets 3/57, about 5% of the table.
                    int[] tWidth = new int[] { 3, 5, 6, 5, 4, 4, 6, 6, 6, 6, 6 };
                    iTextSharp.text.Table t = new iTextSharp.text.Table(11);
                    t.Width = 100;
                    t.Spacing = 1;
                    t.Padding = 1;
                    t.BorderColor = iTextSharp.text.BaseColor.Black;
                    t.SetWidths(tWidth);
                    t.DefaultHorizontalAlignment = Element.ALIGN_LEFT;
                    t.DefaultVerticalAlignment = Element.ALIGN_MIDDLE;

                    // The table fills row by row, so the header and each module must add exactly
                    // eleven cells in column order.
                    Cell c = new Cell(new Phrase("Num.", fb)); //NumModulo,
                    t.AddCell(c);
                    c = new Cell(new Phrase(this.FindResource("Abilitato").ToString(), fb));
                    t.AddCell(c);
                    c = new Cell(new Phrase(this.FindResource("Titolazione").ToString(), fb));
                    t.AddCell(c);
                    c = new Cell(new Phrase(this.FindResource("ModelloModulo").ToString(), fb));
                    t.AddCell(c);
                    c = new Cell(new Phrase(this.FindResource("NumZona").ToString(), fb));
                    t.AddCell(c);
                    c = new Cell(new Phrase(this.FindResource("RitardoAttivazione").ToString(), fb));
                    t.AddCell(c);


                    c = new Cell(new Phrase("Formula 1", fb));
                    t.AddCell(c);
                    c = new Cell(new Phrase("Formula 2", fb));
                    t.AddCell(c);
                    c = new Cell(new Phrase("Formula 3", fb));
                    t.AddCell(c);
                    c = new Cell(new Phrase("Formula 4", fb));
                    t.AddCell(c);
                    c = new Cell(new Phrase("Formula 5", fb));
                    t.AddCell(c);

                    foreach (Modulo modulo in linea.Moduli)
                    {
                        c = new Cell(new Phrase(modulo.NumModulo.ToString(), f));
                        t.AddCell(c);
                        // Enabled modules show "X". The model text uses the same MModulo resources
                        // as the grid combo.
                        c = new Cell(new Phrase(modulo.Abilitato ? "X" : " ", f));
                        t.AddCell(c);
                        c = new Cell(new Phrase(modulo.Titolazione, f));
                        t.AddCell(c);
                        c = new Cell(new Phrase(this.FindResource("MModulo" + (int)modulo.MModulo).ToString(), f));
                        t.AddCell(c);
                        // Zone 0 prints blank. Any other number prints the title of that zone in
                        // this line.
                        c = new Cell(new Phrase((modulo.NumZona == 0) ? " " : linea.GetZoneFromNum(modulo.NumZona).sTitolazione, f));
                        t.AddCell(c);
                        c = new Cell(new Phrase(modulo.RitardoAttivazione.ToString(), f));
                        t.AddCell(c);

                        // AddCellFormula turns each formula number into its printed text.
                        t.AddCell(AddCellFormula(modulo.Formula1, f));
                        t.AddCell(AddCellFormula(modulo.Formula2, f));
                        t.AddCell(AddCellFormula(modulo.Formula3, f));
                        t.AddCell(AddCellFormula(modulo.Formula4, f));
                        t.AddCell(AddCellFormula(modulo.Formula5, f));
                    }

                    doc.Add(t);
                }

                // The document is closed before its stream so the PDF is complete when the file is
                // released.
                doc.Close();
                fs.Close();

                return true;
            }
            catch (Exception ex)
            {
                // Closes only what was opened before the failure; a document that was never opened
                // is not closed.
                if (doc != null && doc.IsOpen()) doc.Close();
                if (fs != null) fs.Close();
                App.log.WriteLog(this.GetType().Name, "StampaModuli", "Errore nella stampa dei moduli", ex);
            }
            return false;
        }

        /// <summary>
        /// 0 prints blank. 10 or more prints the FormulaComplessa1 text and the number, so 12
        /// becomes that text followed by " 12". 1 to 9 prints the number, " - " and the FormCablata
        /// resource of that number, for example FormCablata3 for 3.
        /// </summary>
        private Cell AddCellFormula(int formula, Font f)
        {
            Cell c;

            if (formula == 0)
            {
                c = new Cell(new Phrase(" ", f));
            }
            else if (formula >= 10)
            {
                c = new Cell(new Phrase(this.FindResource("FormulaComplessa1") + " " + formula, f));
            }
            else
            {
                c = new Cell(new Phrase(formula + " - " + this.FindResource("FormCablata" + formula), f));
            }

            return c;
        }
    }
}
