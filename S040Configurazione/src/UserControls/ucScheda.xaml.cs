/*
 * Edits one Scheda in a tab. CompilaForm copies its fields into the controls, the formula buttons
 * open a wndFormula dialog on the selected Formula, and SaveScheda checks the name and writes the
 * controls back. A new Scheda starts as a plain instance with the formula controls disabled. Its
 * first successful save replaces it with an instance of the type chosen in cmbTipo, adds that
 * instance to Globals.Impianto.Schede and locks the type. The unsaved flag is raised by edits and
 * cleared by loading or saving, and ControllaSalvataggio uses it to decide whether to ask before
 * closing; Stampa saves first, then writes the Scheda and its formula table to a PDF with
 * iTextSharp.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using S040Configurazione.Classi;
using iTextSharp.text;
using iTextSharp.text.pdf;
using S040Configurazione.Forms;
using System.Windows.Forms;

namespace S040Configurazione.UserControls
{
    /// <summary>
    /// Interaction logic for ucScheda.xaml
    /// </summary>
    public partial class ucScheda : System.Windows.Controls.UserControl, ITabbedMDI
    {
        /// <summary>
        /// Set by SaveScheda: true when the last save stopped on an empty or duplicate name, false
        /// once the name passed. Stampa reads it because it reaches SaveScheda through btnOk_Click,
        /// which drops the return value.
        /// </summary>
        private bool annulla;
        /// <summary>
        /// True until the first successful save. While true, SaveScheda builds a new concrete
        /// instance and adds it to the installation instead of updating scheda in place.
        /// </summary>
        private bool nuovaScheda = true;
        /// <summary>
        /// Must be set by whoever creates this control before any save, since SaveScheda calls its
        /// PopolaAlbero.
        /// </summary>
        public wndMain parent;
        /// <summary>
        /// The Scheda being edited. For a new one it is replaced on first save by the concrete
        /// instance added to Globals.Impianto.Schede.
        /// </summary>
        private Scheda scheda;
        /// <summary>
        /// Raised by the edit and change handlers (grid edit start, type change, checkbox change,
        /// formula add or delete) and cleared by CompilaForm and SaveScheda.
        /// </summary>
        private bool unsaved = false;
        private Scheda vecchiaScheda;

        public ucScheda()
        {
            InitializeComponent();
        }

        public event delClosed CloseInitiated;

        #region ITabbedMDI Members

        public string UniqueTabName
        {
            get
            {
                return "tbScheda";
            }
        }

        public string Title
        {
            get
            {
                return this.FindResource("DatiGenerali").ToString();
            }
        }

        public string ImageSource
        {
            get
            {
                return "";
            }
        }

        /// <summary>
        /// Returns whether the tab may close; the decision is made in ControllaSalvataggio.
        /// </summary>
        public bool CanClose(bool confermato)
        {
            return ControllaSalvataggio(confermato);
        }

        /// <summary>
        /// Setting ItemsSource to null first makes the list drop and re-read scheda.Formule.
        /// Assigning the same collection reference again would not count as a change, so edits made
        /// to it would not show; the same pair of lines is used after every change to the formulas.
        /// </summary>
        public void RefreshControl()
        {
            if (scheda != null)
            {
                lsvFormule.ItemsSource = null;
                lsvFormule.ItemsSource = scheda.Formule;
            }
        }

        #endregion

        #region ITabbedMDI Members

        /// <summary>
        /// Prints the current Scheda to a PDF chosen by the user. Errors are logged rather than
        /// shown, except a false result from StampaScheda, which shows the ErroreStampa message.
        /// </summary>
        public void Stampa()
        {
            try
            {
                // Calling the handler directly runs SaveScheda. Printing then stops when the name
                // is empty or not unique, so the PDF only shows values that were stored.
                btnOk_Click(this.btnOk, null);

                if (annulla)
                {
                    return;
                }

                SaveFileDialog sd = new SaveFileDialog();
                // Globals.Stampa receives the dialog by reference with a proposed file name built
                // from the Scheda resource and the current time in day-month-year-hourminutesecond
                // form.
                Globals.Stampa(ref sd, this.FindResource("Scheda") + "-" + DateTime.Now.ToString("dd-MM-yyyy-HHmmss") + ".pdf");

                Process proc = new Process();

                if (sd.ShowDialog() == DialogResult.OK)
                {
                    try
                    {
                        // The process is started on the file's path only after StampaScheda
                        // returned true. A false result means StampaScheda has already logged its
                        // exception.
                        if (this.StampaScheda(sd.FileName))
                        {
                            proc.EnableRaisingEvents = false;
                            proc.StartInfo.FileName = sd.FileName;
                            proc.Start();
                        }
                        else
                        {
                            System.Windows.MessageBox.Show(this.FindResource("ErroreStampa").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Error);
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
        /// Returns true when closing may go on. With confermato the Scheda is saved without asking,
        /// even if nothing changed, and the save result is returned. Otherwise, with pending
        /// changes, the user chooses: Yes returns the save result (false on an empty or duplicate
        /// name), No discards and returns true, Cancel returns false. With no pending changes it
        /// returns true.
        /// </summary>
        public bool ControllaSalvataggio(bool confermato)
        {
            if (confermato)
            {
                return SaveScheda();
            }
            if (unsaved)
            {
                switch (System.Windows.MessageBox.Show(this.FindResource("MsgSalva").ToString(), App.App_Name, MessageBoxButton.YesNoCancel, MessageBoxImage.Question))
                {
                    case MessageBoxResult.Cancel:
                        return false;
                    case MessageBoxResult.Yes:
                        return SaveScheda();
                    default:
                        return true;
                }
            }
            else
                return true;
        }

        /// <summary>
        /// Starting any cell edit counts as a change, even if the value ends up the same.
        /// </summary>
        private void dgrFormule_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            unsaved = true;
        }

        private void dgrFormule_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
        }

        private void btnNuovo_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The editor gets the current scheda. The dialog is shown and the list rebuilt
                // only when NuovaFormula returns true, but unsaved is raised in either case.
                wndFormula wFormula = new wndFormula();
                wFormula.Title = this.FindResource("ucScheda.NuovaFormula") + " " + this.cmbNome.Text;
                wFormula.ucFormula.scheda = scheda;
                if (wFormula.ucFormula.NuovaFormula())
                {
                    wFormula.ShowDialog();
                    lsvFormule.ItemsSource = null;
                    lsvFormule.ItemsSource = scheda.Formule;    
                }
                this.unsaved = true;
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "btnNuovo_Click", "Errore nella creazione della formula", ex);
            }
        }

        private void btnModifica_Click(object sender, RoutedEventArgs e)
        {
            ModificaFormula();
        }

        /// <summary>
        /// Shared by the Modifica button and a double click on the list. With no selection it only
        /// shows the SelezionaFormula message.
        /// </summary>
        private void ModificaFormula()
        {
            try
            {
                if (this.lsvFormule.SelectedIndex >= 0)
                {
                    Formula f = (Formula)this.lsvFormule.SelectedItem;
                    wndFormula wFormula = new wndFormula();
                    wFormula.Title = this.FindResource("ucScheda.ModificaFormula") + f.Numero.ToString() + " - " + this.FindResource("Unita")+ " " + this.cmbNome.Text;

                    wFormula.ucFormula.scheda = scheda;
                    wFormula.ucFormula.formula = f;
                    wFormula.ucFormula.ModificaFormula();
                    wFormula.ShowDialog();
                    
                    // Takes back whatever Scheda the editor holds once the modal dialog has
                    // closed, then rebuilds the list from it. Unsaved is not changed here.
                    scheda = wFormula.ucFormula.scheda;
                    lsvFormule.ItemsSource = null;
                    lsvFormule.ItemsSource = scheda.Formule;
                }
                else
                {
                    System.Windows.MessageBox.Show(this.FindResource("SelezionaFormula").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "btnModifica_Click", "Errore nella modifica della formula", ex);
            }
        }

        private void btnElimina_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.lsvFormule.SelectedIndex >= 0)
                {
                    // Removal happens only after a Yes. A failure in Remove is both shown, with
                    // the exception text, and logged, while any other error in this handler is
                    // only logged.
                    Formula f = (Formula)this.lsvFormule.SelectedItem;
                    if (System.Windows.MessageBox.Show(this.FindResource("ConfermaEliminaFormula").ToString() + f.Numero + "?", App.App_Name, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                    {
                        try
                        {
                            scheda.Formule.Remove(f);
                            lsvFormule.ItemsSource = null;
                            lsvFormule.ItemsSource = scheda.Formule;
                            this.unsaved = true;
                        }
                        catch (Exception ex)
                        {
                            System.Windows.MessageBox.Show((this.FindResource("ErroreEliminaFormula")) + " " + ex, App.App_Name, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            App.log.WriteLog(this.GetType().Name, "btnElimina_Click", "Errore nella cancellazione della formula", ex);
                        }
                    } 
                }
                else
                {
                    System.Windows.MessageBox.Show(this.FindResource("SelezionaFormulaElimina").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "btnElimina_Click", "Errore nell'eliminazione della formula", ex);
            }
        }

        /// <summary>
        /// Loads a Scheda into the form. For an existing one the formula controls are enabled and
        /// the type is locked, because the concrete instance already exists. For a new one the type
        /// stays selectable and the formula controls keep the state NuovaScheda set. Exceptions,
        /// including a failed cast in CompilaForm, are logged and can leave the form partly filled.
        /// </summary>
        public void ApriScheda(Scheda scheda, bool nuovo)
        {
            try
            {
                this.scheda = scheda;


                if (nuovo)
                {
                    this.cmbTipo.IsEnabled = true;
                }
                else
                {
                    AbilitaElementi(true);
                    this.cmbTipo.IsEnabled = false;
                }
                CompilaForm();
                nuovaScheda = nuovo;
                // The copy is taken after CompilaForm, so it matches what the form shows at load
                // time.
                vecchiaScheda = ObjectCopier.Clone<Scheda>(scheda);

            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "ApriScheda", "Errore nell'apertura della scheda", ex);
            }
        }

        /// <summary>
        /// Starts a blank Scheda with the formula buttons and list disabled; SaveScheda enables
        /// them after the first save has put the concrete instance in scheda.
        /// </summary>
        public void NuovaScheda()
        {
            AbilitaElementi(false);
            scheda = new Scheda();
            ApriScheda(scheda, true);
        }

        /// <summary>
        /// Copies scheda into the controls. One checkbox serves both LED flags: it shows
        /// LedSensoriAccesi for S442 and LedDispositiviAccesi for S441. The casts need the object's
        /// concrete type to match TScheda, or an InvalidCastException reaches the caller.
        /// </summary>
        private void CompilaForm()
        {
            this.cmbTipo.SelectedItem = scheda.TScheda;
            this.cmbNome.Text = scheda.NomeScheda;
            this.chkRidondata.IsChecked = scheda.Ridondata;
            this.chkModSetteSchede.IsChecked = scheda.ModSetteSchede;

            this.lsvFormule.ItemsSource = null;
            this.lsvFormule.ItemsSource = scheda.Formule;

            if (scheda.TScheda == TipoScheda.S442)
            {
                this.chkLedSensoriAccesi.IsChecked = ((SchedaS442)scheda).LedSensoriAccesi;
            }

            if (scheda.TScheda == TipoScheda.S441)
            {
                this.chkLedSensoriAccesi.IsChecked = ((SchedaS441)scheda).LedDispositiviAccesi;
            }

            // Cleared last so that the loaded values count as saved, even when setting the
            // controls above ran change handlers that raise unsaved, such as
            // cmbTipo_SelectionChanged.
            unsaved = false;
        }

        private void RicalcoloNumFormula()
        {
            int j = 10;
            foreach (Formula item in lsvFormule.Items)
            {
                item.Numero = j;
                j++;
            }
        }

        /// <summary>
        /// Rejects a name used by any Scheda in Globals.Impianto.Schede unless it equals the
        /// current scheda's own name, so keeping the current name always passes. The comparison is
        /// exact and case-sensitive. Example: current name A, installation names A and B: B gives
        /// false, A and C give true; an empty installation gives true.
        /// </summary>
        private bool NomeUnivoco(string nome)
        {
            foreach (Scheda s in Globals.Impianto.Schede)
            {
                if (nome == s.NomeScheda && nome != scheda.NomeScheda)
                {
                    return false;
                }
            }
            return true;
        }

        #region eventi

        /// <summary>
        /// Errors thrown by SaveScheda are logged here and its result is dropped. Callers such as
        /// Stampa read annulla instead.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                SaveScheda();
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "btnOk_Click", "Errore", ex);
            }
        }

        /// <summary>
        /// Checks the name, copies the controls into scheda, refreshes the parent's tree and marks
        /// the form saved, then returns true. Returns false with scheda unchanged when the trimmed
        /// name is empty or the name is not unique. The untrimmed text is what is checked and
        /// stored.
        /// </summary>
        private bool SaveScheda()
        {
            // Assumed to fail until the name passes, so both false returns leave annulla true.
            annulla = true;
            if (this.cmbNome.Text.Trim().Length > 0)
            {
                if (!NomeUnivoco(cmbNome.Text))
                {
                    System.Windows.MessageBox.Show(this.FindResource("ucScheda.NomeUnivocoMsg").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }

                annulla = false;

                // Written to the working scheda first. For a new Scheda these values are then
                // copied into the concrete instance below.
                scheda.NomeScheda = cmbNome.Text;
                scheda.Ridondata = this.chkRidondata.IsChecked.GetValueOrDefault();
                scheda.TScheda = (TipoScheda)this.cmbTipo.SelectedItem;
                scheda.ModSetteSchede = this.chkModSetteSchede.IsChecked.GetValueOrDefault();

                // A new board is saved by building an instance of its concrete type, creating its
                // lines, relays, channels or outputs, and adding that instance to the
                // installation; the tab goes on with that instance. NA adds nothing. Existing
                // boards are updated in place in the else branch.
                if (nuovaScheda)
                {
                    switch (scheda.TScheda)
                    {
                        case TipoScheda.NA:
                            break;
                        case TipoScheda.S441:
                            SchedaS441 s441 = new SchedaS441();
                            s441.CreaLinee();
                            s441.NomeScheda = scheda.NomeScheda;
                            s441.Ridondata = scheda.Ridondata;
                            s441.TScheda = scheda.TScheda;
                            s441.ModSetteSchede = scheda.ModSetteSchede;
                            s441.LedDispositiviAccesi = this.chkLedSensoriAccesi.IsChecked.GetValueOrDefault();
                            Globals.Impianto.Schede.Add(s441);
                            scheda = s441;
                            break;
                        case TipoScheda.S442:
                            SchedaS442 s442 = new SchedaS442();
                            s442.CreaLinee();
                            s442.NomeScheda = scheda.NomeScheda;
                            s442.Ridondata = scheda.Ridondata;
                            s442.TScheda = scheda.TScheda;
                            s442.ModSetteSchede = scheda.ModSetteSchede;
                            s442.LedSensoriAccesi = this.chkLedSensoriAccesi.IsChecked.GetValueOrDefault();
                            Globals.Impianto.Schede.Add(s442);
                            scheda = s442;
                            break;
                        case TipoScheda.S443:
                            SchedaS443 s443 = new SchedaS443();
                            s443.CreaRele();
                            s443.NomeScheda = scheda.NomeScheda;
                            s443.Ridondata = scheda.Ridondata;
                            s443.TScheda = scheda.TScheda;
                            s443.ModSetteSchede = scheda.ModSetteSchede;
                            Globals.Impianto.Schede.Add(s443);
                            scheda = s443;
                            break;
                        case TipoScheda.S444:
                            SchedaS444 s444 = new SchedaS444();
                            s444.NomeScheda = scheda.NomeScheda;
                            s444.Ridondata = scheda.Ridondata;
                            s444.TScheda = scheda.TScheda;
                            s444.ModSetteSchede = scheda.ModSetteSchede;
                            Globals.Impianto.Schede.Add(s444);
                            scheda = s444;
                            break;
                        case TipoScheda.S448:
                            SchedaS448 s448 = new SchedaS448();
                            s448.CreaLinee();
                            s448.NomeScheda = scheda.NomeScheda;
                            s448.Ridondata = scheda.Ridondata;
                            s448.TScheda = scheda.TScheda;
                            s448.ModSetteSchede = scheda.ModSetteSchede;
                            Globals.Impianto.Schede.Add(s448);
                            scheda = s448;
                            break;
                        case TipoScheda.S500:
                            SchedaS500 s500 = new SchedaS500();
                            s500.CreaCanali();
                            s500.NomeScheda = scheda.NomeScheda;
                            s500.Ridondata = scheda.Ridondata;
                            s500.TScheda = scheda.TScheda;
                            s500.ModSetteSchede = scheda.ModSetteSchede;
                            Globals.Impianto.Schede.Add(s500);
                            scheda = s500;
                            break;
                        case TipoScheda.S453:
                            SchedaS453 s453 = new SchedaS453();
                            s453.CreaOutput();
                            s453.NomeScheda = scheda.NomeScheda;
                            s453.Ridondata = scheda.Ridondata;
                            s453.TScheda = scheda.TScheda;
                            s453.ModSetteSchede = scheda.ModSetteSchede;
                            Globals.Impianto.Schede.Add(s453);
                            scheda = s453;
                            break;
                        default:
                            break;
                    }
                }
                else
                {
                    // On update only the LED flag needs handling by type, because the same
                    // checkbox maps to a different property on S442 and S441.
                    if (scheda.TScheda == TipoScheda.S442)
                    {
                        ((SchedaS442)scheda).LedSensoriAccesi = this.chkLedSensoriAccesi.IsChecked.GetValueOrDefault();
                    }

                    if (scheda.TScheda == TipoScheda.S441)
                    {
                        ((SchedaS441)scheda).LedDispositiviAccesi = this.chkLedSensoriAccesi.IsChecked.GetValueOrDefault();
                    }
                }
                // The type is locked after saving because CompilaForm, the update branch above and
                // StampaScheda cast scheda according to TScheda, so the two must keep matching.
                parent.PopolaAlbero(("S_" + scheda.NomeScheda));
                nuovaScheda = false;
                AbilitaElementi(true);
                cmbTipo.IsEnabled = false;
                unsaved = false;
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Enables or disables the formula buttons and the list together. They are disabled only
        /// for a new Scheda until its first save.
        /// </summary>
        private void AbilitaElementi(bool abilita)
        {
            this.btnNuovo.IsEnabled = abilita;
            this.btnElimina.IsEnabled = abilita;
            this.btnModifica.IsEnabled = abilita;
            this.lsvFormule.IsEnabled = abilita;
        }

        /// <summary>
        /// Refills the name choices and the identifier label for the chosen type through Globals.
        /// The LED checkbox is shown only for S442 and S441, the two types that store a LED flag;
        /// Hidden keeps its layout space. Any selection change, including the one CompilaForm
        /// makes, raises unsaved.
        /// </summary>
        private void cmbTipo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Globals.FillUnitsList(this.cmbNome, (TipoScheda)this.cmbTipo.SelectedItem);
            Globals.FillLabelType(txtIdentificativo, (TipoScheda)cmbTipo.SelectedItem, this);
            if ((TipoScheda)this.cmbTipo.SelectedItem == TipoScheda.S442 || (TipoScheda)this.cmbTipo.SelectedItem == TipoScheda.S441)
            {
                this.chkLedSensoriAccesi.Visibility = Visibility.Visible;
            }
            else
            {
                this.chkLedSensoriAccesi.Visibility = Visibility.Hidden;
            }
            this.unsaved = true;
        }

        /// <summary>
        /// Writes the PDF at path and returns true. On any exception it logs, closes what was
        /// opened and returns false. The text comes first as one Paragraph: type, name, the two yes
        /// or no flags, and for S442 or S441 the LED state and whether the first two lines are
        /// enabled. A two-column table of formulas follows.
        /// </summary>
        private bool StampaScheda(string path)
        {
            string sDescr = "";
            string sDescrRid = "";
            Document document = null;
            System.IO.FileStream fs = null;
            try
            {
                document = new Document(PageSize.A4, Globals.MLeft, Globals.MRight, Globals.MTop, Globals.MBottom);
                pdfPage pdfPage = new pdfPage(sDescr, this, true);


                fs = new System.IO.FileStream(path, System.IO.FileMode.Create);
                // The writer is attached and given the page event handler before Open, so the
                // handler is in place from the first page.
                PdfWriter writer = PdfWriter.GetInstance(document, fs);
                writer.PageEvent = pdfPage;
                document.Open();

                Font f8 = FontFactory.GetFont("Helvetica", 8, Font.NORMAL);
                Font f8b = FontFactory.GetFont("Helvetica", 8, Font.BOLD);

                Paragraph scriviTesto = new Paragraph();
                scriviTesto.Add(new Paragraph(this.FindResource("TipoScheda") + " " + scheda.TScheda.ToString()));
                scriviTesto.Add(new Paragraph(this.FindResource("NomeScheda") + " " + scheda.NomeScheda));
                // The yes case uses the Si resource, while the no case is a fixed string.
                sDescrRid = this.FindResource("Ridondata") + ": ";
                if (scheda.Ridondata)
                {
                    scriviTesto.Add(new Paragraph(sDescrRid + this.FindResource("Si")));
                }
                else
                {
                    scriviTesto.Add(new Paragraph(sDescrRid + "No"));
                }
                sDescrRid = this.FindResource("ModSetteSchede") + ": ";
                if (scheda.ModSetteSchede)
                {
                    scriviTesto.Add(new Paragraph(sDescrRid + this.FindResource("Si")));
                }
                else
                {
                    scriviTesto.Add(new Paragraph(sDescrRid + "No"));
                }

                if (scheda.TScheda == TipoScheda.S442)
                {
                    if (((SchedaS442)scheda).LedSensoriAccesi)
                    {
                        scriviTesto.Add(new Paragraph(this.FindResource("LedSensori") + " ON"));
                    }
                    else
                    {
                        scriviTesto.Add(new Paragraph(this.FindResource("LedSensori") + " OFF"));
                    }

                    // Indexes 0 and 1 of Linee must exist, or the exception ends the print through
                    // the catch below.
                    if (((SchedaS442)scheda).Linee[0].Abilitata)
                    {
                        scriviTesto.Add(new Paragraph(this.FindResource("Ucc.Linea1") + ": " + this.FindResource("Abilitata")));
                    }
                    else
                    {
                        scriviTesto.Add(new Paragraph(this.FindResource("Ucc.Linea1") + ": " + this.FindResource("Disabilitata")));
                    }
                    if (((SchedaS442)scheda).Linee[1].Abilitata)
                    {
                        scriviTesto.Add(new Paragraph(this.FindResource("Ucc.Linea2") + ": " + this.FindResource("Abilitata")));
                    }
                    else
                    {
                        scriviTesto.Add(new Paragraph(this.FindResource("Ucc.Linea2") + ": " + this.FindResource("Disabilitata")));
                    }
                }
                else if (scheda.TScheda == TipoScheda.S441)
                {
                    if (((SchedaS441)scheda).LedDispositiviAccesi)
                    {
                        scriviTesto.Add(new Paragraph(this.FindResource("LedSensori") + " ON"));
                    }
                    else
                    {
                        scriviTesto.Add(new Paragraph(this.FindResource("LedSensori") + " OFF"));
                    }

                    if (((SchedaS441)scheda).Linee[0].Abilitata)
                    {
                        scriviTesto.Add(new Paragraph(this.FindResource("Ucc.Linea1") + ": " + this.FindResource("Abilitata")));
                    }
                    else
                    {
                        scriviTesto.Add(new Paragraph(this.FindResource("Ucc.Linea1") + ": " + this.FindResource("Disabilitata")));
                    }
                    if (((SchedaS441)scheda).Linee[1].Abilitata)
                    {
                        scriviTesto.Add(new Paragraph(this.FindResource("Ucc.Linea2") + ": " + this.FindResource("Abilitata")));
                    }
                    else
                    {
                        scriviTesto.Add(new Paragraph(this.FindResource("Ucc.Linea2") + ": " + this.FindResource("Disabilitata")));
                    }
                }

                // The heading is added only when the formula table will follow it.
                if (scheda.Formule.Count > 0)
                {
                    scriviTesto.Add(new Paragraph(this.FindResource("Ucc.FormuleComplesse") + ":"));
                }
                document.Add(scriviTesto);

                if (scheda.Formule.Count > 0)
                {

                    // Relative widths: the number column gets 10 of 57 parts, about 17.5% of the
                    // table width, and the formula column 47 of 57, about 82.5%.
                    int[] widths = { 10, 47 };

                    Table tabella = new Table(2);

                    tabella.Width = 100;
                    tabella.Spacing = 1f;
                    tabella.Padding = 1f;
                    tabella.BorderColor = iTextSharp.text.BaseColor.Black;
                    tabella.SetWidths(widths);
                    tabella.DefaultHorizontalAlignment = Element.ALIGN_LEFT;
                    tabella.DefaultVerticalAlignment = Element.ALIGN_MIDDLE;

                    // A bold header row, then one row per Formula with its Numero and sFormula in
                    // the regular font.
                    var cell = new iTextSharp.text.Cell(new Phrase("Num.", f8b));
                    tabella.AddCell(cell);
                    
                    cell = new iTextSharp.text.Cell(new Phrase(this.FindResource("Formula").ToString(), f8b));
                    tabella.AddCell(cell);
                    
                    foreach (Formula f in scheda.Formule)
                    {
                        cell = new iTextSharp.text.Cell(new Phrase(f.Numero.ToString(), f8));
                        tabella.AddCell(cell);

                        cell = new iTextSharp.text.Cell(new Phrase(f.sFormula, f8));
                        tabella.AddCell(cell);
                    }

                    document.Add(tabella);
                }

                // The document is closed before the stream so its content is finished and written
                // before the file is released.
                document.Close();
                fs.Close();
                return true;
            }
            catch (Exception ex)
            {
                // Only what was actually opened is closed, since the failure may come before the
                // document or the stream exists.
                if (document != null && document.IsOpen()) document.Close();
                if (fs != null) fs.Close();
                App.log.WriteLog(this.GetType().Name, "StampaScheda", "Errore nella stampa", ex);
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Any checkbox change routed to this handler counts as a change.
        /// </summary>
        private void chkBox_Changed(object sender, RoutedEventArgs e)
        {
            unsaved = true;
        }

        /// <summary>
        /// A double click edits the selected Formula, the same as the Modifica button.
        /// </summary>
        private void lsvFormule_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ModificaFormula();
        }
    }
}
