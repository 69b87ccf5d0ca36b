/*
 * Edits the channel settings of one SchedaS500 in the dgrCanali grid, clamps typed values,
 * converts alarm thresholds between current and percentage, and saves or prints them as a tab of
 * the MDI host. scheda must be set and apriScheda called to bind its Canali. CellEditEnding then
 * checks each commit and raises aggiornaDS, which CurrentCellChanged consumes to rebind the grid.
 * Edits set unsaved, which CanClose and ControllaSalvataggio use to ask before closing. SaveCanali
 * turns percentage thresholds back into current and serializes Globals.Impianto, and Stampa writes
 * a PDF table through StampaScheda and opens it.
 */
using System;
using System.Collections.Generic;
using S040Configurazione.Classi;
using System.Windows.Controls;
using S040Configurazione;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.IO;
using System.Windows;
using System.Diagnostics;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace S040Configurazione.UserControls
{
    /// <summary>
    /// Logica di interazione per ucS500.xaml
    /// </summary>
    public partial class ucS500 : UserControl, ITabbedMDI
    {
        /// <summary>
        /// Positions of the grid columns. The constructor indexes Columns with them and
        /// CellEditEnding compares them with DisplayIndex, so the grid's column order must match.
        /// </summary>
        private enum Colonne { NumLinea = 0, Abilitato = 1, RitardoWarmup = 2, TipoSoglia = 3, SogliaPreallarme = 4, SogliaAllarme = 5, Titolazione = 6}
        /// <summary>
        /// Set by CellEditEnding when a handled column commits. Cleared by CurrentCellChanged after
        /// it rebinds the grid.
        /// </summary>
        private bool aggiornaDS;
        /// <summary>
        /// Must be assigned before Title, apriScheda or any grid event is used, since all of them
        /// read it.
        /// </summary>
        public SchedaS500 scheda;

        /// <summary>
        /// Caps typed length per column: 21 characters for the title, 3 for the warmup delay (whose
        /// clamp tops out at 999), and 4 for each threshold, enough for "20.0" or "100".
        /// </summary>
        public ucS500()
        {
            InitializeComponent();

            // LimitaLunghezza campi
            Style s = new Style(typeof(TextBox));
            s.Setters.Add(new Setter(TextBox.MaxLengthProperty, 21));
            ((DataGridTextColumn)dgrCanali.Columns[(int)Colonne.Titolazione]).EditingElementStyle = s;

            s = new Style(typeof(TextBox));
            s.Setters.Add(new Setter(TextBox.MaxLengthProperty, 3));
            ((DataGridTextColumn)dgrCanali.Columns[(int)Colonne.RitardoWarmup]).EditingElementStyle = s;

            s = new Style(typeof(TextBox));
            s.Setters.Add(new Setter(TextBox.MaxLengthProperty, 4));
            ((DataGridTextColumn)dgrCanali.Columns[(int)Colonne.SogliaPreallarme]).EditingElementStyle = s;

            s = new Style(typeof(TextBox));
            s.Setters.Add(new Setter(TextBox.MaxLengthProperty, 4));
            ((DataGridTextColumn)dgrCanali.Columns[(int)Colonne.SogliaAllarme]).EditingElementStyle = s;
        }

        /// <summary>
        /// True after any cell edit ends, until SaveCanali runs.
        /// </summary>
        private bool unsaved;
        private delClosed closeInitiated;

        public event delClosed CloseInitiated
        {
            // Combines the handler with the current delegate and publishes it with
            // CompareExchange. If another thread changed the field in between, it retries, so no
            // subscription is lost.
            add { delClosed handler = closeInitiated; delClosed prevHandler; do { prevHandler = handler; delClosed newHandler = (delClosed)System.Delegate.Combine(prevHandler, value); handler = System.Threading.Interlocked.CompareExchange<delClosed>(ref closeInitiated, newHandler, prevHandler); } while (handler != prevHandler); }
            // Same retry loop as add, removing the handler instead.
            remove { delClosed handler = closeInitiated; delClosed prevHandler; do { prevHandler = handler; delClosed newHandler = (delClosed)System.Delegate.Remove(prevHandler, value); handler = System.Threading.Interlocked.CompareExchange<delClosed>(ref closeInitiated, newHandler, prevHandler); } while (handler != prevHandler); }
        }

        public string UniqueTabName { get { return "tblCanaliS500"; } }
        public string Title { get { return FindResource("Canali").ToString() + " - 500 " + scheda.NomeScheda; } }
        public string ImageSource { get { return ""; } }

        /// <summary>
        /// With no unsaved edits the tab may close at once; otherwise the result of
        /// ControllaSalvataggio decides.
        /// </summary>
        public bool CanClose(bool confermato) { return !unsaved || ControllaSalvataggio(confermato); }

        public void RefreshControl() { }

        /// <summary>
        /// The suggested file name carries the current day and time down to the second. The dialog
        /// is prepared by Globals.Stampa before being shown, and cancelling it does nothing.
        /// </summary>
        public void Stampa()
        {
            try
            {
                System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
                Globals.Stampa(ref sfd, "S500-" + DateTime.Now.ToString("dd-MM-yyyy-HHmmss") + ".pdf");
                Process pr = new Process();
                if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    try
                    {
                        // Starting the saved path as a process opens it with the program
                        // associated with PDF files. If StampaScheda returns false, the print
                        // error message is shown instead. Errors here are logged apart from those
                        // raised while preparing the dialog.
                        if (StampaScheda(sfd.FileName))
                        {
                            pr.EnableRaisingEvents = false;
                            pr.StartInfo.FileName = sfd.FileName;
                            pr.Start();
                        }
                        else
                            System.Windows.MessageBox.Show(FindResource("ErroreStampa").ToString(), S040Configurazione.App.App_Name, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    catch (Exception err)
                    {
                        S040Configurazione.App.log.WriteLog(GetType().Name, "Stampa", "Errore nell'apertura della stampa", err);
                    }
            }
            catch (Exception err)
            {
                S040Configurazione.App.log.WriteLog(GetType().Name, "Stampa", "Errore nella stampa", err);
            }
        }
     
        /// <summary>
        /// With confermato set, SaveCanali runs first and clears unsaved, so no question is asked
        /// and true is returned. Otherwise, with pending edits the user picks: No allows closing
        /// without saving, Yes saves, and Cancel keeps the tab open. Any other dialog result also
        /// returns true.
        /// </summary>
        public bool ControllaSalvataggio(bool confermato)
        {
            if (confermato) SaveCanali();
            if (unsaved)
                switch (System.Windows.MessageBox.Show(FindResource("MsgSalva").ToString(), S040Configurazione.App.App_Name, MessageBoxButton.YesNoCancel, MessageBoxImage.Question))
                {
                    case MessageBoxResult.No: return true;
                    case MessageBoxResult.Yes: return SaveCanali();
                    case MessageBoxResult.Cancel: return false;
                }
            return true;
        }

        public bool SaveCanali()
        {
            // Cleared before the loop, so a save always ends with no pending edits.
            unsaved = false;
            // Channels 1 to 8 are stored as current. Any channel still in percentage is converted
            // with mA = % / 6.25 + 4 (for example 50 % gives 50 / 6.25 + 4 = 12 mA) and its type
            // becomes Corrente. These are the same objects bound to the grid.
            for (int i = 1; i <= 8; i++)
            {
                CanaleS500 c = scheda.GetCanaleFromNum(i);
                if (c.TipoValoreSoglia == TipoSoglia.Percentuale)
                {
                    // cambio da percentuale a corrente
                    c.SogliaPreallarme = c.SogliaPreallarme / 6.25 + 4.0;
                    c.SogliaAllarme = c.SogliaAllarme / 6.25 + 4.0;
                    c.TipoValoreSoglia = TipoSoglia.Corrente;
                }
            }
            // Serializes the whole plant object held by Globals, not only this card, and reports
            // success in every case.
            Globals.SerializeToXml(Globals.Impianto);
            return true;
        }

        public void apriScheda()
        {
            try
            {
                // Clearing ItemsSource before assigning it makes the grid rebuild its rows even
                // when Canali is the same list. The same pair of assignments is used after edits.
                this.dgrCanali.ItemsSource = null;
                this.dgrCanali.ItemsSource = scheda.Canali;
                List<ComboBoxItem> ci = new List<ComboBoxItem>();

                DataGridComboBoxColumn colTipoSoglia = (DataGridComboBoxColumn)dgrCanali.Columns[(int)ucS500.Colonne.TipoSoglia];
                ComboBoxItem cbi = new ComboBoxItem();
                // Builds one combo item for each TipoSoglia value, 0 and 1, labelled by the
                // resources "TipoSoglia0" and "TipoSoglia1", with the enum value in Tag.
                // CellEditEnding casts the combo's SelectedValue to TipoSoglia.
                for (int t = 0; t < 2; t++)
                {
                    cbi = new ComboBoxItem();
                    cbi.Content = FindResource("TipoSoglia" + t).ToString();
                    cbi.Tag = (TipoSoglia)t;
                    ci.Add(cbi);
                }
                colTipoSoglia.ItemsSource = ci;
            }
            catch (Exception err)
            {
                S040Configurazione.App.log.WriteLog(GetType().Name, "apriScheda", "Errore nell'apertura della scheda", err);
            }
        }

        /// <summary>
        /// Looks up the edited channel in scheda by its number and reacts only to Commit.
        /// aggiornaDS starts false and is raised by each handled column. unsaved is set after the
        /// switch for every edit end, including cancelled ones.
        /// </summary>
        private void dgrCanali_CellEditEnding(object sender, System.Windows.Controls.DataGridCellEditEndingEventArgs e)
        {
            try
            {
                CanaleS500 l = scheda.GetCanaleFromNum(((CanaleS500)e.Row.Item).NumCanale);
                aggiornaDS = false;
                switch (e.EditAction)
                {
                    case DataGridEditAction.Commit:
                        if (e.Column.DisplayIndex == (int)ucS500.Colonne.TipoSoglia)
                        {
                            // Tipo segnale
                            ComboBox cb = (ComboBox)e.EditingElement;
                            TipoSoglia t = (TipoSoglia)cb.SelectedValue;
                            // Changing the type converts both thresholds so they keep the same
                            // meaning: % = (mA - 4) * 6.25, and mA = % / 6.25 + 4. Example: 12 mA
                            // becomes (12 - 4) * 6.25 = 50 %, 20 mA becomes 100 %, and 50 % goes
                            // back to 12 mA. This handler does not set TipoValoreSoglia itself.
                            if (t != l.TipoValoreSoglia)
                            {
                                switch (t)
                                {
                                    case TipoSoglia.Percentuale:
                                        l.SogliaPreallarme = (l.SogliaPreallarme - 4.0) * 6.25;
                                        l.SogliaAllarme = (l.SogliaAllarme - 4.0) * 6.25;
                                        break;
                                    case TipoSoglia.Corrente:
                                        l.SogliaPreallarme = l.SogliaPreallarme / 6.25 + 4.0;
                                        l.SogliaAllarme = l.SogliaAllarme / 6.25 + 4.0;
                                        break;
                                }
                                aggiornaDS = true;
                            }
                        }
                        if (e.Column.DisplayIndex == (int)ucS500.Colonne.RitardoWarmup)
                        {
                            // Ritardo warmup
                            TextBox tb = (TextBox)e.EditingElement;
                            // A text that fails to parse leaves v at 0, as TryParse does. The
                            // value is then clamped to 0..999, so "-5" becomes 0.
                            int v = 0;
                            Int32.TryParse(tb.Text, out v);
                            if (v < 0)
                                v = 0;
                            else if (v > 999)
                                v = 999;
                            // When the value changed, it is written and the grid is rebound.
                            // Otherwise the text is replaced with the clamped value so the commit
                            // stores that.
                            if (l.RitardoWarmup != v)
                            {
                                l.RitardoWarmup = v;
                                this.dgrCanali.ItemsSource = null;
                                this.dgrCanali.ItemsSource = scheda.Canali;
                            }
                            else
                            {
                                tb.Text = v.ToString();
                            }
                            aggiornaDS = true;
                        }
                        if (e.Column.DisplayIndex == (int)ucS500.Colonne.SogliaPreallarme)
                        {
                            // Soglia preallarme
                            TextBox tb = (TextBox)e.EditingElement;
                            // A parse failure gives 0. For Corrente, anything below 4.0 becomes 0
                            // and anything above 20.0 becomes 20, so "25" is kept as 20 and "3" as
                            // 0. For Percentuale the range is 0 to 100.
                            double v = 0;
                            double.TryParse(tb.Text, out v);
                            if (l.TipoValoreSoglia == TipoSoglia.Corrente)
                            {
                                if (v < 4.0)
                                    v = 0;
                                else if (v > 20.0)
                                    v = 20.0;
                            }
                            else
                            {
                                if (l.TipoValoreSoglia == TipoSoglia.Percentuale)
                                {
                                    if (v < 0.0)
                                        v = 0;
                                    else if (v > 100.0)
                                        v = 100.0;
                                }
                            }
                            // Rebinding when the value changed replaces the typed text with the
                            // clamped value. When it did not, the text is set to it, so the edit
                            // commit stores the clamped value and not the typed one.
                            if (l.SogliaPreallarme != v)
                            {
                                l.SogliaPreallarme = v;
                                this.dgrCanali.ItemsSource = null;
                                this.dgrCanali.ItemsSource = scheda.Canali;
                            }
                            else
                            {
                                tb.Text = v.ToString();
                            }
                            aggiornaDS = true;
                        }
                        if (e.Column.DisplayIndex == (int)ucS500.Colonne.SogliaAllarme)
                        {
                            // Soglia allarme
                            TextBox tb = (TextBox)e.EditingElement;
                            // Same parsing, limits and write-back as the pre-alarm threshold,
                            // applied to the alarm threshold.
                            double v = 0;
                            double.TryParse(tb.Text, out v);
                            if (l.TipoValoreSoglia == TipoSoglia.Corrente)
                            {
                                if (v < 4.0)
                                    v = 0;
                                else if (v > 20.0)
                                    v = 20.0;
                            }
                            else
                            {
                                if (l.TipoValoreSoglia == TipoSoglia.Percentuale)
                                {
                                    if (v < 0.0)
                                        v = 0;
                                    else if (v > 100.0)
                                        v = 100.0;
                                }
                            }
                            if (l.SogliaAllarme != v)
                            {
                                l.SogliaAllarme = v;
                                this.dgrCanali.ItemsSource = null;
                                this.dgrCanali.ItemsSource = scheda.Canali;
                            }
                            else
                            {
                                tb.Text = v.ToString();
                            }
                            aggiornaDS = true;
                        }
                        break;
                }
                unsaved = true;
            }
            catch (Exception err)
            {
                S040Configurazione.App.log.WriteLog(GetType().Name, "dgrLinee_CellEditEnding", "Errore", err);
            }
        }

        /// <summary>
        /// Runs when the current cell moves after a handled edit. CommitEdit ends the pending edit,
        /// CancelEdit drops anything still open, and the grid is rebound so clamped and converted
        /// values show. A null current column skips the refresh and leaves the flag set.
        /// </summary>
        private void dgrCanali_CurrentCellChanged(object sender, EventArgs e)
        {
            try
            {
                System.Windows.Controls.DataGridColumn currentColumn = dgrCanali.CurrentCell.Column;
                if (currentColumn != null && aggiornaDS)
                {
                    dgrCanali.CommitEdit();
                    dgrCanali.CancelEdit();
                    this.dgrCanali.ItemsSource = null;
                    this.dgrCanali.ItemsSource = scheda.Canali;
                    aggiornaDS = false;
                }
            }
            catch (Exception err)
            {
                S040Configurazione.App.log.WriteLog(GetType().Name, "dgrCanali_CurrentCellChanged", "Errore", err);
            }
        }

        /// <summary>
        /// Writes an A4 PDF using the margins from Globals, with a pdfPage attached as the writer's
        /// page event. The table has a bold header row and one row per channel: number, an "X" when
        /// enabled, warmup delay, both thresholds in the unit each channel holds, and title. The
        /// threshold type is not printed, and with no channels the document gets no table.
        /// </summary>
        private bool StampaScheda(string path)
        {
            Document document = null;
            FileStream fs = null;
            try
            {
                string outputTitle = FindResource("Canali").ToString() + " - 500 " + scheda.NomeScheda;
                document = new Document(PageSize.A4, Globals.MLeft, Globals.MRight, Globals.MTopTab, Globals.MBottom);
                pdfPage page = new pdfPage(outputTitle, this, true);
                fs = new FileStream(path, FileMode.Create);
                PdfWriter writer = PdfWriter.GetInstance(document, fs);
                writer.PageEvent = page;
                document.Open();

                Font fontStandard = FontFactory.GetFont(BaseFont.HELVETICA, 8, Font.NORMAL);
                Font fontBold = FontFactory.GetFont(BaseFont.HELVETICA, 8, Font.BOLD);

                if (scheda.Canali.Count > 0)
                {
                    // Relative column widths total 3+4+15+15+15+35 = 87, so the title column takes
                    // 35/87 of the table.
                    int[] widths = new int[] { 3, 4, 15, 15, 15, 35 };
                    Table table = new Table(6);
                    table.Width = 100;
                    table.Spacing = 1;
                    table.Padding = 1;
                    table.BorderColor = iTextSharp.text.BaseColor.Black;
                    table.SetWidths(widths);
                    table.DefaultHorizontalAlignment = Element.ALIGN_LEFT;
                    table.DefaultVerticalAlignment = Element.ALIGN_MIDDLE;
                    Cell cell;

                    cell = new Cell(new Phrase("Num.", fontBold));
                    table.AddCell(cell);
                    cell = new Cell(new Phrase(FindResource("Abilitato").ToString(), fontBold));
                    table.AddCell(cell);
                    cell = new Cell(new Phrase(FindResource("RitardoWarmup").ToString(), fontBold));
                    table.AddCell(cell);
                    cell = new Cell(new Phrase(FindResource("SogliaPreallarme").ToString(), fontBold));
                    table.AddCell(cell);
                    cell = new Cell(new Phrase(FindResource("SogliaAllarme").ToString(), fontBold));
                    table.AddCell(cell);
                    cell = new Cell(new Phrase(FindResource("Titolazione").ToString(), fontBold));
                    table.AddCell(cell);

                    foreach (CanaleS500 c in scheda.Canali)
                    {
                        cell = new Cell(new Phrase(c.NumCanale.ToString(), fontStandard));
                        table.AddCell(cell);
                        cell = new Cell(new Phrase(c.Abilitato ? "X" : " ", fontStandard));
                        table.AddCell(cell);
                        cell = new Cell(new Phrase(c.RitardoWarmup.ToString(), fontStandard));
                        table.AddCell(cell);
                        cell = new Cell(new Phrase(c.SogliaPreallarme.ToString(), fontStandard));
                        table.AddCell(cell);
                        cell = new Cell(new Phrase(c.SogliaAllarme.ToString(), fontStandard));
                        table.AddCell(cell);
                        cell = new Cell(new Phrase(c.Titolazione, fontStandard));
                        table.AddCell(cell);
                    }
                    document.Add(table);
                }

                // The document is closed before the stream so iText can write its last page into
                // it. Returning true tells Stampa to open the file.
                document.Close();
                fs.Close();
                return true;
            }
            catch (Exception err)
            {
                // On failure, whatever was opened is closed, and false makes Stampa show the print
                // error.
                if (document != null && document.IsOpen()) document.Close();
                if (fs != null) fs.Close();
                S040Configurazione.App.log.WriteLog(GetType().Name, "StampaScheda", "Errore nella stampa", err);
                return false;
            }
        }
    }
}
