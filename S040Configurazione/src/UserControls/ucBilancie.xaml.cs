/*
 * Lets the user edit the plant's scale list in a grid, print it to PDF and save it. On load the
 * list in Globals.Impianto.Bilancie is padded up to Globals.MaxBilanceModbus and bound to the
 * grid, so edits go straight into the shared plant object. Closing goes through CanClose, which
 * rejects any tare or net weight outside 0–300 before saving or asking to save. Saving serializes
 * the whole Impianto to XML. Stampa writes the scale rows into a PDF table and opens the file only
 * if writing succeeded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using S040Configurazione.Classi;
using System.Diagnostics;
using System.IO;
using iTextSharp.text;
using iTextSharp.text.pdf;
using Forms = System.Windows.Forms;

namespace S040Configurazione.UserControls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Logica di interazione per ucBilancie.xaml
    /// </summary>
    public partial class ucBilancie : UserControl, ITabbedMDI
    {

        /// <summary>
        /// Decides whether ControllaSalvataggio asks the user; cleared when the form is filled and
        /// after each save.
        /// </summary>
        private bool unsaved;
        /// <summary>
        /// Backing delegate for CloseInitiated, updated without locks by the accessors below.
        /// </summary>
        private delClosed CloseInitiatedEvent;

        public ucBilancie()
        {
            this.InitializeComponent();
        }

        private void CompilaForm()
        {
            try
            {

                //Aggiungo le bilance mancanti
                if (Globals.Impianto.Bilancie.Count < Globals.MaxBilanceModbus)
                {
                    // New scales are numbered from Count+1. Example: 2 existing and a maximum of 4
                    // adds Bilancia(3) and Bilancia(4).
                    for(int i = Globals.Impianto.Bilancie.Count + 1; i <= Globals.MaxBilanceModbus; i++)
                        Globals.Impianto.Bilancie.Add(new Bilancia(i));
                }
                
                // Clearing first makes the grid rebuild its rows even though the same list
                // instance is assigned again.
                dgrBilancie.ItemsSource = null;
                dgrBilancie.ItemsSource = Globals.Impianto.Bilancie;

                //Salvataggio
                unsaved = false;
            }
            catch (Exception ex)
            {
                // Errors are only logged, so the grid may stay empty.
                App.log.WriteLog(this.GetType().Name, "CompilaForm", "Errore nella compilazione della form", ex);
            }

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            CompilaForm();
        }

        #region ITabbedMDI Members

        /// <summary>
        /// Validation runs before everything else, even when confermato is true. Example: one scale
        /// with PesoTara 301 shows the error and keeps the tab open.
        /// </summary>
        public bool ControllaSalvataggio(bool confermato)
        {
            foreach (Bilancia b in Globals.Impianto.Bilancie)
            {
                if (b.PesoNetto > 300 || b.PesoTara > 300 || b.PesoNetto < 0 || b.PesoTara < 0)
                {
                    MessageBox.Show(this.FindResource("MsgErroreBilancie").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }
            }

            //Se è confermato salvo e esco
            if (confermato) return CompilaOggetto();

            //Se ho lavorato su qualcosa devo far scegliere se salvare o meno
            if (unsaved)
            {
                // Yes saves, Cancel keeps the tab open, and No closes without saving.
                switch (MessageBox.Show(this.FindResource("MsgSalva").ToString(), App.App_Name, MessageBoxButton.YesNoCancel, MessageBoxImage.Question))
                {
                    case MessageBoxResult.Cancel:
                        return false;
                    case MessageBoxResult.Yes:
                        return CompilaOggetto();
                    default:
                        return true;
                }
            }

            //Se non ho salvato esco comunque
            return true;
        }

        /// <summary>
        /// Writes the whole plant, not only the scales; exceptions from serialization reach the
        /// caller.
        /// </summary>
        public bool CompilaOggetto()
        {
            unsaved = false;
            Globals.SerializeToXml(Globals.Impianto);

            return true;
        }

        public event delClosed CloseInitiated
        {
            add
            {
                delClosed handler = CloseInitiatedEvent;
                delClosed initiated;
                // Retries the combine whenever another thread changed the field between the read
                // and the CompareExchange swap.
                do
                {
                    initiated = handler;
                    delClosed combine = (delClosed)Delegate.Combine(initiated, value);
                    handler = System.Threading.Interlocked.CompareExchange(
                        ref CloseInitiatedEvent, combine, initiated);
                } while (handler != initiated);
            }
            remove
            {
                delClosed handler = CloseInitiatedEvent;
                delClosed initiated;
                // Same retry loop as add, using Delegate.Remove instead.
                do
                {
                    initiated = handler;
                    delClosed combine = (delClosed)Delegate.Remove(initiated, value);
                    handler = System.Threading.Interlocked.CompareExchange(
                        ref CloseInitiatedEvent, combine, initiated);
                } while (handler != initiated);
            }
        }

        public bool CanClose(bool confermato)
        {
            return ControllaSalvataggio(confermato);
        }

        public void RefreshControl()
        {

        }

        public void Stampa()
        {
            try
            {
                Forms::SaveFileDialog savefile = new Forms::SaveFileDialog();
                // Globals.Stampa prepares the dialog with a suggested name made of the title
                // resource and a day-month-year-hhmmss timestamp.
                Globals.Stampa(ref savefile, FindResource("Bilancie") + "-" + DateTime.Now.ToString("dd-MM-yyyy-HHmmss") + ".pdf");
                Process P = new Process();
                if (savefile.ShowDialog() == Forms::DialogResult.OK)
                {
                    try
                    {
                        // Il PDF si apre con il programma associato solo se è stato scritto senza errori
                        if (StampaBilancie(savefile.FileName))
                        {
                            P.EnableRaisingEvents = false;
                            P.StartInfo.FileName = savefile.FileName;
                            // Starting the PDF path lets the system open it with the associated
                            // viewer.
                            P.Start();
                        }
                        else
                        {
                            MessageBox.Show(FindResource("ErroreStampa").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    catch (Exception e)
                    {
                        App.log.WriteLog(GetType().Name, "Stampa", "Errore nell'apertura della stampa", e);
                    }
                }
            }
            catch (Exception E)
            {
                App.log.WriteLog(GetType().Name, "Stampa", "Errore nella stampa", E);
            }
        }

        private bool StampaBilancie(string path)
        {
            Document doc = null;
            FileStream fs = null;
            try
            {
                // Margins come from Globals; the pdfPage event draws each page's header using
                // Title.
                doc = new Document(PageSize.A4, Globals.MLeft, Globals.MRight, Globals.MTopTab, Globals.MBottom);
                fs = new FileStream(path, FileMode.Create);
                PdfWriter writer = PdfWriter.GetInstance(doc, fs);
                writer.PageEvent = new pdfPage(Title, this, true);
                doc.Open();
                Font fnt = FontFactory.GetFont(FontFactory.HELVETICA, 8, Font.NORMAL);
                Font fntB = FontFactory.GetFont(FontFactory.HELVETICA, 8, Font.BOLD);
                // Three columns match the three values written per scale, so the grid's headers
                // are expected to be those same three, in the same order.
                Table tbl = new Table(3);
                tbl.Width = 100;
                tbl.Padding = 1;
                tbl.BorderColor = BaseColor.Black;
                //Intestazioni della griglia, poi una riga per bilancia
                foreach (DataGridColumn col in dgrBilancie.Columns)
                    tbl.AddCell(new Cell(new Phrase(col.Header.ToString(), fntB)));
                foreach (Bilancia b in Globals.Impianto.Bilancie)
                {
                    tbl.AddCell(new Cell(new Phrase(b.Numero.ToString(), fnt)));
                    tbl.AddCell(new Cell(new Phrase(b.PesoTara.ToString(), fnt)));
                    tbl.AddCell(new Cell(new Phrase(b.PesoNetto.ToString(), fnt)));
                }
                doc.Add(tbl);
                // The document is closed before the stream so iTextSharp can finish writing the
                // PDF.
                doc.Close();
                fs.Close();
                return true;
            }
            catch (Exception e)
            {
                // Releases whatever was opened before the error; the partly written file is left
                // on disk and false tells Stampa not to open it.
                if (doc != null && doc.IsOpen()) doc.Close();
                if (fs != null) fs.Close();
                App.log.WriteLog(GetType().Name, "StampaBilancie", "Errore nella stampa", e);
                return false;
            }
        }

        public string ImageSource
        {
            get { return ""; }
        }

        /// <summary>
        /// Fixed name that identifies this tab.
        /// </summary>
        public string UniqueTabName
        {
            get { return "tbBilancie"; }
        }

        public string Title
        {
            get
            {
                // Localized title, also used in the PDF page header.
                return this.FindResource("Bilancie").ToString();
            }
        }

        #endregion
    }
}
