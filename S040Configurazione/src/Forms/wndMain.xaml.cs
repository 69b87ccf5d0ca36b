/*
 * Runs the main window of a configuration tool. A tree lists the plant held in
 * Classi.Globals.Impianto: its central unit, its boards, and the lines of S441 and S442 boards. A
 * tab control shows editor controls for the chosen node. Menu items and toolbar buttons lead into
 * shared handlers that create, open, save, download or upload the plant, rebuild the tree with
 * PopolaAlbero and refill the tabs through AddTab. Each tab hosts an ITabbedMDI control and is
 * mirrored by name in a dictionary, so tabs and dictionary are cleared together, and ChiudiTab
 * must approve before tabs are replaced. Right clicks on the tree cache the chosen board or line
 * in fields that the context-menu handlers then change.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Wpf.Controls;
using Microsoft.Win32;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using System.IO.Ports;
using S040Configurazione.Forms;
using S040Configurazione.Classi;
using S040Configurazione.UserControls;
using System.Runtime.InteropServices;
using JalviNia;
using TabItem = System.Windows.Controls.TabItem;

namespace S040Configurazione.Forms
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class wndMain : Window
    {
        #region Variabili
      
        /// <summary>
        /// Maps the UniqueTabName of each open tab to its title. AddTab adds to it and both close
        /// paths remove from it. Every place that clears tbcMain.Items also clears it, so a key
        /// found here means a tab with that name is on screen. AlreadyExists relies on this to stop
        /// duplicate tabs.
        /// </summary>
        private readonly Dictionary<string, string> _mdiChildren = new Dictionary<string,string>();
        
        public bool continua; //indica se l'utente puo' proseguire o meno dopo la richiesta di attivazione del software
        /// <summary>
        /// Serial port settings handed to the settings dialog and to each communication tab.
        /// Window_Loaded replaces this instance with the one returned by the parameterless
        /// DeserializeFromXml.
        /// </summary>
        private MySerialPort mySP = new MySerialPort();
       
        /// <summary>
        /// True while the plant exists only in memory, after a new plant is created. It makes
        /// SalvaConfigurazione open the save dialog even when a path is already stored. A
        /// successful open or a save sets it back to false.
        /// </summary>
        private bool nuovaConfigurazione = true;
       
        /// <summary>
        /// Line fields filled by menuAlbero_MouseRightButtonDown when a line node is right-clicked.
        /// AbilitaLinea_Click flips the Abilitata flag of one of them according to the chosen menu
        /// item.
        /// </summary>
        private LineaS441 lineaS441;
        private LineaS442 lineaS442;
        /// <summary>
        /// The central-unit editor currently shown. It is set whenever a central tab is created and
        /// cleared when the tab named tbConfigurazione is closed by either close path.
        /// </summary>
        private ucCentrale mdiCentrale;
        /// <summary>
        /// The tree node whose editors fill the tabs. menuAlbero_MouseUp and PopolaAlbero record
        /// it, and ChiudiTab reselects it when a tab refuses to close, so the tree goes back to the
        /// node that matches the visible tabs.
        /// </summary>
        private TreeViewItem nodoAlbero;
        /// <summary>
        /// Board taken from the last right-clicked board or line node. It is the target of the
        /// delete, LED toggle and line enable/disable handlers.
        /// </summary>
        private Scheda scheda;

        #endregion

        #region Inizializzazione


        /// <summary>
        /// Reads the saved configuration and applies its language before InitializeComponent, so
        /// the culture is selected before the window markup loads. Each step has its own try block,
        /// so a failed config read still ends with a built window. Each failure is shown in its own
        /// message box.
        /// </summary>
        public wndMain()
        {
            try
            {
                Classi.Globals.ReadConfig();
                 App.SelectCulture(Classi.Globals.Lingua);
            }
            catch (Exception exc)
            {
                MessageBox.Show("Error read config :" + exc.Message);
            }
            try
            {
                InitializeComponent();
                
            }
            catch (Exception exc)
            {
                  MessageBox.Show("Error inizialize:" + exc.Message);
            }
        }

        #endregion

        private string GetVersion
        {
            get
            {
                string fullPath = System.Reflection.Assembly.GetAssembly(this.GetType()).Location;

                System.Reflection.AssemblyName assemblyName = System.Reflection.AssemblyName.GetAssemblyName(fullPath);

                return assemblyName.Version.ToString();
            }
        }

        #region Gestione TabItem
        /// <summary>
        /// Rimuove un item dalla lista
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbcMain_TabItemClosed(object sender, TabItemEventArgs e)
        {
            // Runs when a tab is closed from its own header. CloseTab handles closes requested by
            // the control itself. Both paths drop the name from _mdiChildren, so a later AddTab
            // with the same name builds a fresh tab instead of focusing a missing one.
            _mdiChildren.Remove(((ITabbedMDI)e.TabItem.Content).UniqueTabName);

            // With the central editor gone, the plant-dependent commands are disabled and the
            // cached central control is released.
            if (((ITabbedMDI)e.TabItem.Content).UniqueTabName == "tbConfigurazione")
            {
                AbilitaElementi(false);
                mdiCentrale = null;
            }

        }

        /// <summary>
        /// Dimensiona il contenuto della tab all'interno del contenitore 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            TabItem tbi;
            // Sizes each tab's content to the tab control minus 10 pixels of width and 30 of
            // height, the same margins AddTab uses. For example, a tab control measuring 800 by
            // 600 gives content of 790 by 570. Every item is cast to TabItem and its content to
            // UserControl.
            foreach (object item in tbcMain.Items)
            {
                tbi = (TabItem)item;
                ((UserControl)tbi.Content).Width = tbcMain.ActualWidth - 10;
                ((UserControl)tbi.Content).Height = tbcMain.ActualHeight - 30;
            }
        }
        #endregion

        #region Menu' Strumenti

        /// <summary>
        /// Crea una nuova centrale
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuFileNuovo_Click(object sender, RoutedEventArgs e)
        {
            // A plant already in memory is only replaced after the user answers Yes. Any other
            // answer leaves the tabs and the plant untouched.
            bool esegui = true;
            if (Classi.Globals.Impianto != null)
            {
                if (MessageBox.Show(FindResource("RichiestaChiusura").ToString(), App.App_Name, MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                {
                    esegui = false;
                }
            }

            if (esegui)
            {
                // Tabs and the name dictionary are emptied together, keeping the invariant that
                // every dictionary key has a matching tab.
                tbcMain.Items.Clear();
                _mdiChildren.Clear();

                Classi.Globals.Impianto = new Impianto();

                // An empty name rebuilds the tree from the new, empty plant without selecting any
                // board or line node.
                PopolaAlbero("");

               
                ucCentrale f = new ucCentrale();
                AddTab(f);
                // AddTab selects the tab it adds, so the control is read back from the selected
                // item. The tabs were just cleared, so that item is the control created above.
                f = (ucCentrale)((TabItem)tbcMain.SelectedItem).Content;
                f.ApriCentrale();
                f.parent = this;

                AbilitaElementi(true);

                mdiCentrale = f;
                // The new plant has no file yet, so the first save will ask for a name.
                nuovaConfigurazione = true;
            }
        }

        /// <summary>
        /// Crea una nuova scheda
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuFileNuovaScheda_Click(object sender, RoutedEventArgs e)
        {
            // Caps the plant at 26 boards, the same limit ApriConfigurazione applies to loaded
            // files. At 26 boards the user is told and nothing else happens.
            int maxNumSchede = 26;
            if (Classi.Globals.Impianto.Schede.Count >= maxNumSchede)
            {
                MessageBox.Show(FindResource("NoNuovaScheda").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Information);
                return;
            }

            // Every open tab must agree to close. If one refuses, ChiudiTab focuses it and
            // restores the tree selection, and no new-board editor opens.
            if (ChiudiTab(false))
            {
                tbcMain.Items.Clear();
                _mdiChildren.Clear();

                ucScheda m = new ucScheda();
                AddTab(m);

                m = (ucScheda)((TabItem)tbcMain.SelectedItem).Content;
                // NuovaScheda prepares the editor for a board not yet in the plant. parent then
                // gives the control a reference to this window.
                m.NuovaScheda();

                AbilitaElementi(true);

                m.parent = this;
            }
        }

        #endregion

        #region Gestione Impianto
                /// <summary>
        /// Caricamento della finestra
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            string seriale=""; //il codice seriale del dispositivo;
            // Activation check: the serial from Attivazione.GetSerialActivation and the value
            // stored under the registration key go to Attivazione.IsActivation. On a mismatch the
            // activation dialog opens with continua preset to false. The window closes unless the
            // dialog sets continua to true.
            seriale = Attivazione.GetSerialActivation();
            
            if (!Attivazione.IsActivation(seriale, Attivazione.GetRegisterKey("registrationNumber")))
            {
                wndAttivazione fa = new wndAttivazione();
                fa.continua = false;
                fa.codSeriale = seriale;
                fa.ShowDialog();

                if (fa.continua == false)
                {
                    this.Close();
                }
            }
            
            // No plant is open at start-up, so plant-dependent commands start disabled before the
            // title gets the assembly version.
            AbilitaElementi(false);
            Title = "DF48-SWP" + " - " + GetVersion;

          mySP = Classi.Globals.DeserializeFromXml(); 
          // The language menu header and the language button image are set from the configured
          // culture.
          ImpostaLingua();

            // The tree is rebuilt. With no plant loaded, PopolaAlbero empties the tree and
            // returns.
            PopolaAlbero("");

            mnuHelpVersione.Header=FindResource("Versione").ToString() +" " + App.App_Name;
  
              
        }

        /// <summary>
        /// Imposta la lingua
        /// </summary>
        private void ImpostaLingua()
        {
            // The language button shows the language the user would switch to. With Italian active
            // it shows the English image, and otherwise the Italian one. The culture is then
            // applied again from Classi.Globals.Lingua.
            mnuLingua.Header = FindResource("Lingua").ToString();
            if (Classi.Globals.Lingua == "it-IT")
            {
                btnLinguaImg.Source = Classi.Globals.GetResourceImageSource("Inglese");
            }
            else
            {
                btnLinguaImg.Source = Classi.Globals.GetResourceImageSource("Italiano");
            }

            App.SelectCulture(Classi.Globals.Lingua);
        }
        
        /// <summary>
        /// Abilita o meno gli elementi della musk principale
        /// </summary>
        /// <param name="abilita"></param>
        public void AbilitaElementi(bool abilita)
        {
            // Enables or disables commands that need a plant: new board and upload follow abilita.
            // Download stays enabled in both states, because its handler builds an empty plant
            // when none exists. The common toolbar images are reloaded on every call.
            mnuFileNuovaScheda.IsEnabled = abilita;
            mnuComunicazioneUpload.IsEnabled = abilita;
            mnuComunicazioneDownload.IsEnabled = true;

            //bar
            btnDownload.IsEnabled = true;
            btnUpload.IsEnabled = abilita;
            btnNuovaScheda.IsEnabled = abilita;

            //Immagini
            NuovaCentraleImg.Source = Classi.Globals.GetResourceImageSource("nuova");
            ApriCentraleImg.Source = Classi.Globals.GetResourceImageSource("apri");
            btnStampaImg.Source = Classi.Globals.GetResourceImageSource("Print");
            ImpostazioniImg.Source = Classi.Globals.GetResourceImageSource("configurazione");

            // In the disabled state the upload and new-board buttons get their disabled images,
            // matching the IsEnabled values set above.
            if (!abilita)
            {
                //altro
                DownloadImg.Source = Classi.Globals.GetResourceImageSource("download");
                UploadImg.Source = Classi.Globals.GetResourceImageSource("uploadDisable");
              
                NuovaSchedaImg.Source = Classi.Globals.GetResourceImageSource("newUnitDisable");

            }
            else
            {
                //altro
                SalvaImg.Source = Classi.Globals.GetResourceImageSource("save");
                DownloadImg.Source = Classi.Globals.GetResourceImageSource("download");
                UploadImg.Source = Classi.Globals.GetResourceImageSource("upload");
                NuovaSchedaImg.Source = Classi.Globals.GetResourceImageSource("newUnit");
            }
        }

        /// <summary>
        /// Opens a plant file and rebuilds tabs and tree around it.
        /// </summary>
        private void ApriImpianto()
        {
            // Tabs are cleared before the file dialog opens, so cancelling or a failed load leaves
            // the tab area empty.
            tbcMain.Items.Clear();
            _mdiChildren.Clear();

            if (ApriConfigurazione())
            {
                // When the plant has the scale module, its tab is added first. AddTab selects the
                // newest tab, so the central tab ends up selected.
                if (Classi.Globals.Impianto.ModBilancie)
                {
                    AddTab(new ucBilancie());
                }

                ucCentrale f = new ucCentrale();
                AddTab(f);
                f = (ucCentrale)((TabItem)tbcMain.SelectedItem).Content;
                f.parent = this;

                AbilitaElementi(true);

                mdiCentrale = f;
                // The plant now comes from a file, so a plain save writes back to the same path
                // without a dialog.
                nuovaConfigurazione = false;

                PopolaAlbero("");
            }
        }

        /// <summary>
        /// Apre un impianto
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuFileApri_Click(object sender, RoutedEventArgs e)
        {
                ApriImpianto();
        }
        #endregion

        #region Forms open/save

        /// <summary>
        /// Nuova centrale
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNew_Click(object sender, RoutedEventArgs e)
        {
            this.mnuFileNuovo_Click(this.mnuFileNuovo, null);
        }

        /// <summary>
        /// Apri centrale
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOpen_Click(object sender, RoutedEventArgs e)
        {
            // Plant commands are disabled first. ApriImpianto enables them again only after a
            // successful load.
            AbilitaElementi(false);
            this.mnuFileApri_Click(this.mnuFileApri, null);
        }

        /// <summary>
        /// Esci dal programma
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuFileEsci_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion

        #region Gestione configurazione: Nuova, Apri, Salva

        /// <summary>
        /// Apre una configurazione
        /// </summary>
        public bool ApriConfigurazione()
        {
            // Returns true only when a file was chosen and loaded. Cancelling the dialog returns
            // false with no message. Any exception, including a failed trim of surplus boards,
            // shows the error with the exception text, writes a log entry and returns false.
            try
            {
                int maxNumSchede=26;
                System.Windows.Forms.OpenFileDialog mf = new System.Windows.Forms.OpenFileDialog();
                mf.Filter = "*.xml (File di configurazione)|*.xml";
                mf.CheckPathExists = true;
                 if (mf.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Read first, so a file that fails to load leaves the open plant and its flag as
                    // they were.
                    Impianto caricato = Classi.Globals.DeserializeFromXml(mf.FileName);
                    nuovaConfigurazione = false;
                    Classi.Globals.Impianto = caricato;

                    // Path and file name are stored on the plant, so later saves and the tree use
                    // this file.
                    Classi.Globals.Impianto.PercorsoFile = mf.FileName;
                     Classi.Globals.Impianto.NomeFile = Path.GetFileName(Classi.Globals.Impianto.PercorsoFile);
                    // A file with more than 26 boards is cut down to its first 26 after the user
                    // is told. A file with 26 or fewer is kept whole.
                    if (Classi.Globals.Impianto.Schede.Count > maxNumSchede)
                    {
                        if (!EliminaNSchede(maxNumSchede))
                        {
                            // A failed trim becomes an exception so the single catch below reports
                            // it the same way as a read failure.
                            throw new Exception();
                        }
                    }

                    return true;
                }


                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(FindResource("ErroreCaricamento")+ ex.ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Error);
                App.log.WriteLog(this.GetType().Name, "ApriConfigurazione", "Errore nel caricamento della configurazione", ex);
                return false;
            }
        }
        /// <summary>
        /// Tells the user, then removes boards from the last index down to nMax. Going backwards
        /// keeps the lower indices stable while the loop runs. With 30 boards and nMax 26, indices
        /// 29, 28, 27 and 26 are removed, leaving 26. The tree is rebuilt afterwards. Any exception
        /// is caught and reported as false instead of being thrown.
        /// </summary>
        public bool EliminaNSchede(int nMax)
        {
            try
            {
                MessageBox.Show(FindResource("EliminaSchede").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Information);
                for (int i = Classi.Globals.Impianto.Schede.Count - 1; i >= nMax; i--)
                {
                    Classi.Globals.Impianto.Schede.Remove(Classi.Globals.Impianto.Schede[i]);
                }
                PopolaAlbero("");
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Crea una nuova centrale
        /// </summary>
        public void NuovaConfigurazione()
        {
            // Replaces the shared plant with an empty one and marks it as unsaved, so the next
            // save asks for a file name.
            nuovaConfigurazione = true;
            Classi.Globals.Impianto = new Impianto();
        }

        /// <summary>
        /// Salva una configurazione
        /// </summary>
        /// <param name="salvaConNome">Indica se salvare l'impianto con un nome specifico</param>
        public bool SalvaConfigurazione(bool salvaConNome)
        {
            try
            {
                // A plant never saved has an empty path, so the save dialog is forced even when
                // salvaConNome is false.
                if(Classi.Globals.Impianto.PercorsoFile == string.Empty)
                {
                    salvaConNome = true;
                }

                // The dialog opens for Save As, for a new plant, or for a missing path. Otherwise
                // the plant is written straight to its stored path.
                if ((salvaConNome || nuovaConfigurazione))
                {
                    System.Windows.Forms.SaveFileDialog mf = new System.Windows.Forms.SaveFileDialog();
                    mf.Filter = "*.xml (File di configurazione)|*.xml";
                    mf.CheckPathExists = true;
                    mf.OverwritePrompt = true;
                    mf.DefaultExt = "*.xml";

                    // Cancelling the dialog writes nothing and leaves the stored path unchanged.
                    if (mf.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        Classi.Globals.Impianto.PercorsoFile = mf.FileName;
                        Classi.Globals.Impianto.NomeFile = Path.GetFileName(Classi.Globals.Impianto.PercorsoFile);

                        // SerializeToXml reports failure by returning false. That is turned into
                        // an exception so the catch shows the single save error message and
                        // returns false.
                        if (!Classi.Globals.SerializeToXml(Classi.Globals.Impianto))
                        {
                            throw new Exception();
                        }

                        // After writing, the tree is rebuilt and the central node is reselected by
                        // its name, "C_" plus NomeCentrale, the form PopolaAlbero gives it.
                        PopolaAlbero("C_" + Classi.Globals.Impianto.NomeCentrale);
                    }

                    nuovaConfigurazione = false;

                    return true;
                }
                else
                {
                    // The plant is already tied to a file and is not new, so it is serialized
                    // again without asking.
                    if (!Classi.Globals.SerializeToXml(Classi.Globals.Impianto))
                    {
                        throw new Exception();
                    }
                  
                    PopolaAlbero("C_" + Classi.Globals.Impianto.NomeCentrale);
                }
                return true;
            }
            catch (Exception)
            {
                MessageBox.Show(FindResource("ErroreSalvataggio").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }
        /// <summary>
        /// Salva una centrale
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuFileSalva_Click(object sender, RoutedEventArgs e)
        {
            // Every tab is asked with confermato set to true before saving. A refusal aborts the
            // save and leaves the refusing tab in front. Plant commands are enabled only after a
            // successful save.
            if (ChiudiTab(true))
            {
                if (SalvaConfigurazione(false))
                {
                    AbilitaElementi(true);
                }
            }
        }

        /// <summary>
        /// Salva la centrale con un nome specifico
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuFileSalvaNome_Click(object sender, RoutedEventArgs e)
        {
            // Same sequence as a plain save, but the file dialog is always shown.
            if (ChiudiTab(true))
            {
                if (SalvaConfigurazione(true))
                {
                    AbilitaElementi(true);
                }
            }
        }

        /// <summary>
        /// Salva una centrale
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            this.mnuFileSalva_Click(this.mnuFileSalva, null);
        }

        /// <summary>
        /// Verifica la presenza di tab aperti.
        /// Se la ritorna false quando chiudo la tab presente che mi chiede se voglio salvare allora vuol dire che il task di chiudere la centrale è stato abortito
        /// allora e lo stesso task di salvataggio di una centrale deve essere abortito (il task di salvataggio della centrale è chiamato a catena dal task di chiusura
        /// delle tab presenti)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbcMain_TabItemClosing(object sender, TabItemCancelEventArgs e)
        {
            // Vetoes a header close when the control's CanClose(false) answers false, so the tab
            // and its dictionary entry both stay.
            if (!((ITabbedMDI)e.TabItem.Content).CanClose(false))
            {
                e.Cancel = true;
            }
        }
        #endregion

        #region Gestione Comunicazione
        /// <summary>
        /// Effettua l'upload dei dati della centrale
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuComunicazioneUpload_Click(object sender, RoutedEventArgs e)
        {
            // The upload tab is added without clearing the others, so it opens beside the current
            // editors. If a tab with the same unique name is already open, AddTab only focuses
            // that one.
            ucComunicazioneCentrale f = new ucComunicazioneCentrale(SensoComunicazione.Upload);
            f.mySerPort = mySP;
            AddTab(f);
            f = (ucComunicazioneCentrale)((TabItem)tbcMain.SelectedItem).Content;
        }

        /// <summary>
        /// Effettua il download dei dati dalla centrale
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuComunicazioneDownload_Click(object sender, RoutedEventArgs e)
        {            
            // Before a download replaces the tabs, a plant in memory prompts Yes/No/Cancel. Yes
            // runs the normal save first, No continues without saving, and Cancel stops the
            // download.
            bool esegui=true;
            if (Classi.Globals.Impianto != null)
            {
                switch (MessageBox.Show(FindResource("RichiestaSalvataggio").ToString(),
                    App.App_Name,
                    MessageBoxButton.YesNoCancel,
                    MessageBoxImage.Question))
                {
                    case MessageBoxResult.Yes:
                        this.mnuFileSalva_Click(this.mnuFileSalva, null);
                        esegui = true;
                        break;
                    case MessageBoxResult.No:
                        esegui = true;
                        break;
                    case MessageBoxResult.Cancel:
                        esegui = false;
                        break;
                }
            }

            // With no plant in memory, no prompt is shown and an empty plant is created for the
            // download to fill.
            if (Classi.Globals.Impianto == null)
            {
                Classi.Globals.Impianto = new Impianto();
            }

            if (esegui)
            {
                // All tabs are replaced by the download tab. The tabs are not asked whether they
                // may close here; the save prompt is the only gate.
                tbcMain.Items.Clear();
                _mdiChildren.Clear();

                ucComunicazioneCentrale f = new ucComunicazioneCentrale(SensoComunicazione.Download);
                    f.mySerPort = mySP;
                    AddTab(f);
                    f = (ucComunicazioneCentrale)((TabItem)tbcMain.SelectedItem).Content;
                    // The end-of-download event is hooked after the tab exists. When it fires, the
                    // tree and the plant commands are refreshed from the downloaded data.
                    f.DownloadEnded +=new downloadEnded(mdiChild_DownloadEnded);
            }
        }

        /// <summary>
        /// Evento scatenato da fine download dell'impianto
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void mdiChild_DownloadEnded(object sender, EventArgs e)
        {
            // Rebuilds the tree without a selection and enables plant commands once a download has
            // filled the plant.
            PopolaAlbero("");
            AbilitaElementi(true);
        }

        /// <summary>
        /// Effettua l'upload dei dati della centrale
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnUpload_Click(object sender, RoutedEventArgs e)
        {
            this.mnuComunicazioneUpload_Click(this.mnuComunicazioneUpload, null);
        }

        /// <summary>
        /// Effettua il download dei dati dalla centrale
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnDownload_Click(object sender, RoutedEventArgs e)
        {
            this.mnuComunicazioneDownload_Click(this.mnuComunicazioneDownload, null);
        }

        /// <summary>
        /// Aggiunge una scheda
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnNuovaScheda_Click(object sender, RoutedEventArgs e)
        {
            this.mnuFileNuovaScheda_Click(this.mnuFileNuovaScheda, null);
        }

        /// <summary>
        /// Apre il dialogo per la definizione della porta seriale di comunicazione
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuComunicazioneImpostazioni_Click(object sender, RoutedEventArgs e)
        {
            // Shows the serial settings dialog modally, with the port object this window later
            // passes to communication tabs.
            wndImpostazioni f = new wndImpostazioni();
            f.mySP = mySP;
            f.ShowDialog();
        }

        private void btnImpostazioni_Click(object sender, RoutedEventArgs e)
        {
            this.mnuComunicazioneImpostazioni_Click(this.mnuComunicazioneImpostazioni, null);
        }

        #endregion

        #region UserControls
        /// <summary>
        /// Cambia la lingua della musk
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnLingua_Click(object sender, RoutedEventArgs e)
        {
            mnuLingua_Click(mnuLingua, null);
        }

        /// <summary>
        /// Cambia la lingua della musk
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuLingua_Click(object sender, RoutedEventArgs e)
        {
            // Changing language closes the window, so the user must confirm. Answering No changes
            // nothing.
            if (MessageBox.Show(FindResource("ConfermaChiudi").ToString(), App.App_Name, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No)
            {
                return;
            }
            // The menu header is compared with "Italiano". If it reads that, Italian is chosen,
            // and any other header selects English. The choice is written to the config file and
            // the window closes. The constructor applies the language the next time the window is
            // built.
            if (mnuLingua.Header.ToString()=="Italiano")
            {
                Classi.Globals.Lingua = "it-IT";
            }
            else
            {
                Classi.Globals.Lingua = "en-US";
            }
            Classi.Globals.WriteConfig();
            Close();
        }

        #endregion

        #region Gestione Tab

        /// <summary>
        /// Aggiunge un nuovo Tab alla MDI
        /// </summary>
        /// <param name="mdiChild">Il User Control da aggiungere nei Tab</param>
        private void AddTab(ITabbedMDI mdiChild)
        {
            // Adds a tab for mdiChild unless one with the same UniqueTabName is already open. In
            // that case the existing tab is focused and nothing is added.
            if (!AlreadyExists(mdiChild))
            {
                // The tab control is made visible, and CloseTab is subscribed to the control's
                // CloseInitiated event so the control can ask for its own tab to close.
                tbcMain.Visibility = Visibility.Visible;

                //Aggiungiamo un handler per quando il nostro controllo di tipo MDI richiede la chiusura del tab
                mdiChild.CloseInitiated += new Classi.delClosed(CloseTab);

                Wpf.Controls.TabItem tbi = new Wpf.Controls.TabItem();
                // The item name equals the unique tab name. AlreadyExists and CloseTab find tabs
                // by this name, and the close handlers read it from the content.
                tbi.Name = mdiChild.UniqueTabName;
                tbi.Header = mdiChild.Title;
                tbi.Content = mdiChild;
                tbi.VerticalContentAlignment = VerticalAlignment.Top;
                System.Windows.Controls.Image imgTbi = new System.Windows.Controls.Image();
                // The 16 by 16 header icon is loaded from the resource name the control reports in
                // ImageSource.
                imgTbi.Source = Classi.Globals.GetResourceImageSource(mdiChild.ImageSource);
                imgTbi.Height = 16;
                imgTbi.Width = 16;
                imgTbi.Margin = new Thickness(2, 0, 2, 0);
                imgTbi.VerticalAlignment = VerticalAlignment.Center;
                tbi.Icon = imgTbi;

                // The new content is sized with the same 10 and 30 pixel margins as
                // Window_SizeChanged, so it fits before the next resize.
                tbcMain.Items.Add(tbi);

                ((UserControl)tbi.Content).Width = tbcMain.ActualWidth - 10;
                ((UserControl)tbi.Content).Height = tbcMain.ActualHeight - 30;

                // The new tab is selected, which lets callers read the control back from
                // SelectedItem. The name is recorded last, only once the tab is actually in the
                // control.
                tbcMain.SelectedItem = tbi;
                _mdiChildren.Add(mdiChild.UniqueTabName, mdiChild.Title);
            }
        }

        /// <summary>
        /// Verifica l'esistenza di un tab con lo stesso nome
        /// </summary>
        /// <param name="mdiChild">Il controllo da aggiungere alla tab</param>
        /// <returns></returns>
        private bool AlreadyExists(ITabbedMDI mdiChild)
        {
            // A name known to the dictionary counts as already open. The matching TabItem, found
            // by its Name, is focused. The method returns true even if no item carries that name.
            if (_mdiChildren.ContainsKey(mdiChild.UniqueTabName))
            {
                TabItem tbi;
                foreach (Object o in tbcMain.Items)
                {
                    tbi = (TabItem)o;
                    if (tbi.Name == mdiChild.UniqueTabName)
                    {
                        tbi.Focus();
                        break; //uscirà dal foreach
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Chiude la tab attuale (cioè la rimuove dalla lista). Normalmente questo metodo viene chiamato da ogni singolo controllo di tipo MDI
        /// </summary>
        /// <param name="tab">Il controllo che richiede la chiusura del suo tab</param>
        private void CloseTab(ITabbedMDI tab, EventArgs e)
        {
            // Finds the tab whose content has the same unique name as the requesting control. It
            // is removed only when found and only when its control agrees through CanClose(false).
            // Closing the central tab also disables plant commands.
            TabItem tbi = null;
            foreach (TabItem tbii in tbcMain.Items)
            {
                if (tab.UniqueTabName == ((ITabbedMDI)tbii.Content).UniqueTabName)
                {
                    tbi = tbii;
                    break; //Esci dal foreach
                }
            }
            //Controlla che il controllo supporti l'interfaccia ITabbedMDI (deve supportarla per forza...)
            if (tbi != null && ((ITabbedMDI)tbi.Content).CanClose(false))
            {
                _mdiChildren.Remove(((ITabbedMDI)tbi.Content).UniqueTabName);
                tbcMain.Items.Remove(tbi);

                if (((ITabbedMDI)tbi.Content).UniqueTabName == "tbConfigurazione")
                {
                    mdiCentrale = null;
                    AbilitaElementi(false);
                }

            }
        }
        #endregion

        #region Apertura schede

        /// <summary>
        /// Crea un impianto di prova con una scheda per ogni tipo e apre una scheda S443
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mnuNuovaScheda_Click(object sender, RoutedEventArgs e)
        {
            ucS443 m = new ucS443("jaa");
            m.schedaS443 = new SchedaS443();

            Formula formula = new Formula();
            formula.Numero = 10;

            ElementoFormula elemento = new ElementoFormula();
            elemento.Linea = 1;
            elemento.Riga = 1;
            elemento.Scheda = "jaa";
            elemento.TAllarme = TipoAllarme.Allarme;
            elemento.Zona = 1;
            elemento.TOperatore = TipoOperatore.AND;
            elemento.FineFormula = false;
            formula.ElementiFormula.Add(elemento);

            elemento = new ElementoFormula();
            elemento.Linea = 1;
            elemento.Riga = 1;
            elemento.Scheda = "jaa";
            elemento.TAllarme = TipoAllarme.Preallarme;
            elemento.Zona = 1;
            elemento.TOperatore = TipoOperatore.NA;
            elemento.FineFormula = true;
            formula.ElementiFormula.Add(elemento);

            m.schedaS443.Formule.Add(formula);

            SchedaS441 s441 = new SchedaS441();
            s441.NomeScheda = "maa";
            s441.TScheda = TipoScheda.S441;
            Classi.Globals.Impianto.Schede.Add(s441);

            SchedaS442 s442 = new SchedaS442();
            s442.NomeScheda = "jaa";
            s442.TScheda = TipoScheda.S442;
            Classi.Globals.Impianto.Schede.Add(s442);

            SchedaS444 s444 = new SchedaS444();
            s444.NomeScheda = "kaa";
            s444.TScheda = TipoScheda.S444;
            Classi.Globals.Impianto.Schede.Add(s444);

            SchedaS443 s443 = new SchedaS443();
            s443.NomeScheda = "laa";
            s443.TScheda = TipoScheda.S443;
            Classi.Globals.Impianto.Schede.Add(s443);

            SchedaS448 s448 = new SchedaS448();
            s448.NomeScheda = "iaa";
            s448.TScheda = TipoScheda.S448;
            Classi.Globals.Impianto.Schede.Add(s448);

            SchedaS500 s500 = new SchedaS500();
            s500.NomeScheda = "naa";
            s500.TScheda = TipoScheda.S500;
            Classi.Globals.Impianto.Schede.Add(s500);

            SchedaS453 s453 = new SchedaS453();
            s453.NomeScheda = "oaa";
            s453.TScheda = TipoScheda.S453;
            Classi.Globals.Impianto.Schede.Add(s453);

            m.apriScheda();
            AddTab(m);

            m = (ucS443)((TabItem)tbcMain.SelectedItem).Content;
        }

        /// <summary>
        /// Apre una scheda S441 nel relativo numero di linea e nome scheda
        /// </summary>
        /// <param name="numLinea">Il numero della linea</param>
        /// <param name="nomeScheda">Nome della scheda S441</param>
        public void ApriLineaS441(string numLinea, string nomeScheda)
        {
            // Looks the board up by name and casts it, so nomeScheda must name an S441 board.
            // numLinea is the line number as text, for example "3" taken from a node named
            // "L3_441_B1".
            SchedaS441 s = (SchedaS441)Classi.Globals.Impianto.GetModuleFromName(nomeScheda);

            //tabItem principale S441
            LineaS441 l = s.GetLine(numLinea);
            // Opens the devices tab for the line, then the zones tab.
            ucDispositivi m = new ucDispositivi();
            m.linea = l;
            m.schedaS441 = s;
            m.parent = this;
            m.apriScheda();
            AddTab(m);

            //tabItem "Zone presenti in linea 441"
            UcZoneDispositivo m1 = new UcZoneDispositivo();
            m1.Linea = l;
            m1.Scheda = s;
            m1.ApriScheda();
            AddTab(m1);

            // Selection returns to the first tab. When the caller cleared the tabs beforehand, as
            // menuAlbero_MouseUp does, that is the devices tab.
            if (tbcMain.Items.Count > 0)
            {
                tbcMain.SelectedIndex = 0;
            }

            AbilitaElementi(true);
        }

        /// <summary>
        /// Apre una scheda S442 nel relativo numero di linea e nome scheda
        /// </summary>
        /// <param name="numLinea">Il numero della linea</param>
        /// <param name="nomeScheda">Nome della scheda S442</param>
        public void ApriLineaS442(string numLinea, string nomeScheda)
        {  
            // Looks the board up by name and casts it, so nomeScheda must name an S442 board. The
            // line is fetched by its number as text.
            SchedaS442 s = (SchedaS442)Classi.Globals.Impianto.GetModuleFromName(nomeScheda);

            //tabItem principale S442
            LineaS442 l = s.GetLine(numLinea);
            // Opens three tabs in order for the line: sensors, modules and zones. Each control
            // gets the line and board before apriScheda loads it.
            ucSensori m = new ucSensori();
            m.linea = l;
            m.scheda = s;
            m.parent = this;
            m.apriScheda();
            AddTab(m);

            m = (ucSensori)((TabItem)tbcMain.SelectedItem).Content;

            //tabItem "Moduli presenti in linea 442"
            ucModuli m1 = new ucModuli();
            m1.linea=l;
            m1.schedaS442 = s;
            m1.parent = this;
            m1.apriScheda();
            AddTab(m1);

            //tabItem "Zone presenti in linea 442"
            ucZone m2 = new ucZone();
            m2.linea = l;
            m2.scheda = s;
            m2.apriScheda();
            AddTab(m2);
 
         
            // Selection returns to index 0, the sensors tab when the tabs were cleared first.
            if (tbcMain.Items.Count > 0)
            {
                tbcMain.SelectedIndex = 0;
            }

            AbilitaElementi(true);
        }
        #endregion

        #region Azioni con i dati

        /// <summary>
        /// Refreshes the first open tab named tbZone. When no such tab is open, nothing happens.
        /// </summary>
        public void AggiornaZone()
        {
            foreach (TabItem tbi in tbcMain.Items)
            {
                if (((ITabbedMDI)tbi.Content).UniqueTabName == "tbZone")
                {
                    ((ITabbedMDI)tbi.Content).RefreshControl();
                    break;
                }
            }
        }
        #endregion

        #region TreeView

        public void PopolaAlbero(string nomeNodo)
        {
            try
            {
                int nLinee = 0;
                string nomLinea = "";
                string tipoScheda = "";

                // The old tree is removed first. With no plant, the tree stays empty.
                menuAlbero.Items.Clear();

                if (Classi.Globals.Impianto == null)
                {
                    return;
                }

                TreeViewItem nodoCentrale = Classi.Globals.CreateTreeViewItem(
                    Classi.Globals.Impianto.NomeCentrale + " - " + Classi.Globals.Impianto.Descrizione, 
                    "centrale",
                    "C_" + Classi.Globals.Impianto.NomeCentrale,
                    32,
                    "");
                // catenaNodi holds the path from the root down to the node to reselect. It always
                // starts with the central node.
                List<TreeViewItem> catenaNodi = new List<TreeViewItem>();

                catenaNodi.Add(nodoCentrale);
                nodoCentrale.ExpandSubtree();

                string nomeIcona = "";
                string ext="";

                foreach (Scheda s in Classi.Globals.Impianto.Schede)
                {
                    // nLinee is reset for each board. Types other than S441 and S442 leave it at
                    // 0, so the line loops below are skipped even though tipoScheda may still hold
                    // the previous board's value.
                    nLinee = 0;
                    nomLinea = "";

                    switch (s.TScheda)
                    {
                        case TipoScheda.NA:
                            {
                                nomeIcona = "TipoNA";
                             
                                break;
                            }
                        case TipoScheda.S441:
                            {
                                nomeIcona = "TipoS441";
                                nLinee = ((SchedaS441)s).Linee.Count;

                                //definiamo le variabili sotto per la generazione delle schede e l'aggiunta nell'albero
                                ext = "441";
                                tipoScheda = ext;
                                break;
                            }
                        case TipoScheda.S442:
                            {
                                nomeIcona = "TipoS442";
                                nLinee = ((SchedaS442)s).Linee.Count;

                                //definiamo le variabili sotto per la generazione delle schede e l'aggiunta nell'albero
                                ext = "442";
                                tipoScheda = ext;
                                break;
                            }
                         case TipoScheda.S443:
                            {
                                nomeIcona = "TipoS443";

                                //definiamo le variabili sotto per la generazione delle schede e l'aggiunta nell'albero
                                ext = "443";
                                break;
                            }
                        case TipoScheda.S444:
                            {
                                nomeIcona = "TipoS444";

                                //definiamo le variabili sotto per la generazione delle schede e l'aggiunta nell'albero
                                ext = "444";
                                break;
                            }
                        case TipoScheda.S448:
                            {
                                nomeIcona = "TipoS448";

                                //definiamo le variabili sotto per la generazione delle schede e l'aggiunta nell'albero
                                ext = "448";
                                break;
                            }
                        case TipoScheda.S500:
                            {
                                nomeIcona = "TipoS500";

                                //definiamo le variabili sotto per la generazione delle schede e l'aggiunta nell'albero
                                ext = "500";
                                break;
                            }
                        case TipoScheda.S453:
                            {
                                nomeIcona = "TipoS453";

                                //definiamo le variabili sotto per la generazione delle schede e l'aggiunta nell'albero
                                ext = "453";
                                break;
                            }
                    }

                    //Imposto le caratteristiche del nodo
                    TreeViewItem nodoScheda = Classi.Globals.CreateTreeViewItem(
                        s.NomeScheda + nomLinea, 
                        nomeIcona,
                         "S_" + s.NomeScheda,
                         64,
                         ext);


                    //Navigo a ritroso nell'albero da riselezionare
                    nodoScheda.Margin = new Thickness(0, 2, 0, 2);
                    // A matching board name makes the chain central unit, then board.
                    if (nodoScheda.Name == nomeNodo)
                    {
                        catenaNodi.Add(nodoScheda);
                    }
                   
                    //imposto le linee
                    if (nLinee > 0 && tipoScheda == ("442"))
                    {
                        // Each S442 line gets a child node. Disabled lines use the
                        // LineaDisabilitata icon, and the node name is the same in both branches.
                        foreach (LineaS442 ss in ((SchedaS442)s).Linee)
                        {
                            TreeViewItem nodoLinea;
                            if (ss.Abilitata)
                            {
                               nodoLinea=Classi.Globals.CreateTreeViewItem(
                                    FindResource("Linea") + " " + ss.NumLinea,
                                    "Linea",
                                    "L" + ss.NumLinea + "_" + tipoScheda + "_" + s.NomeScheda,
                                    16,
                                    "");
                            }
                            else
                            {
                                nodoLinea = Classi.Globals.CreateTreeViewItem(
                                    FindResource("Linea") + " " + ss.NumLinea,
                                    "LineaDisabilitata",
                                    "L" + ss.NumLinea + "_" + tipoScheda + "_" + s.NomeScheda,
                                    16,
                                    "");
                            }

                            nodoLinea.Margin = new Thickness(0, 1, 0, 1);
                            nodoScheda.Items.Add(nodoLinea);

                            //Navigo a ritroso nell'albero da riselezionare
                            if (nodoLinea.Name == nomeNodo)
                            {
                                catenaNodi.Add(nodoScheda);
                                catenaNodi.Add(nodoLinea);
                            }
                        }
                    }

                    //imposto le linee
                    if (nLinee > 0 && tipoScheda == "441")
                    {
                        // S441 lines are added the same way as S442 lines, with "441" in the node
                        // name.
                        foreach (LineaS441 ss in ((SchedaS441)s).Linee)
                        {
                            TreeViewItem nodoLinea;
                            if (ss.Abilitata)
                            {
                                nodoLinea=Classi.Globals.CreateTreeViewItem(
                                     FindResource("Linea") + " " + ss.NumLinea,
                                     "Linea",
                                     "L" + ss.NumLinea + "_" + tipoScheda + "_" + s.NomeScheda,
                                     16,
                                     "");
                            }
                            else
                            {
                                nodoLinea = Classi.Globals.CreateTreeViewItem(
                                      FindResource("Linea") + " " + ss.NumLinea,
                                      "LineaDisabilitata",
                                      "L" + ss.NumLinea + "_" + tipoScheda + "_" + s.NomeScheda,
                                      16,
                                      "");
                            }

                            nodoLinea.Margin = new Thickness(0, 1, 0, 1);

                            nodoScheda.Items.Add(nodoLinea);

                            //Navigo a ritroso nell'albero da riselezionare
                            if (nodoLinea.Name == nomeNodo)
                            {
                                catenaNodi.Add(nodoScheda);
                                catenaNodi.Add(nodoLinea);
                            }
                        }
                    }

                    nodoCentrale.Items.Add(nodoScheda);

                    
                }

                menuAlbero.Items.Add(nodoCentrale);

                // The chain always holds at least the central node, so SetSelectedItem runs on
                // every rebuild. With no match it receives only the root.
                if (catenaNodi.Count > 0)
                {
                    menuAlbero.SetSelectedItem(catenaNodi);
                }

                // The resulting selection is kept as the node whose tabs are shown, for ChiudiTab
                // to restore later.
                nodoAlbero=(TreeViewItem)menuAlbero.SelectedItem;
            }
            catch (Exception)
            {
            }
        }

        private void menuAlbero_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Verifica che tutte le tab aperte possano essere chiuse; in caso contrario riseleziona la tab e il nodo dell'albero
        /// </summary>
        /// <param name="confermato"></param>
        private bool ChiudiTab(bool confermato)
        {
            // Asks each tab in order whether it may close, passing confermato on. The first
            // refusal focuses that tab, rebuilds the node chain from nodoAlbero through
            // GetNodesChain and reselects it, so the tree again matches the visible tabs. It then
            // returns false. It returns true when every tab agrees or none is open.
            foreach (TabItem tbi in tbcMain.Items)
            {
                if (!((ITabbedMDI)tbi.Content).CanClose(confermato))
                {
                    tbi.Focus();
                    List<TreeViewItem> catenaNodi = new List<TreeViewItem>();
                    Classi.Globals.GetNodesChain(nodoAlbero, ref catenaNodi);
                    menuAlbero.SetSelectedItem(catenaNodi);
                    return false;
                }
            }


            return true;
        }

        /// <summary>
        /// Apre una linea o una scheda. Per le linee richiama il metodo per le linee, viceversa per le schede
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public  void menuAlbero_MouseUp(object sender, MouseButtonEventArgs e) 
        {
            // Right-button releases are ignored; the context menu handles them. e may be null when
            // the method is called directly, and it is then treated as a left click.
            if (e != null)
            {
                if (e.ChangedButton == MouseButton.Right)
                {
                    return;
                }
            }


            TreeViewItem nodoSelezionato = (TreeViewItem)menuAlbero.SelectedItem;
            if (nodoSelezionato == null)
            {
                return;
            }

            // For a board node with a communication tab open, the board is handed to that tab's
            // ShowCommand before any tab is replaced. The board name is the node name after its
            // "S_" prefix, so "S_B2" gives "B2".
            if(nodoSelezionato.Name.Substring(0,2)=="S_")
            {
                foreach (TabItem tbi in tbcMain.Items)
                {
                    if (((ITabbedMDI)tbi.Content).UniqueTabName == "tbComunicazione")
                    {
                        Scheda s = Classi.Globals.Impianto.GetModuleFromName(nodoSelezionato.Name.Substring(2, nodoSelezionato.Name.Length - 2));
                        ((ucComunicazioneCentrale)tbi.Content).ShowCommand(s);
                        break;
                    }
                }
            }

            // Only when every tab may close are the tabs cleared and rebuilt for the clicked node.
            // Otherwise ChiudiTab has already restored the previous selection.
            if (ChiudiTab(false))
            {
                // The Windows Forms wait cursor is shown while the editors are built and reset to
                // the default afterwards.
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                tbcMain.Items.Clear();
                _mdiChildren.Clear();

                //Salviamo il riferimento al nodo selezionato attuale dell'albero
                this.nodoAlbero = (TreeViewItem)menuAlbero.SelectedItem;

                // The central node reopens the scale tab when the module is on, then the central
                // editor, which is loaded with ApriCentrale.
                if (nodoSelezionato.Name.Substring(0, 2) == "C_")
                {
                    if (Classi.Globals.Impianto.ModBilancie)
                    {
                        AddTab(new ucBilancie());
                    }

                    ucCentrale f = new ucCentrale();
                    AddTab(f);
                    f = (ucCentrale)((TabItem)tbcMain.SelectedItem).Content;
                    f.ApriCentrale();
                    f.parent = this;
                    mdiCentrale = f;
                }
                else if (nodoSelezionato.Name.Substring(0, 2) == "S_")
                {
                    // A board node opens the generic board tab first, then the tab for its type.
                    // S441, S442 and NA boards get only the generic tab; their lines open from
                    // line nodes.
                    Scheda s = Classi.Globals.Impianto.GetModuleFromName(nodoSelezionato.Name.Substring(2, nodoSelezionato.Name.Length - 2));

                    ucScheda m = new ucScheda();
                    AddTab(m);


                    m.ApriScheda(s, false);

                    AbilitaElementi(true);

                    m.parent = this;

                    switch (s.TScheda)
                    {
                        case TipoScheda.S443:
                            SchedaS443 s443 = (SchedaS443)s;

                            ucS443 m443 = new ucS443(s443.NomeScheda);
                            m443.schedaS443 = s443;
                            m443.apriScheda();
                            AddTab(m443);

                            m443 = (ucS443)((TabItem)tbcMain.SelectedItem).Content;
                            AbilitaElementi(true);
                            break;

                        case TipoScheda.S444:
                            SchedaS444 s444 = (SchedaS444)s;

                            ucS444 m444 = new ucS444();
                            m444.scheda = s444;
                            m444.apriScheda();
                            AddTab(m444);

                            m444 = (ucS444)((TabItem)tbcMain.SelectedItem).Content;
                            AbilitaElementi(true);
                            break;

                        case TipoScheda.S448:
                            SchedaS448 s448 = (SchedaS448)s;

                            ucS448 m448 = new ucS448();
                            m448.scheda = s448;
                            m448.apriScheda();
                            AddTab(m448);

                            m448 = (ucS448)((TabItem)tbcMain.SelectedItem).Content;
                            AbilitaElementi(true);
                            break;

                        case TipoScheda.S500:
                            SchedaS500 s500 = (SchedaS500)s;

                            ucS500 m500 = new ucS500();
                            m500.scheda = s500;
                            m500.apriScheda();
                            AddTab(m500);

                            m500 = (ucS500)((TabItem)tbcMain.SelectedItem).Content;
                            AbilitaElementi(true);
                            break;

                        case TipoScheda.S453:
                            SchedaS453 s453 = (SchedaS453)s;

                            ucS453 m453 = new ucS453(s453.NomeScheda);
                            m453.schedaS453 = s453;
                            m453.apriScheda();
                            AddTab(m453);

                            m453 = (ucS453)((TabItem)tbcMain.SelectedItem).Content;
                            AbilitaElementi(true);
                            break;

                        case TipoScheda.NA:
                            break;

                        case TipoScheda.S441:
                            break;

                        case TipoScheda.S442:
                            break;
                    }

                    // Selection goes back to the generic board tab at index 0.
                    tbcMain.SelectedIndex = 0;
                }
                else
                {
                    // A line node name such as "L3_442_B2" splits into "L3", "442" and "B2".
                    // Dropping the leading letter of the first part gives the line number "3".
                    string[] sName = nodoSelezionato.Name.Split('_');
                    if (sName[1] == "442")
                    {
                        ApriLineaS442(sName[0].Substring(1, sName[0].Length - 1), sName[2]);
                    }
                    else if (sName[1] == "441")
                    {
                        ApriLineaS441(sName[0].Substring(1, sName[0].Length - 1), sName[2]);
                    }
                }

                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }
      /// <summary>
      /// Evento scatenato da selezione del tab
      /// </summary>
      /// <param name="sender"></param>
      /// <param name="e"></param>
        private void tbcMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a routed event and also bubbles up from lists and combo boxes
            // inside the tab content. Checking e.Source limits the refresh to selection changes
            // raised by a TabControl.
            if ((tbcMain.SelectedItem != null) && (e.Source is System.Windows.Controls.TabControl))
            {
                ((ITabbedMDI)((TabItem)tbcMain.SelectedItem).Content).RefreshControl();
            }
        }

        

        /// <summary>
        /// Evento scatenato dal click sulla TreeView (sul nodo centrale)
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuAlbero_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }
        #endregion

        #region Gestione menu contestuale
        /// <summary>
        /// Intercetto il pulsante destro del mouse sull'albero impianto posizionato nella parte destra
        ///  per poter visualizzare tempestivamente il menu contestuale
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void menuAlbero_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Works on the tree's current selection, not on the node under the pointer.
            TreeViewItem row_clicked = (TreeViewItem)menuAlbero.SelectedItem;
        
            if (row_clicked == null)
            {
                return;
            }

            // A board node gets the board context menu, and its board is cached for the delete and
            // LED handlers.
            if (row_clicked.Name.Substring(0, 2) == "S_")
            {
                menuAlbero.ContextMenu = menuAlbero.Resources["SchedaContext"] as ContextMenu;
                scheda=Classi.Globals.Impianto.GetModuleFromName(row_clicked.Name.Substring(2, row_clicked.Name.Length - 2));     
            }
            else if (row_clicked.Name.Substring(0, 1) == "L")
            {
                // A line node gets the line context menu, and its board and line are cached. The
                // first menu item is relabelled to enable or disable the line. Its
                // CommandParameter tells AbilitaLinea_Click both the action and the board type.
                menuAlbero.ContextMenu = menuAlbero.Resources["LineaContext"] as ContextMenu;
                string[] sName = row_clicked.Name.Split('_');
                scheda = Classi.Globals.Impianto.GetModuleFromName(sName[2]);
                if (sName[1] == "442")
                {
                    SchedaS442 ss = ((SchedaS442)scheda);
                    lineaS442 = ss.GetLine(sName[0].Substring(1, sName[0].Length - 1));
                    // An enabled line offers "disable" and a disabled one offers "enable". The
                    // parameter text carries the type suffix, so the click handler knows which
                    // cached line field to change.
                    if (lineaS442.Abilitata)
                    {
                        ((MenuItem)menuAlbero.ContextMenu.Items[0]).Header = FindResource("DisabilitaLinea").ToString();
                        ((MenuItem)menuAlbero.ContextMenu.Items[0]).CommandParameter = "DISABILITA_442";
                    }
                    else
                    {
                         ((MenuItem)menuAlbero.ContextMenu.Items[0]).Header = FindResource("AbilitaLinea").ToString();
                        ((MenuItem)menuAlbero.ContextMenu.Items[0]).CommandParameter = "ABILITA_442";
                    }
                }
                else if (sName[1] == "441")
                {
                    SchedaS441 ss = ((SchedaS441)scheda);
                    lineaS441 = ss.GetLine(sName[0].Substring(1, sName[0].Length - 1));
                    if (lineaS441.Abilitata)
                    {
                        ((MenuItem)menuAlbero.ContextMenu.Items[0]).Header = FindResource("DisabilitaLinea").ToString();
                        ((MenuItem)menuAlbero.ContextMenu.Items[0]).CommandParameter = "DISABILITA_441";
                    }
                    else
                    {
                        ((MenuItem)menuAlbero.ContextMenu.Items[0]).Header = FindResource("AbilitaLinea").ToString();
                        ((MenuItem)menuAlbero.ContextMenu.Items[0]).CommandParameter = "ABILITA_441";
                    }
                }
            }
            else
            {
                // The root has no menu, so the board or line menu of an earlier right click goes.
                menuAlbero.ContextMenu = null;
                if (row_clicked.Name.Substring(0, 1) == "C")
                {
                    return;
                }
            }
        }
        /// <summary>
        /// Evento per eliminazione di una scheda.
        /// Le linee eliminano le linee in cascata
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void EliminaScheda_Click(object sender, RoutedEventArgs e)
        {
            // After confirmation, removes the cached board from the plant and rebuilds the tree
            // without a selection.
            if (MessageBox.Show(FindResource("ConfermaEliminaScheda") + " " + scheda.NomeScheda + "?", App.App_Name, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                Classi.Globals.Impianto.Schede.Remove(scheda);
                PopolaAlbero("");
            }
        }
        /// <summary>
        /// Abilita/disabilita la linea selezionata dall'albero della scheda
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AbilitaLinea_Click(object sender, RoutedEventArgs e)
        {
            // Reads the action set by the right-click handler and flips Abilitata on the cached
            // line. The tree is then rebuilt and the same line node reselected by rebuilding its
            // name in the "L<number>_<type>_<board>" form. An unknown parameter does nothing.
            string par = ((MenuItem)sender).CommandParameter as string;
            switch (par)
            {
                case "ABILITA_442":
                    {
                        lineaS442.Abilitata = true;
                        PopolaAlbero("L" + lineaS442.NumLinea + "_442_" + scheda.NomeScheda);
                        break;
                    }
                case "DISABILITA_442":
                    {
                        lineaS442.Abilitata = false;
                        PopolaAlbero("L" + lineaS442.NumLinea + "_442_" + scheda.NomeScheda);
                        break;
                    }
                case "ABILITA_441":
                    {
                        lineaS441.Abilitata = true;
                        PopolaAlbero("L" + lineaS441.NumLinea + "_441_" + scheda.NomeScheda);
                        break;
                    }
                case "DISABILITA_441":
                    {
                        lineaS441.Abilitata = false;
                        PopolaAlbero("L" + lineaS441.NumLinea + "_441_" + scheda.NomeScheda);
                        break;
                    }
            }
        }

        /// <summary>
        /// Switch per on-off dei led dei sensori
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AccendiLedSensori_Click(object sender, RoutedEventArgs e)
        {
            ((SchedaS442)scheda).LedSensoriAccesi = !((SchedaS442)scheda).LedSensoriAccesi;
            // Toggles the sensor LED flag on the cached board, which the cast requires to be an
            // S442. The tree is then rebuilt with that board reselected.
            PopolaAlbero("S_" + scheda.NomeScheda);
        }
        #endregion

        #region Stampa Report

        private void btnStampa_Click(object sender, RoutedEventArgs e)
        {
            this.mnuFileStampa_Click(this.mnuFileStampa, null);
        }
        private void mnuFileStampa_Click(object sender, RoutedEventArgs e)
        {
            // Printing is left to the control in the selected tab. With no tab selected, nothing
            // happens.
            if (tbcMain.SelectedItem != null)
            {
                ((ITabbedMDI)((TabItem)tbcMain.SelectedItem).Content).Stampa();
            }
        }
        #endregion

        private void mnuHelpVersione_Click(object sender, RoutedEventArgs e)
        {
            // Asks ClientWeb for the latest version. Any exception is swallowed and leaves the
            // empty string, which leads to the plain "current version" message.
            string server = string.Empty;
            
            try
            {
                ClientWeb c = new ClientWeb();
 
                server = c.GetLastVersion();   
            }

            catch {}
            
            if (server!=GetVersion && server!=string.Empty)
            {
                if (MessageBox.Show(App.App_Name + " " + FindResource("VersioneCorrente").ToString() + " " + GetVersion + "\n\n" + FindResource("AggiornaVersione"),  App.App_Name, MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.OK)
                {
                    this.UpdateVersion();
                }
            }
            else
            {
                MessageBox.Show(App.App_Name + " " + FindResource("VersioneCorrente").ToString() + " " + GetVersion, App.App_Name, MessageBoxButton.OK, MessageBoxImage.Information);                               
            }
        }

        private void UpdateVersion()
        {  
            try
            {
                // Starts the updater executable by relative file name. If it cannot start, the
                // error is shown and the window stays open. Once it starts, the window closes.
                System.Diagnostics.Process.Start("GarvomexUpdater.exe");
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Error");
                return;
            } 
            Close();
        }

        #region Guida
        private void mnuHelpManuale_Click(object sender, RoutedEventArgs e)
        {
            // Picks the English manual by default and the Italian one when the culture is it-IT.
            // The file is looked up next to the running assembly.
            string fileName="\\ManualeEN.pdf";

            if(Classi.Globals.Lingua == "it-IT")
            {
                fileName="\\Manuale.pdf";
            }
            string fileManuale = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + fileName;
            // A missing manual is ignored silently. An existing one is started by path, so the
            // system opens it with the handler registered for PDF files.
            if (System.IO.File.Exists(fileManuale))
            {
                new System.Diagnostics.Process
                {
                    StartInfo = new System.Diagnostics.ProcessStartInfo(fileManuale),
                    EnableRaisingEvents = false
                }.Start();
            }
        }
        #endregion

        private void mnuHelp_Click(object sender, RoutedEventArgs e)
        {

        }

        private void mnuHelpCondividi_Click(object sender, RoutedEventArgs e)
        {
          Impianto impianto = Classi.Globals.Impianto;
        }

       
    }
}
