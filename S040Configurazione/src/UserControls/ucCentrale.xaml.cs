/*
 * Edits the header data of Globals.Impianto inside a tab of the main window and prints it to PDF.
 * ApriCentrale copies the plant's fields into the controls and splits each delay from seconds into
 * separate minute and second boxes. Salva checks the boxes and writes them back, and it rebuilds
 * the main window's tree when the name or description changes. The unsaved flag is set by the
 * change handlers and cleared only after a load or a successful save; CanClose and RefreshControl
 * rely on it so edits are not lost or overwritten. Stampa saves first and writes the PDF only when
 * the annulla flag shows that the checks passed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using S040Configurazione.Classi;
using S040Configurazione.Forms;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace S040Configurazione.UserControls
{
    /// <summary>
    /// Interaction logic for ucCentrale.xaml: i dati di testata dell'impianto (Globals.Impianto)
    /// </summary>
    public partial class ucCentrale : UserControl, ITabbedMDI
    {
        /// <summary>
        /// Salva sets this to true at its start and to false only once every box is valid. After a
        /// save attempt it therefore tells Stampa whether the data failed the checks, because
        /// btnOk_Click throws away Salva's return value.
        /// </summary>
        private bool annulla;
        /// <summary>
        /// Main window that owns the tab; when it is null Salva still saves but does not rebuild
        /// the tree.
        /// </summary>
        public wndMain parent;
        /// <summary>
        /// True while the controls hold edits not yet copied into Globals.Impianto; it decides
        /// whether closing asks about saving and whether RefreshControl may reload.
        /// </summary>
        private bool unsaved = false;

        public ucCentrale()
        {
            InitializeComponent();
        }

        public event delClosed CloseInitiated;

        #region ITabbedMDI Members

        /// <summary>
        /// wndMain riconosce da questo nome la tab della centrale.
        /// </summary>
        public string UniqueTabName
        {
            get
            {
                return "tbConfigurazione";
            }
        }

        public string Title
        {
            get
            {
                // Stampa uses the same resource to start the default PDF file name, and this Title
                // is handed to pdfPage when printing.
                return this.FindResource("Centrale").ToString();
            }
        }

        public string ImageSource
        {
            get
            {
                return "centrale";
            }
        }

        public bool CanClose(bool confermato)
        {
            // With no pending edits the tab closes at once; otherwise ControllaSalvataggio
            // decides, so a failed save or a Cancel keeps it open.
            return !unsaved || ControllaSalvataggio(confermato);
        }

        /// <summary>
        /// Ricarica i dati della centrale, se non ci sono modifiche in sospeso. wndMain la chiama
        /// quando la tab viene selezionata, anche appena aggiunta.
        /// </summary>
        public void RefreshControl()
        {
            // Reloading while there are unsaved edits would overwrite them with the stored values,
            // so in that case the controls are left as they are.
            if (!unsaved && Globals.Impianto != null)
            {
                ApriCentrale();
            }
        }

        public void Stampa()
        {
            try
            {
                // Salva prima, cosi' il PDF corrisponde alla maschera; dati non validi fermano la stampa.
                btnOk_Click(this.btnOk, null);

                // annulla is true here only if Salva stopped on a name or number that is not
                // valid; its message has already been shown, so printing just stops.
                if (annulla)
                {
                    return;
                }

                System.Windows.Forms.SaveFileDialog sd = new System.Windows.Forms.SaveFileDialog();
                // Globals.Stampa prepares the dialog with a suggested name made of the tab title
                // followed by day-month-year-hourminutesecond and .pdf, so each print gets a
                // distinct default name.
                Globals.Stampa(ref sd, this.FindResource("Centrale") + "-" + DateTime.Now.ToString("dd-MM-yyyy-HHmmss") + ".pdf");

                System.Diagnostics.Process proc = new System.Diagnostics.Process();

                if (sd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        // When the PDF is written, starting a process on its file name opens it
                        // with the application the system associates with PDF files. A false
                        // result means StampaCentrale has already logged the error, so only a
                        // message is shown here.
                        if (this.StampaCentrale(sd.FileName))
                        {
                            proc.EnableRaisingEvents = false;
                            proc.StartInfo.FileName = sd.FileName;
                            proc.Start();
                        }
                        else
                        {
                            MessageBox.Show(this.FindResource("ErroreStampa").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    catch (Exception ex)
                    {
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

        /// <summary>
        /// Mostra nei controlli la testata di Globals.Impianto
        /// </summary>
        public void ApriCentrale()
        {
            try
            {
                Impianto impianto = Globals.Impianto;

                txtNomeCentrale.Text = impianto.NomeCentrale;
                txtDescrizione.Text = impianto.Descrizione;
                Globals.SelComboValue(cmbTipoCentrale, impianto.TipoCentrale);
                chkModBilancie.IsChecked = impianto.ModBilancie;
                chkModSetteSchede.IsChecked = impianto.ModSetteSchede;

                // I ritardi sono in secondi e si mostrano in minuti e secondi, come li portano i messaggi
                MostraRitardo(impianto.RitardoRele, txtRitardoReleMin, txtRitardoReleSec);
                MostraRitardo(impianto.RitardoSirena1, txtRitardoSirena1Min, txtRitardoSirena1Sec);
                MostraRitardo(impianto.RitardoSirena2, txtRitardoSirena2Min, txtRitardoSirena2Sec);
                MostraRitardo(impianto.RitardoT1, txtRitardoT1Min, txtRitardoT1Sec);
                MostraRitardo(impianto.RitardoT2, txtRitardoT2Min, txtRitardoT2Sec);

                txtNumeroPannelli.Text = impianto.NumeroPannelli.ToString();
                chkTeletrasmissione.IsChecked = impianto.Teletrasmissione;
                chkPresidiata.IsChecked = impianto.Presidiata;
                chkEsclusioneSirene.IsChecked = impianto.EsclusioneSirene;
                chkSerialePc.IsChecked = impianto.SerialePc;
                chkSerialePrint.IsChecked = impianto.SerialePrint;
                chkSerialeMS.IsChecked = impianto.SerialeMS;
                chkSerialeRem.IsChecked = impianto.SerialeRem;

                // Gli handler dei controlli segnano la maschera come modificata durante il riempimento
                unsaved = false;
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "ApriCentrale", "Errore nell'apertura della centrale", ex);
            }
        }

        public bool ControllaSalvataggio(bool confermato)
        {
            // A caller that has already confirmed gets the save without a question, but the result
            // still decides, so data that are not valid block the close.
            if (confermato)
            {
                return Salva();
            }
            // Cancel keeps the tab open and Yes closes only if the save succeeds. No, like any
            // other answer through the default branch, closes without saving, so the edits never
            // reach Globals.Impianto.
            switch (MessageBox.Show(this.FindResource("MsgSalva").ToString(), App.App_Name, MessageBoxButton.YesNoCancel, MessageBoxImage.Question))
            {
                case MessageBoxResult.Cancel:
                    return false;
                case MessageBoxResult.Yes:
                    return Salva();
                default:
                    return true;
            }
        }

        /// <summary>
        /// Il nome della centrale: 3 caratteri che iniziano con 'a', lettera con cui la comunicazione
        /// riconosce i messaggi della centrale.
        /// </summary>
        private bool NomeValido()
        {
            // Example: "abc" passes, while "ab", "abcd" and "Abc" fail, because both the length
            // and the lower-case first letter are checked.
            return txtNomeCentrale.Text.Length == 3 && txtNomeCentrale.Text.StartsWith("a");
        }

        private bool NumeroValido(TextBox txt)
        {
            int valore;
            // Negative values fail, and so does empty text, unlike TextBoxExtension.IsNumeric,
            // which accepts an empty box; "0" is the smallest value accepted.
            return int.TryParse(txt.Text, out valore) && valore >= 0;
        }

        private void MostraRitardo(int secondi, TextBox txtMin, TextBox txtSec)
        {
            int min = 0, sec = 0;
            // Globals splits the stored seconds into the two ref counters, which start at zero;
            // each counter is then shown as a plain integer.
            Globals.GetMinSecFromSec(secondi, ref min, ref sec);
            txtMin.Text = min.ToString();
            txtSec.Text = sec.ToString();
        }

        private int GetSec(TextBox txtMin, TextBox txtSec)
        {
            // Convert.ToInt32 throws on text that is not an integer, so this is only called after
            // Salva has checked every delay box with NumeroValido.
            return Globals.GetSecFromMinSec(Convert.ToInt32(txtMin.Text), Convert.ToInt32(txtSec.Text));
        }

        private bool Salva()
        {
            // Resta true finche' i dati non sono validi; Stampa lo legge dopo btnOk_Click.
            annulla = true;
            // The checks run in a fixed order, the name first and then each numeric box in the
            // listed order. They stop at the first failure, so the user sees one message and the
            // focus lands on the box that failed.
            if (!NomeValido())
            {
                MessageBox.Show(this.FindResource("ucCentrale.NomeCentraleMsg").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            foreach (TextBox txt in new TextBox[] { txtRitardoReleMin, txtRitardoReleSec, txtRitardoSirena1Min, txtRitardoSirena1Sec, txtRitardoSirena2Min, txtRitardoSirena2Sec,
                                                    txtRitardoT1Min, txtRitardoT1Sec, txtRitardoT2Min, txtRitardoT2Sec, txtNumeroPannelli })
            {
                if (!NumeroValido(txt))
                {
                    MessageBox.Show(this.FindResource("ValoreNumerico").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    txt.Focus();
                    return false;
                }
            }
            annulla = false;

            Impianto impianto = Globals.Impianto;
            // L'albero mostra nome e descrizione: va ricostruito solo se cambiano
            bool aggiornaAlbero = impianto.NomeCentrale != txtNomeCentrale.Text || impianto.Descrizione != txtDescrizione.Text;

            // aggiornaAlbero must be computed before these assignments overwrite the old name and
            // description.
            impianto.NomeCentrale = txtNomeCentrale.Text;
            impianto.Descrizione = txtDescrizione.Text;
            // With no selection, the stored type is kept rather than cleared.
            if (cmbTipoCentrale.SelectedItem != null)
                impianto.TipoCentrale = ((ComboBoxItem)cmbTipoCentrale.SelectedItem).Tag.ToString();
            // A check box in the indeterminate state counts as false.
            impianto.ModBilancie = chkModBilancie.IsChecked.GetValueOrDefault();
            impianto.ModSetteSchede = chkModSetteSchede.IsChecked.GetValueOrDefault();
            impianto.RitardoRele = GetSec(txtRitardoReleMin, txtRitardoReleSec);
            impianto.RitardoSirena1 = GetSec(txtRitardoSirena1Min, txtRitardoSirena1Sec);
            impianto.RitardoSirena2 = GetSec(txtRitardoSirena2Min, txtRitardoSirena2Sec);
            impianto.RitardoT1 = GetSec(txtRitardoT1Min, txtRitardoT1Sec);
            impianto.RitardoT2 = GetSec(txtRitardoT2Min, txtRitardoT2Sec);
            // The check loop above has already accepted this text as a non-negative integer.
            impianto.NumeroPannelli = Convert.ToInt32(txtNumeroPannelli.Text);
            impianto.Teletrasmissione = chkTeletrasmissione.IsChecked.GetValueOrDefault();
            impianto.Presidiata = chkPresidiata.IsChecked.GetValueOrDefault();
            impianto.EsclusioneSirene = chkEsclusioneSirene.IsChecked.GetValueOrDefault();
            impianto.SerialePc = chkSerialePc.IsChecked.GetValueOrDefault();
            impianto.SerialePrint = chkSerialePrint.IsChecked.GetValueOrDefault();
            impianto.SerialeMS = chkSerialeMS.IsChecked.GetValueOrDefault();
            impianto.SerialeRem = chkSerialeRem.IsChecked.GetValueOrDefault();

            // Cleared only after every field is copied; an early return above leaves the tab
            // marked unsaved.
            unsaved = false;
            if (aggiornaAlbero && parent != null)
            {
                // The tree is rebuilt with C_ followed by the new name, for example C_abc for a
                // centrale named abc.
                parent.PopolaAlbero("C_" + impianto.NomeCentrale);
            }
            return true;
        }

        #region eventi

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The boolean result is dropped. Stampa learns the outcome from annulla, and an
                // exception is only logged, which leaves annulla as Salva last set it.
                Salva();
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "btnOk_Click", "Errore", ex);
            }
        }

        private void txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox txtBox = (TextBox)sender;
            // The name box has its own rule and message: an empty box shows the generic
            // required-field text, and any other failing text shows the three-character rule.
            if (txtBox == txtNomeCentrale)
            {
                Globals.SetTextBoxProperties(txtBox, NomeValido(), txtBox.Text.Length == 0 ? Globals.CampoObbligatorio : this.FindResource("ucCentrale.NomeCentraleMsg").ToString(), this);
            }
            else if (txtBox != txtDescrizione)
            {
                Globals.SetTextBoxProperties(txtBox, NumeroValido(txtBox), Globals.CampoObbligatorioNum, this);
            }
            // Any text change, valid or not, marks the tab unsaved.
            unsaved = true;
        }

        private void chkBox_Changed(object sender, RoutedEventArgs e)
        {
            unsaved = true;
        }

        private void cmbTipoCentrale_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            unsaved = true;
        }

        #endregion

        /// <summary>
        /// Scrive in path i dati della centrale. Returns false after logging any failure.
        /// </summary>
        private bool StampaCentrale(string path)
        {
            Document document = null;
            System.IO.FileStream fs = null;
            try
            {
                Impianto impianto = Globals.Impianto;
                document = new Document(PageSize.A4, Globals.MLeft, Globals.MRight, Globals.MTop, Globals.MBottom);
                // pdfPage receives the tab title and this control and is attached to the writer as
                // its page event handler.
                pdfPage pdfPage = new pdfPage(Title, this, true);

                fs = new System.IO.FileStream(path, System.IO.FileMode.Create);
                // The writer must be bound to the document before Open, because iTextSharp writes
                // the content through it.
                PdfWriter writer = PdfWriter.GetInstance(document, fs);
                writer.PageEvent = pdfPage;
                document.Open();

                // All lines are gathered in one outer Paragraph and added in a single call. Each
                // value comes from Globals.Impianto, which Stampa has just saved from the
                // controls.
                Paragraph scriviTesto = new Paragraph();
                scriviTesto.Add(new Paragraph(this.FindResource("NomeCentrale") + " " + impianto.NomeCentrale));
                scriviTesto.Add(new Paragraph(this.FindResource("Descrizione") + " " + impianto.Descrizione));
                scriviTesto.Add(new Paragraph(this.FindResource("TipoCentrale") + " " + impianto.TipoCentrale));
                scriviTesto.Add(new Paragraph(TestoSiNo("ModBilancie", impianto.ModBilancie)));
                scriviTesto.Add(new Paragraph(TestoSiNo("ModSetteSchede", impianto.ModSetteSchede)));
                scriviTesto.Add(new Paragraph(TestoRitardo("RitardoRele", impianto.RitardoRele)));
                scriviTesto.Add(new Paragraph(TestoRitardo("RitardoSirena1", impianto.RitardoSirena1)));
                scriviTesto.Add(new Paragraph(TestoRitardo("RitardoSirena2", impianto.RitardoSirena2)));
                scriviTesto.Add(new Paragraph(TestoRitardo("RitardoT1", impianto.RitardoT1)));
                scriviTesto.Add(new Paragraph(TestoRitardo("RitardoT2", impianto.RitardoT2)));
                scriviTesto.Add(new Paragraph(this.FindResource("NumeroPannelli") + " " + impianto.NumeroPannelli));
                scriviTesto.Add(new Paragraph(TestoSiNo("Teletrasmissione", impianto.Teletrasmissione)));
                scriviTesto.Add(new Paragraph(TestoSiNo("Presidiata", impianto.Presidiata)));
                scriviTesto.Add(new Paragraph(TestoSiNo("EsclusioneSirene", impianto.EsclusioneSirene)));
                scriviTesto.Add(new Paragraph(TestoSiNo("SerialePc", impianto.SerialePc)));
                scriviTesto.Add(new Paragraph(TestoSiNo("SerialePrint", impianto.SerialePrint)));
                scriviTesto.Add(new Paragraph(TestoSiNo("SerialeMS", impianto.SerialeMS)));
                scriviTesto.Add(new Paragraph(TestoSiNo("SerialeRem", impianto.SerialeRem)));
                document.Add(scriviTesto);

                // Closing the document finishes the PDF output before the file stream is closed.
                document.Close();
                fs.Close();
                return true;
            }
            catch (Exception ex)
            {
                // The document is closed only if Open was reached, and the stream only if it was
                // created, since the failure can happen at any step above.
                if (document != null && document.IsOpen()) document.Close();
                if (fs != null) fs.Close();
                App.log.WriteLog(this.GetType().Name, "StampaCentrale", "Errore nella stampa", ex);
                return false;
            }
        }

        private string TestoSiNo(string chiave, bool valore)
        {
            // Only the yes text comes from resources; the no text is the literal No. Example:
            // ModBilancie true gives the ModBilancie resource, a colon and the Si resource.
            return this.FindResource(chiave) + ": " + (valore ? this.FindResource("Si") : "No");
        }

        private string TestoRitardo(string chiave, int secondi)
        {
            int min = 0, sec = 0;
            Globals.GetMinSecFromSec(secondi, ref min, ref sec);
            // Example: if the split gives 2 and 5, the line reads the label, 2, the Minuti text, 5
            // and the Secondi text, with the parts separated by spaces.
            return this.FindResource(chiave) + " " + min + " " + this.FindResource("Minuti") + " " + sec + " " + this.FindResource("Secondi");
        }
    }
}
