/*
 * Edits the lines of one 448 card in a WPF DataGrid, saves the whole plant configuration to XML
 * and prints the lines to a PDF table. apriScheda binds the grid to scheda.Linee and fills the
 * type combo column. Each finished cell edit copies the chosen type and the derived enabled flag
 * to the line with the same number, then marks the control unsaved. When the type really changed,
 * the next current-cell change rebinds the grid. The unsaved flag links editing, the close check
 * and saving; Stampa asks for a path, calls StampaScheda and starts the finished file.
 */
#define TRACE
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using S040Configurazione.Classi;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Windows.Media.Effects;
using Forms = System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Windows.Threading;

namespace S040Configurazione.UserControls
{
    /// <summary>
    /// Interaction logic for ucS448.xaml
    /// </summary>
    public partial class ucS448 : UserControl, ITabbedMDI
    {
        /// <summary>
        /// Must be assigned before apriScheda, Title or printing, since each of them dereferences
        /// it.
        /// </summary>
        public SchedaS448 scheda;
        /// <summary>
        /// Set by every cell edit ending and cleared only by SaveLinee; CanClose and
        /// ControllaSalvataggio read it to decide whether to prompt.
        /// </summary>
        private bool unsaved = false;

        /// <summary>
        /// Values are used as indexes into dgrLinee.Columns and compared with DisplayIndex, so they
        /// must follow the grid's column order.
        /// </summary>
        private enum Colonne
        {
            NumLinea = 0,
            Abilitato = 1,
            Titolazione = 2,
            Tipo = 3
        }

        public ucS448()
        {
            InitializeComponent();
            // Limits typing in the Titolazione editor to 21 characters; only the editing TextBox
            // gets this style, so values set in code are not limited.
            Style style = new Style(typeof(TextBox));
            style.Setters.Add(new Setter(TextBox.MaxLengthProperty, 21));
            ((DataGridTextColumn)dgrLinee.Columns[(int)Colonne.Titolazione]).EditingElementStyle = style;
        }

        #region Implementazione delle interfacce

        private delClosed closeInitiated;

        public event delClosed CloseInitiated
        {
            add
            {
                // Lock-free update: build the combined delegate from the value read, swap it in
                // only if the field still holds that value, otherwise retry with the newer value.
                delClosed dgCurrent = closeInitiated;
                delClosed dg;
                do
                {
                    dg = dgCurrent;
                    delClosed dgWanted = (delClosed)Delegate.Combine(dg, value);
                    dgCurrent = Interlocked.CompareExchange(ref closeInitiated, dgWanted, dg);
                }
                while (dgCurrent != dg);
            }
            remove
            {
                // Same compare-and-swap retry loop as add, removing the handler instead of
                // combining it.
                delClosed dgCurrent = closeInitiated;
                delClosed dg;
                do
                {
                    dg = dgCurrent;
                    delClosed dgWanted = (delClosed)Delegate.Remove(dg, value);
                    dgCurrent = Interlocked.CompareExchange(ref closeInitiated, dgWanted, dg);
                }
                while (dgCurrent != dg);
            }
        }

        public bool CanClose(bool confermato)
        {
            // With no pending edits the tab closes without a prompt; otherwise the save check
            // decides.
            return !unsaved || ControllaSalvataggio(confermato);
        }

        public string UniqueTabName { get { return "tbLineeS448"; } }

        public string Title { get { return FindResource("Linee") + " - 448 " + scheda.NomeScheda; } }

        /// <summary>
        /// Set by CellEditEnding when the line type changes and consumed by CurrentCellChanged,
        /// which rebinds the grid after the edit is finished.
        /// </summary>
        private bool aggiornaDS;

        public string ImageSource { get { return ""; } }

        public void RefreshControl()
        {

        }
        #endregion

        #region Gestione della stampa
        public void Stampa()
        {
            try
            {
                Forms::SaveFileDialog savefile = new Forms::SaveFileDialog();
                // The suggested name has the pattern S448-day-month-year-hourminutesecond.pdf, so
                // prints made in different seconds get different names.
                Globals.Stampa(ref savefile, "S448-" + System.DateTime.Now.ToString("dd-MM-yyyy-HHmmss") + ".pdf");
                Process P = new Process();
                if (savefile.ShowDialog() == Forms::DialogResult.OK)
                {
                    try
                    {
                        // The process is started with the saved PDF path as its file name; a false
                        // result means generation failed and was already logged.
                        if (StampaScheda(savefile.FileName))
                        {
                            P.EnableRaisingEvents = false;
                            P.StartInfo.FileName = savefile.FileName;
                            P.Start();
                        }
                        else
                        {
                            MessageBox.Show(FindResource("ErroreStampa").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    catch (Exception e)
                    {
                        // Exceptions from generating or starting the file are only logged, not
                        // shown to the user.
                        App.log.WriteLog(GetType().Name, "Stampa", "Errore nell'apertura della stampa", e);
                    }
                }
            }
            catch (Exception E)
            {
                App.log.WriteLog(GetType().Name, "Stampa", "Errore nella stampa", E);
            }
        }
        #endregion

        #region Gestione del salvataggio
        public bool ControllaSalvataggio(bool confermato)
        {
            // Saving first clears unsaved, so a confirmed close never shows the prompt.
            if (confermato) { SaveLinee(); }
            if (unsaved)
            {
                MessageBoxResult msgr = MessageBox.Show(FindResource("MsgSalva").ToString(), App.App_Name, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);

                // Cancel blocks the close, Yes saves, No closes while discarding nothing from
                // memory; any other result falls through and allows the close.
                switch (msgr)
                {
                    case MessageBoxResult.None:
                        break;
                    case MessageBoxResult.OK:
                        break;
                    case MessageBoxResult.Cancel:
                        return false;
                    case MessageBoxResult.Yes:
                        return SaveLinee();
                    case MessageBoxResult.No:
                        return true;
                    default:
                        break;
                }
            }
            return true;
        }

        public bool SaveLinee()
        {
            // The flag is cleared before serializing, and the whole Globals.Impianto is written,
            // not just this card; a serializer exception propagates to the caller.
            unsaved = false;
            Globals.SerializeToXml(Globals.Impianto);
            return true;
        }
        #endregion

        #region Gestione dei dati
        public void apriScheda()
        {
            try
            {
                // Clearing the source first forces the grid to rebuild its rows even when
                // scheda.Linee is the same collection as before.
                dgrLinee.ItemsSource = null;
                dgrLinee.ItemsSource = scheda.Linee;

                DataGridComboBoxColumn colType = ((DataGridComboBoxColumn)dgrLinee.Columns[(int)Colonne.Tipo]);
                ComboBoxItem cbi;
                List<ComboBoxItem> items = new List<ComboBoxItem>();
                // Builds five items for TipoLinea values 0 to 4, with text from resources TLinea0
                // to TLinea4 and the enum value in Tag.
                for (int i = 0; i <= 4; i++)
                {
                    cbi = new ComboBoxItem();
                    cbi.Content = FindResource("TLinea" + i).ToString();
                    cbi.Tag = (TipoLinea)i;
                    items.Add(cbi);

                }
                colType.ItemsSource = items;
            }
            catch (Exception E)
            {
                App.log.WriteLog(GetType().Name, "apriScheda", "Errore nell'apertura della scheda", E);
            }
        }
        #endregion

        #region Gestione della griglia
        private void dgrLinee_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            try
            {
                // Changes are written both to the row object and to the line looked up by number
                // in the card.
                LineaS448 ln = scheda.GetLineFromNum(((LineaS448)e.Row.Item).NumLinea);
                // Reset on every edit, so only the most recent commit decides whether a rebind is
                // needed.
                aggiornaDS = false;
                if (e.EditAction == DataGridEditAction.Commit)
                {
                    // After a committed type edit, Abilitata is recomputed from the row's type:
                    // enabled unless the type is NA or NonUtilizzata. This also happens when
                    // nothing is selected.
                    if (e.Column.DisplayIndex == (int)Colonne.Tipo)
                    {
                        ComboBox cb = ((ComboBox)e.EditingElement);
                        if (cb.SelectedValue != null)
                        {
                            // An empty selected value counts as 0; for example, a selected value
                            // of 3 against a current type of 1 sets the refresh flag.
                            if ((int)ln.TLinea != Convert.ToInt32(cb.SelectedValue.ToString() != "" ? cb.SelectedValue : "0"))
                            {
                                aggiornaDS = true;
                            }
                            ((LineaS448)e.Row.Item).TLinea = ln.TLinea = (TipoLinea)(Convert.ToInt32(cb.SelectedValue.ToString() != "" ? cb.SelectedValue : "0"));
                        }
                        ((LineaS448)e.Row.Item).Abilitata = ln.Abilitata = (((LineaS448)e.Row.Item).TLinea != S040Configurazione.Classi.TipoLinea.NA && ((LineaS448)e.Row.Item).TLinea != S040Configurazione.Classi.TipoLinea.NonUtilizzata);
                    }
                }
                // Set even for cancelled edits and for columns other than Tipo.
                unsaved = true;
            }
            catch (Exception E)
            {
                App.log.WriteLog(GetType().Name, "dgrLinee_CellEditEnding", "Errore", E);
            }
        }

        private void dgrLinee_CurrentCellChanged(object sender, EventArgs e)
        {
            try
            {
                // Waits until a column is current again, then ends any open edit and rebinds, so
                // recomputed Abilitata values appear in every row.
                if ((dgrLinee.CurrentCell.Column != null) && aggiornaDS)
                {
                    dgrLinee.CommitEdit();
                    dgrLinee.CancelEdit();
                    dgrLinee.ItemsSource = null;
                    dgrLinee.ItemsSource = scheda.Linee;
                    aggiornaDS = false;
                }
            }
            catch (Exception E)
            {
                App.log.WriteLog(GetType().Name, "dgrLinee_CurrentCellChanged", "Errore", E);
            }
        }
        #endregion

        #region Stampa scheda
        /// <summary>
        /// Writes an A4 PDF whose page-event handler receives the same title as the tab. The table
        /// is added only when the card has lines. Returns false after logging any exception.
        /// </summary>
        private bool StampaScheda(string path)
        {
            Document doc = null;
            FileStream fs = null;
            try
            {
                string titolo = FindResource("Linee") + " - 448 " + scheda.NomeScheda;
                doc = new Document(PageSize.A4, Globals.MLeft, Globals.MRight, Globals.MTopTab, Globals.MBottom);
                pdfPage PageEventHandler = new pdfPage(titolo, this, true);
                fs = new FileStream(path, FileMode.Create);
                PdfWriter writer = PdfWriter.GetInstance(doc, fs);
                writer.PageEvent = PageEventHandler;
                doc.Open();
                Font fnt = FontFactory.GetFont(FontFactory.HELVETICA, 8, Font.NORMAL);
                Font fntB = FontFactory.GetFont(FontFactory.HELVETICA, 8, Font.BOLD);
                if (scheda.Linee.Count > 0)
                {
                    // Relative widths total 57, so Titolazione gets 35/57 (about 61%) of the table
                    // width.
                    int[] widths = new int[] { 3, 4, 35, 15 };
                    Table tbl = new Table(4);
                    // Width is a percentage of the usable page width.
                    tbl.Width = 100;
                    tbl.Spacing = 1;
                    tbl.Padding = 1;
                    tbl.BorderColor = iTextSharp.text.BaseColor.Black;
                    tbl.SetWidths(widths);
                    tbl.DefaultHorizontalAlignment = Element.ALIGN_LEFT;
                    tbl.DefaultVerticalAlignment = Element.ALIGN_MIDDLE;
                    // The first four cells form the bold header row and the loop adds four cells
                    // per line, matching the four columns.
                    Cell cll = new Cell(new Phrase("Num.", fntB));
                    tbl.AddCell(cll);
                    cll = new Cell(new Phrase(FindResource("Abilitato").ToString(), fntB));
                    tbl.AddCell(cll);
                    cll = new Cell(new Phrase(FindResource("Titolazione").ToString(), fntB));
                    tbl.AddCell(cll);
                    cll = new Cell(new Phrase(FindResource("TipoLinea").ToString(), fntB));
                    tbl.AddCell(cll);
                    foreach (LineaS448 line in scheda.Linee)
                    {
                        cll = new Cell(new Phrase(line.NumLinea.ToString(), fnt));
                        tbl.AddCell(cll);
                        cll = new Cell(new Phrase(line.Abilitata ? "X" : " ", fnt));
                        tbl.AddCell(cll);
                        cll = new Cell(new Phrase(line.Titolazione, fnt));
                        tbl.AddCell(cll);
                        // Uses the same TLinea resources as the grid's combo, so the printed type
                        // matches the on-screen text.
                        cll = new Cell(new Phrase(FindResource("TLinea" + (int)line.TLinea).ToString(), fnt));
                        tbl.AddCell(cll);
                    }
                    doc.Add(tbl);
                }
                // The document is closed before the stream so that iTextSharp can finish writing
                // the PDF before the file handle is released.
                doc.Close();
                fs.Close();
                return true;
            }
            catch (Exception e)
            {
                // Closes the document only if it was opened, then the stream, so the file handle
                // is released after a failure.
                if (doc != null && doc.IsOpen()) doc.Close();
                if (fs != null) fs.Close();
                App.log.WriteLog(this.GetType().Name, "StampaScheda", "Errore nella stampa", e);
                return false;
            }
        }

        #endregion
    }
}
