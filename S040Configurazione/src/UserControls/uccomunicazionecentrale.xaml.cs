/*
 * Runs a serial-port session with a control unit and its boards from a WPF tab, either as a
 * one-shot transfer (upload, download or log download) or as continuous polling. A start button
 * fills comConf from the controls, builds the message list, opens a fresh SerialPort and sends the
 * first frame. From there InviaMessaggio, the reply handler and the two-second timeout timer drive
 * each other on the UI thread: a send starts the timer, a complete and valid reply sends the next
 * message, and silence or bad replies resend until the user gives up. The flags pausa and
 * bInComunicazione, the retry counters and the comandoRic buffer are shared by all of these paths.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using S040Configurazione.Classi;
using CommandType = S040Configurazione.Classi.CommandType;
using S040Configurazione.Forms;
using S040Configurazione.UserControls;

namespace S040Configurazione.UserControls
{
    /// <summary>
    /// Interaction logic for Communication
    /// </summary>
    public partial class ucComunicazioneCentrale : UserControl, ITabbedMDI
    {
        /// <summary>
        /// Shared limit for consecutive timeouts and consecutive bad replies; the user is asked
        /// whether to continue on the 11th failure of either kind, not the 10th, because the checks
        /// use "&gt;".
        /// </summary>
        private const int numTentativiMax = 10;
        /// <summary>
        /// Reply timeout: started after each frame is written, stopped as soon as any data arrives,
        /// and each tick counts one retry.
        /// </summary>
        private readonly DispatcherTimer tmrComunicazione = new DispatcherTimer();

        private int CurrentFrame;
        public Scheda CurrentScheda;
        public ComunicazioneConfigurazione comConf = new ComunicazioneConfigurazione();
        /// <summary>
        /// Accumulates received characters across DataReceived events until a full frame is
        /// present; it is cleared after each complete frame and on errors.
        /// </summary>
        private string comandoRic = "";

        /// <summary>
        /// Kept equal to the inComunicazione argument of AbilitaComunicazione; while it is false
        /// the receive handler discards incoming data and closes the port.
        /// </summary>
        private bool bInComunicazione;

        public Configurazione conf;
        /// <summary>
        /// Source of the port settings copied in ImpostaSeriale; it must be assigned before any
        /// start button is pressed.
        /// </summary>
        public MySerialPort mySerPort;
        /// <summary>
        /// Consecutive timeouts; reset by any complete reply, by a start or resume, and by
        /// answering Yes to the timeout prompt.
        /// </summary>
        private int numTentativi;
        /// <summary>
        /// Consecutive replies rejected by comConf; reset by an accepted reply, a start or resume,
        /// or a Yes to the prompt.
        /// </summary>
        private int numTentativiErrato;

        /// <summary>
        /// While true, InviaMessaggio sends nothing, and the start buttons resume the current list
        /// instead of rebuilding it.
        /// </summary>
        public bool pausa;
        /// <summary>
        /// Replaced by a new instance on each fresh start, so handlers and settings never carry
        /// over between sessions.
        /// </summary>
        private SerialPort serPort = new SerialPort();

        public SensoComunicazione sComunicazione;
        public wndMain wMain;

        public ucComunicazioneCentrale(SensoComunicazione sCom)
        {
            sComunicazione = sCom;
            InitializeComponent();

            // Two seconds without any byte back counts as one failed attempt, so about 22 seconds
            // of silence pass before the first prompt.
            tmrComunicazione.Interval = new TimeSpan(0, 0, 2);
            tmrComunicazione.Tick += tmrComunicazione_Tick;

            // Tipo di comunicazione
            btnAvvia.Content += " " + sComunicazione;
            // Only Download gets the download label; every other direction falls into the upload
            // text.
            if (sComunicazione == SensoComunicazione.Download)
            {
                lblSelezione.Content = FindResource("Download").ToString();
            }
            else
            {
                lblSelezione.Content = FindResource("Upload").ToString();
            }
            // The options group stays disabled until "SoloScheda" is chosen in cmbSelezione.
            grbOpzioni.IsEnabled = false;

            // The board combo is not filled here; RefreshControl does that through CompilaSchede.
            CompilaSelezione();
        }

        #region ITABBED MDI MEMBERS

        public string UniqueTabName
        {
            get { return "tbComunicazione"; }
        }

        public string Title
        {
            get
            {
                // A direction other than Upload or Download gives an empty title.
                switch (sComunicazione)
                {
                    case SensoComunicazione.Upload:
                        return FindResource("TooltipUpload").ToString();
                    case SensoComunicazione.Download:
                        return FindResource("TooltipDownload").ToString();
                }
                return "";
            }
        }

        /// <summary>
        /// Return the path of the tab Icon
        /// </summary>
        public string ImageSource
        {
            get
            {
                switch (sComunicazione)
                {
                    case SensoComunicazione.Upload:
                        return "upload";
                    case SensoComunicazione.Download:
                        return "download";
                }
                return "";
            }
        }

        /// <summary>
        /// btnAvvia is disabled while a transfer is running, so the tab refuses to close then; when
        /// idle or paused it may close, and the confirmation flag is not used.
        /// </summary>
        public bool CanClose(bool confermato)
        {
            return btnAvvia.IsEnabled;
        }

        public void RefreshControl()
        {
            // Also refills the selection combo, since a change in the board count changes which
            // choices are offered.
            CompilaSchede();
        }

        public void Stampa()
        {
        }

        public event delClosed CloseInitiated;

        #endregion ITABBED MDI MEMBERS

        public event downloadEnded DownloadEnded;

        /// <summary>
        /// Off the UI thread it re-enters itself through a synchronous Dispatcher.Invoke, so the
        /// caller waits until the label is set.
        /// </summary>
        private void ImpostalblCentrale(string messaggio)
        {
            if (Thread.CurrentThread != Dispatcher.Thread)
            {
                ImpostalblCentraleCallback d = ImpostalblCentrale;
                Dispatcher.Invoke(d, new object[] {messaggio});
            }
            else
            {
                // Frames may carry CR/LF; turning them into spaces keeps the received text on the
                // label's single line.
                messaggio = messaggio.Replace('\n', ' ');
                messaggio = messaggio.Replace('\r', ' ');
                lblCentrale.Content = messaggio;
            }
        }

        private void ImpostalblPC(string messaggio)
        {
            if (Thread.CurrentThread != Dispatcher.Thread)
            {
                ImpostalblPCCallback d = ImpostalblPC;
                Dispatcher.Invoke(d, new object[] {messaggio});
            }
            else
            {
                lblPC.Content = messaggio;
            }
        }

        private void ImpostaPulsanti(string messaggio)
        {
            if (Thread.CurrentThread != Dispatcher.Thread)
            {
                ImpostaPulsantiCallback d = ImpostaPulsanti;
                Dispatcher.Invoke(d, new object[] {messaggio});
            }
            else
            {
                // Runs whenever a session ends: it restores the idle button state and stops the
                // blinking animation before any message is shown.
                AbilitaComunicazione(false, false);

                if (messaggio != "")
                {
                    // The message box is modal, so the code that called ImpostaPulsanti continues
                    // only after the user dismisses it.
                    MessageBox.Show(messaggio, App.App_Name, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
                // After a download the board list may have changed, so the combo is refilled
                // before listeners of DownloadEnded are told.
                if (sComunicazione == SensoComunicazione.Download)
                {
                    CompilaSchede();
                    DownloadEnded(this, new EventArgs());
                }
            }
        }

        private void StepProgressBar()
        {
            if (Thread.CurrentThread != Dispatcher.Thread)
            {
                StepProgressBarCallback d = StepProgressBar;
                Dispatcher.Invoke(d, new object[] {});
            }
            else
            {
                // Counts the message just written as done. With 8 messages and index 1: 100/8*2 =
                // 25, so 25 %. Math.Round rounds halves to even, so index 0 of 8 gives 12.5 and
                // shows 12 %.
                var i = (int) Math.Round(100.0/comConf.Messaggi.Count*(comConf.MessaggioDaInviare + 1), 0);
                pgbScorrimento.Value = i;
                txbProgressione.Text = i + " %";
            }
        }

        #region PROCEDURE COMUNICAZIONE

        /// <summary>
        /// Called with the board being polled; it does nothing outside polling. A change of board
        /// unchecks the relay boxes so they don't show the previous board's state.
        /// </summary>
        public void ShowCommand(Scheda s)
        {
            bool bResetButtons = false;
            if (!comConf.Polling)
            {
                return;
            }
            if (CurrentScheda != null && CurrentScheda.NomeScheda != s.NomeScheda)
            {
                bResetButtons = true;
            }
            // S443 and S453 boards get visible, enabled relay boxes; any other type hides and
            // disables them. CurrentScheda is assigned before SetCommand443 in both cases.
            if (s.TScheda == TipoScheda.S443 || s.TScheda == TipoScheda.S453)
            {
                CurrentScheda = s;
                SetCommand443(true, true, bResetButtons);
            }
            else
            {
                CurrentScheda = s;
                SetCommand443(false, false, bResetButtons);
            }

            // The serial number button is shown only for S441 boards, so btnSerialNumber_Click
            // always has a CurrentScheda set.
            if (s.TScheda == TipoScheda.S441)
            {
                CurrentScheda = s;
                SetCommand441(true);
            }
            else
            {
                CurrentScheda = s;
                SetCommand441(false);
            }
        }

        private void SetCommand441(bool visible)
        {
            if (visible)
            {
                btnSerialNumber.Visibility = Visibility.Visible;
            }
            else
            {
                btnSerialNumber.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Hidden, not Collapsed, keeps the layout space of the eight relay boxes. Enabling and
        /// resetting are applied whatever the visibility.
        /// </summary>
        private void SetCommand443(bool visible, bool enable, bool reset)
        {
            if (visible)
            {
                chbRele1.Visibility = Visibility.Visible;
                chbRele2.Visibility = Visibility.Visible;
                chbRele3.Visibility = Visibility.Visible;
                chbRele4.Visibility = Visibility.Visible;
                chbRele5.Visibility = Visibility.Visible;
                chbRele6.Visibility = Visibility.Visible;
                chbRele7.Visibility = Visibility.Visible;
                chbRele8.Visibility = Visibility.Visible;
            }
            else
            {
                chbRele1.Visibility = Visibility.Hidden;
                chbRele2.Visibility = Visibility.Hidden;
                chbRele3.Visibility = Visibility.Hidden;
                chbRele4.Visibility = Visibility.Hidden;
                chbRele5.Visibility = Visibility.Hidden;
                chbRele6.Visibility = Visibility.Hidden;
                chbRele7.Visibility = Visibility.Hidden;
                chbRele8.Visibility = Visibility.Hidden;
            }
            chbRele1.IsEnabled = enable;
            chbRele2.IsEnabled = enable;
            chbRele3.IsEnabled = enable;
            chbRele4.IsEnabled = enable;
            chbRele5.IsEnabled = enable;
            chbRele6.IsEnabled = enable;
            chbRele7.IsEnabled = enable;
            chbRele8.IsEnabled = enable;
            if (reset)
            {
                chbRele1.IsChecked = false;
                chbRele2.IsChecked = false;
                chbRele3.IsChecked = false;
                chbRele4.IsChecked = false;
                chbRele5.IsChecked = false;
                chbRele6.IsChecked = false;
                chbRele7.IsChecked = false;
                chbRele8.IsChecked = false;
            }
        }

        /// <summary>
        /// Three choices are offered when the plant has boards, only the control-unit choice when
        /// it has none. The Tag holds the SelezioneComunicazione value, which ImpostaComunicazione
        /// and cmbSelezione_SelectionChanged read back through SelectedValue.
        /// </summary>
        private void CompilaSelezione()
        {
            var l = new List<ComboBoxItem>();
            if (Globals.Impianto.Schede.Count > 0)
            {
                for (int i = 1; i <= 3; i++)
                {
                    // The loop index doubles as the enum value, so the resource keys Selezione1..3
                    // must line up with enum values 1..3.
                    var cb = new ComboBoxItem {Content = FindResource("Selezione" + i).ToString(), Tag = (SelezioneComunicazione) i};
                    l.Add(cb);
                }
            }
            else
            {
                var cb = new ComboBoxItem {Content = FindResource("Selezione2").ToString(), Tag = SelezioneComunicazione.SoloCentrale};
                l.Add(cb);
            }
            cmbSelezione.ItemsSource = l;
            // Selecting index 0 raises cmbSelezione_SelectionChanged, which sets the options group
            // for the first choice.
            cmbSelezione.SelectedIndex = 0;
        }

        private void CompilaSchede()
        {
            var l = new List<ComboBoxItem>();
            foreach (Scheda s in Globals.Impianto.Schede)
            {
                // The Tag is the bare board name; the shown text adds the board type.
                // ImpostaComunicazione and cmbScheda_SelectionChanged use the name.
                var cb = new ComboBoxItem {Content = s.NomeScheda + " - " + s.TScheda, Tag = s.NomeScheda};
                l.Add(cb);
            }
            cmbScheda.ItemsSource = l;

            CompilaSelezione();
        }

        private void DoClessidra(bool enable)
        {
        }

        #endregion PROCEDURE COMUNICAZIONE

        #region PROCEDURE SERIALE

        /// <summary>
        /// The timer is stopped first, so no further tick arrives while the prompt is open. Ticks 1
        /// to 10 resend the current message, which restarts the timer; on tick 11 the user chooses.
        /// </summary>
        private void tmrComunicazione_Tick(object sender, EventArgs e)
        {
            numTentativi += 1;
            tmrComunicazione.Stop();
            App.log.WriteLog("Timeout, " + numTentativi + " tentativi");
            string s = "";
            string nomescheda = "";
            if (numTentativi > numTentativiMax)
            {
                // MessaggioACentrale reports whether the pending message is addressed to the
                // control unit; when it isn't, it fills nomescheda so the text can name the silent
                // board.
                if (comConf.MessaggioACentrale(ref nomescheda))
                {
                    s = FindResource("Ucc.CentraleNonRisponde").ToString();
                }
                else
                {
                    s = nomescheda + " " + FindResource("Ucc.SchedaNonRisponde");
                }
                // Yes resets the counter, so the check below fails and the message is sent again
                // with a fresh count of ten.
                if (MessageBox.Show(s, App.App_Name, MessageBoxButton.YesNo, MessageBoxImage.Asterisk) ==
                    MessageBoxResult.Yes)
                {
                    numTentativi = 0;
                }
            }

            // Still over the limit only when the user answered No: the session ends and the port
            // is emptied and closed.
            if (numTentativi > numTentativiMax)
            {
                if (comConf.MessaggioACentrale(ref nomescheda))
                {
                    s = FindResource("Ucc.CentraleNonRisponde").ToString();
                }
                else
                {
                    s = nomescheda + " " + FindResource("Ucc.SchedaNonRisponde");
                }
                ImpostaPulsanti(s);
                pausa = false;
                serPort.DiscardOutBuffer();
                serPort.DiscardInBuffer();
                serPort.Close();
            }
            else
            {
                InviaMessaggio();
            }
        }

        /// <summary>
        /// Disposing the old port drops its DataReceived subscription before the new one is
        /// attached. Open throws if the port is missing or busy; each caller catches that and stops
        /// the session.
        /// </summary>
        private void ImpostaSeriale()
        {
            serPort.Dispose();
            serPort = new SerialPort();
            serPort.DataReceived += DataReceivedHandler;
            serPort.BaudRate = mySerPort.BaudRate;
            serPort.DataBits = mySerPort.DataBits;
            serPort.Parity = mySerPort.Par;
            serPort.PortName = mySerPort.PortName;
            serPort.StopBits = mySerPort.SBits;
            serPort.Handshake = Handshake.None;
            serPort.WriteTimeout = 1000;
            serPort.ReadTimeout = 1000;
            serPort.Open();
        }

        /// <summary>
        /// Copies the current choices into comConf. It returns false only outside polling, with
        /// "SoloScheda" chosen and no board selected. The board check depends on the value
        /// comConf.Polling has at the moment of the call.
        /// </summary>
        private bool ImpostaComunicazione()
        {
            comConf.SelComunicazione = (SelezioneComunicazione) cmbSelezione.SelectedValue;
            // With no board selected the name becomes "", which is what the check below tests for.
            comConf.NomeScheda = (cmbScheda.SelectedValue ?? "").ToString();
            comConf.BConfigurazione = chkConfigurazione.IsChecked ?? false;
            comConf.BFormule = chkFormuleComplesse.IsChecked ?? false;
            comConf.BLinea1 = chkLinea1.IsChecked ?? false;
            comConf.BLinea2 = chkLinea2.IsChecked ?? false;
            comConf.SenComunicazione = sComunicazione;
            if (!comConf.Polling && comConf.SelComunicazione == SelezioneComunicazione.SoloScheda && comConf.NomeScheda == "")
            {
                MessageBox.Show(FindResource("SelezionareScheda").ToString(), App.App_Name, MessageBoxButton.OK,
                                MessageBoxImage.Exclamation);
                return false;
            }
            return true;
        }

        /// <summary>
        /// configuraz true marks a one-shot transfer, where Reset and Clock stay disabled; they are
        /// enabled only while polling is running.
        /// </summary>
        private void AbilitaComunicazione(bool inComunicazione, bool configuraz)
        {
            btnReset.IsEnabled = inComunicazione && !configuraz;
            btnClock.IsEnabled = inComunicazione && !configuraz;
            cmbSelezione.IsEnabled = !inComunicazione;
            btnAvvia.IsEnabled = !inComunicazione;
            btnAvviaPolling.IsEnabled = !inComunicazione;
            btnInterrompi.IsEnabled = inComunicazione;
            btnPausa.IsEnabled = inComunicazione;
            bInComunicazione = inComunicazione;
            btnArchivio.IsEnabled = !inComunicazione;
            // TryFindResource returns null when no such storyboard exists, so the blinking is
            // optional.
            var anim = TryFindResource("blinkAnimation") as Storyboard;
            if (anim != null)
            {
                if (inComunicazione)
                {
                    anim.Begin();
                }
                else
                {
                    anim.Stop();
                }
            }
        }

        private void btnAvvia_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Buttons are locked before anything else, so a second click can't start a
                // parallel session while the port is opening.
                AbilitaComunicazione(true, true);
                if (!pausa)
                {
                    // A fresh start rebuilds the whole message list; a resume keeps the list and
                    // index reached before the pause.
                    if (ImpostaComunicazione())
                    {
                        comConf.Polling = false;
                        comConf.CreaMessaggiDaInviare(this);
                        ImpostaSeriale();
                        // Gives the newly opened port 600 ms before the first frame is written;
                        // this runs on the UI thread and blocks it.
                        Thread.Sleep(600);
                        InviaMessaggio();

                        lblPC.Content = "";
                        lblCentrale.Content = "";
                        comandoRic = "";
                    }
                    else
                    {
                        AbilitaComunicazione(false, false);
                    }
                }
                else
                {
                    pausa = false;
                    // Data received during the pause closed the port.
                    if (!serPort.IsOpen)
                    {
                        serPort.Open();
                    }
                    InviaMessaggio();
                }
                // The retry counters are cleared on both fresh start and resume.
                numTentativi = 0;
                numTentativiErrato = 0;
            }
            catch (Exception ex)
            {
                MessageBox.Show(FindResource("Ucc.ErrInizioTrasmissione") + ex.ToString(), App.App_Name, MessageBoxButton.OK,
                                MessageBoxImage.Error);
                App.log.WriteLog(GetType().Name, "btnAvvia_Click", "Errore nell'inizio della trasmissione", ex);
                // Stopping through the abort handler closes the port if open and restores the idle
                // buttons, so a failed start leaves no half-open session.
                btnInterrompi_Click(btnInterrompi, null);
            }
        }

        /// <summary>
        /// Pausing also clears bInComunicazione. Any data that arrives while paused makes the
        /// receive handler close the port, and resuming opens it again.
        /// </summary>
        private void btnPausa_Click(object sender, RoutedEventArgs e)
        {
            AbilitaComunicazione(false, false);
            pausa = true;
            // Stopping the timer keeps a timeout from resending while paused.
            tmrComunicazione.Stop();
        }

        /// <summary>
        /// Reused by every error path: it stops the timer, empties and closes an open port,
        /// restores the buttons, clears the pause and hides the relay boxes without unchecking
        /// them.
        /// </summary>
        private void btnInterrompi_Click(object sender, RoutedEventArgs e)
        {
            tmrComunicazione.Stop();
            if (serPort.IsOpen)
            {
                serPort.DiscardInBuffer();
                serPort.DiscardOutBuffer();
                serPort.Close();
            }
            AbilitaComunicazione(false, false);
            pausa = false;
            SetCommand443(false, false, false);
        }

        /// <summary>
        /// Raised by SerialPort on a worker thread, it re-enters itself on the UI thread through
        /// Dispatcher.BeginInvoke, so the reply, the timeout timer and the screen share one thread
        /// and the worker never waits for the UI. Bytes are accumulated in comandoRic until a full
        /// frame is present.
        /// </summary>
        private void DataReceivedHandler(object sender, SerialDataReceivedEventArgs e)
        {
            if (Thread.CurrentThread != Dispatcher.Thread)
            {
                SerialDataReceivedEventHandler d = DataReceivedHandler;
                Dispatcher.BeginInvoke(d, new object[] {sender, e});
                return;
            }
            try
            {
                var sp = (SerialPort) sender;
                var buffer = new byte[512];
                string datiRicevuti = string.Empty;
                // Reads what is buffered now into a fresh zero-filled array; bytes that arrive
                // later raise another event.
                int byteLetti = sp.Read(buffer, 0, sp.BytesToRead);

                if (byteLetti <= 0)
                {
                    return;
                }
                // Each byte becomes the char of the same code, and scanning stops at the first
                // zero byte or the end of the buffer, so bytes after a 0 are dropped.
                foreach (byte b in buffer)
                {
                    if (b == 0)
                    {
                        break;
                    }
                    datiRicevuti = datiRicevuti + (char) b;
                }
                App.log.WriteLog("Dati ricevuti: " + datiRicevuti);

                // Data arriving while paused or after a stop is dropped and the port is closed;
                // the start buttons reopen it on resume.
                if (!bInComunicazione)
                {
                    serPort.Close();
                    return;
                }
                comandoRic += datiRicevuti;

                // A frame ends with ")" plus two more characters, or with "$" plus five more.
                // Example: "(AB)" has ")" at 3, so 3+3=6 characters are needed and the handler
                // waits for two more.
                int posizfine = comandoRic.IndexOf(")");
                int diff = 3;
                if (posizfine < 0)
                {
                    posizfine = comandoRic.IndexOf("$");
                    diff = 6;
                }
                // Any incoming data stops the timeout timer, before the completeness check below.
                tmrComunicazione.Stop();
                if (posizfine <= -1 || comandoRic.Length < (posizfine + diff))
                {
                    // dati non completi
                    return;
                }
                // Whatever precedes the first "(" (or "$" when there is no "(") is cut off. A
                // buffer that has ")" but neither start marker makes Remove throw, which ends in
                // the catch below.
                if (comandoRic.IndexOf("(") >= 0)
                {
                    comandoRic = comandoRic.Remove(0, comandoRic.IndexOf("("));
                }
                else
                {
                    comandoRic = comandoRic.Remove(0, comandoRic.IndexOf("$"));
                }
                ImpostalblCentrale(comandoRic);
                // comConf decides whether the reply fits the message sent; the handler only
                // chooses between moving on and resending.
                bool bRicezOK = comConf.ControllaMessaggioRicevuto(comandoRic);
                if (bRicezOK)
                {
                    // These pauses before the next send run on the UI thread, which is blocked for
                    // their length.
                    Thread.Sleep(100);
                    InviaMessaggio();
                    numTentativiErrato = 0;
                }
                else
                {
                    numTentativiErrato += 1;
                    // Bad replies are counted apart from timeouts; as with the timer, the user is
                    // asked on the 11th consecutive one.
                    if (numTentativiErrato > numTentativiMax)
                    {
                        //se non risponde correttamente per più di numTentativiMax volte consecutive chiedo se voglio continuare
                        string s = "";
                        string nomescheda = "";
                        if (comConf.MessaggioACentrale(ref nomescheda))
                        {
                            s = FindResource("Ucc.CentraleNonRispondeCorr").ToString();
                        }
                        else
                        {
                            s = nomescheda + " " + FindResource("Ucc.SchedaNonRispondeCorr");
                        }
                        if (MessageBox.Show(s, App.App_Name, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                        {
                            numTentativiErrato = 0;
                            Thread.Sleep(200);
                            InviaMessaggio();
                        }
                        else
                        {
                            serPort.DiscardOutBuffer();
                            serPort.DiscardInBuffer();
                            serPort.Close();
                            // An empty message closes the session without a second dialog; on a
                            // download the board list is still refilled and DownloadEnded raised.
                            ImpostaPulsanti("");
                            tmrComunicazione.Stop();
                            App.log.WriteLog("Errore, " + numTentativi + " tentativi");
                        }
                    }
                    else
                    {
                        Thread.Sleep(500);
                        InviaMessaggio();
                    }
                }
                // A complete frame, accepted or not, proves the link is alive, so the timeout
                // count restarts and the buffer is emptied for the next frame.
                numTentativi = 0;
                comandoRic = "";
            }
            catch (Exception)
            {
                // Any failure in reading or parsing discards the partial frame, clears the label
                // and resends the current message after 200 ms.
                comandoRic = "";
                ImpostalblCentrale(comandoRic);
                Thread.Sleep(200);
                InviaMessaggio();
            }
        }

        /// <summary>
        /// Runs on the UI thread, called by the start buttons, the timer and the receive handler.
        /// When the index has passed the end of the list it finishes or restarts; otherwise it
        /// writes the current message and arms the timeout.
        /// </summary>
        private void InviaMessaggio()
        {
            try
            {
                // A closed port means the session was stopped or data closed it during a pause, so
                // nothing is sent.
                if (!serPort.IsOpen)
                {
                    return;
                }
                DoClessidra(true);
                if (!pausa)
                {
                    // comConf.MessaggioDaInviare equal to the list size means every message has
                    // been answered.
                    if (comConf.MessaggioDaInviare >= comConf.Messaggi.Count)
                    {
                        if (!comConf.Polling)
                        {
                            pausa = false;
                            serPort.Close();
                            tmrComunicazione.Stop();
                            // The last command of the list decides the closing text; only a log
                            // download writes the archive file.
                            if (comConf.Messaggi[comConf.Messaggi.Count - 1].Command == CommandType.DownloadRegistro)
                            {
                                // ImpostaPulsanti shows its modal message first, so the archive
                                // file is written and opened only after the user dismisses it.
                                ImpostaPulsanti(FindResource("Ucc.ArchivioScaricato").ToString());
                                SaveFileArchivio();
                            }
                            else
                            {
                                if (sComunicazione == SensoComunicazione.Upload)
                                {
                                    ImpostaPulsanti(FindResource("Ucc.ConfigurazioneInviata").ToString());
                                }
                                else
                                {
                                    ImpostaPulsanti(FindResource("Ucc.ConfigurazioneScaricata").ToString());
                                }
                            }
                        }
                        else
                        {
                            // In polling, Reset ends the session. SyncClock or any other command
                            // except Nessuno rebuilds the poll list and keeps going. Nessuno leaves
                            // the port open with nothing sent.
                            if (comConf.Messaggi[0].Command == CommandType.Reset)
                            {
                                pausa = false;
                                serPort.Close();
                                tmrComunicazione.Stop();
                                ImpostaPulsanti(FindResource("Ucc.ResetInviato").ToString());
                            }
                            else
                            {
                                if (comConf.Messaggi[0].Command == CommandType.SyncClock)
                                {
                                    AvviaPolling();
                                }
                                else
                                {
                                    if (comConf.Messaggi[0].Command != CommandType.Nessuno)
                                    {
                                        AvviaPolling();
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Frame on the wire: the message text followed by the CRC string from
                        // Globals.GetCRC, as one block.
                        String s = comConf.Messaggi[comConf.MessaggioDaInviare].Messaggio;
                        s += Globals.GetCRC(s);
                        ImpostalblPC(s);

                        var b = new byte[s.Length];
                        int j = 0;
                        foreach (char c in s)
                        {
                            // Each char is cast to a byte, so only its low 8 bits are sent; the
                            // array starts zeroed, so += just stores the value.
                            b[j] += (byte) c;
                            j++;
                        }
                        serPort.Write(b, 0, b.Length);
                        if (!comConf.Polling)
                        {
                            // In polling the list restarts endlessly, so the progress bar is
                            // driven only for one-shot transfers.
                            StepProgressBar();
                        }
                        // Armed after the write, so the two seconds cover the time the device
                        // takes to answer.
                        tmrComunicazione.Start();
                        App.log.WriteLog("Invio messaggio: " + s);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(FindResource("Ucc.ErrInvioMessaggio") + ex.ToString(), App.App_Name, MessageBoxButton.OK,
                                MessageBoxImage.Error);
                App.log.WriteLog(GetType().Name, "InviaMessaggio", "Errore nell'invio del messaggio", ex);
                btnInterrompi_Click(btnInterrompi, null);
            }
        }

        /// <summary>
        /// The file goes in the application folder and is opened with its associated program. "HH"
        /// is the 24-hour clock, both in the file name and in the event times.
        /// </summary>
        private void SaveFileArchivio()
        {
            string path = System.Windows.Forms.Application.StartupPath + "\\archivio_" + DateTime.Now.ToString("ddMMyyyyHHmmss") + ".txt";
            StreamWriter sw = File.CreateText(path);
            // Each line is the three-digit number, a tab, the event time and a tab before the
            // description; event 7 is written as "007".
            foreach (Archivio.ItemArchivio v in Archivio.ItemCollection)
            {
                // In a custom .NET format "/" is replaced by the current culture's date separator,
                // so the written separator can differ from "/".
                sw.WriteLine(v.Numero.ToString("000") + '\t' +
                             v.DataEvento.ToString("dd/MM/yyyy HH:mm:ss") + '\t' +
                             v.DescrizioneEvento);
            }
            sw.Close();
            // File.CreateText overwrites an existing file; names differ by the second, so two
            // archives saved in the same second share one file.
            System.Diagnostics.Process.Start(path);
        }

        #endregion PROCEDURE SERIALE

        /// <summary>
        /// The options (configuration, formulas, lines) apply only when a single board is chosen;
        /// any other choice, or none, disables the group.
        /// </summary>
        private void cmbSelezione_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbSelezione.SelectedValue != null && (SelezioneComunicazione) cmbSelezione.SelectedValue == SelezioneComunicazione.SoloScheda)
            {
                grbOpzioni.IsEnabled = true;
            }
            else
            {
                grbOpzioni.IsEnabled = false;
            }
        }

        /// <summary>
        /// The line boxes exist only for S441 and S442 boards and the formula box for every type
        /// except S448. A hidden box is also unchecked, so ImpostaComunicazione reads false for
        /// options the board lacks.
        /// </summary>
        private void cmbScheda_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (cmbScheda.SelectedValue != null)
            {
                Scheda s = Globals.Impianto.GetModuleFromName(cmbScheda.SelectedValue.ToString());
                switch (s.TScheda)
                {
                    case TipoScheda.S442:
                    case TipoScheda.S441:
                        chkLinea1.Visibility = Visibility.Visible;
                        chkLinea1.IsChecked = true;
                        chkLinea2.Visibility = Visibility.Visible;
                        chkLinea2.IsChecked = true;
                        break;
                    default:
                        chkLinea1.Visibility = Visibility.Hidden;
                        chkLinea1.IsChecked = false;
                        chkLinea2.Visibility = Visibility.Hidden;
                        chkLinea2.IsChecked = false;
                        break;
                }
                switch (s.TScheda)
                {
                    case TipoScheda.S448:
                        chkFormuleComplesse.Visibility = Visibility.Hidden;
                        chkFormuleComplesse.IsChecked = false;
                        break;
                    default:
                        chkFormuleComplesse.Visibility = Visibility.Visible;
                        chkFormuleComplesse.IsChecked = true;
                        break;
                }
            }
            else
            {
                chkLinea1.Visibility = Visibility.Hidden;
                chkLinea1.IsChecked = false;
                chkLinea2.Visibility = Visibility.Hidden;
                chkLinea2.IsChecked = false;

                chkFormuleComplesse.Visibility = Visibility.Hidden;
                chkFormuleComplesse.IsChecked = false;
            }
        }


        private void btnAvviaPolling_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // configuraz false leaves Reset and Clock enabled during polling.
                AbilitaComunicazione(true, false);
                if (!pausa)
                {
                    comConf.Polling = true;
                    // comConf.Polling is set first, so ImpostaComunicazione skips the board check
                    // and can't return false; its result is not needed here.
                    ImpostaComunicazione();
                    comConf.CreaMessaggiDaInviare(this);
                    ImpostaSeriale();
                    Thread.Sleep(600);
                    InviaMessaggio();

                    lblPC.Content = "";
                    lblCentrale.Content = "";
                    comandoRic = "";
                }
                else
                {
                    pausa = false;
                    // Data received during the pause closed the port.
                    if (!serPort.IsOpen)
                    {
                        serPort.Open();
                    }
                    InviaMessaggio();
                }
                numTentativi = 0;
                numTentativiErrato = 0;
            }
            catch (Exception ex)
            {
                MessageBox.Show(FindResource("Ucc.ErrInizioTrasmissione") + ex.ToString(), App.App_Name, MessageBoxButton.OK,
                                MessageBoxImage.Error);
                App.log.WriteLog(GetType().Name, "btnAvviaPolling_Click", "Errore nell'inizio della trasmissione", ex);
                btnInterrompi_Click(btnInterrompi, null);
            }
        }

        /// <summary>
        /// Called from InviaMessaggio when a polling list is exhausted; it rebuilds the list and
        /// sends its first message at once, so polling loops until stopped, paused or ended by a
        /// Reset.
        /// </summary>
        private void AvviaPolling()
        {
            comConf.Polling = true;
            comConf.CreaMessaggiDaInviare(this);
            InviaMessaggio();
        }

        /// <summary>
        /// The reset messages are built by comConf; once the list is used up, InviaMessaggio sees
        /// Reset as the first command and ends the session.
        /// </summary>
        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            comConf.CreaMessaggiDaInviareReset(this);
        }

        /// <summary>
        /// When a list that starts with SyncClock is used up, InviaMessaggio goes back to the
        /// normal polling list.
        /// </summary>
        private void btnClock_Click(object sender, RoutedEventArgs e)
        {
            comConf.CreaMessaggiDaInviareDataOra(this);
        }

        /// <summary>
        /// The relay number is taken from the box's CommandParameter; CurrentScheda is the board
        /// last passed to ShowCommand.
        /// </summary>
        private void chbRele_Checked(object sender, RoutedEventArgs e)
        {
            comConf.CreaMessaggioDaInviareRele(this, CurrentScheda.NomeScheda, Convert.ToInt32(((CheckBox) sender).CommandParameter), true);
        }

        private void chbRele_Unchecked(object sender, RoutedEventArgs e)
        {
            comConf.CreaMessaggioDaInviareRele(this, CurrentScheda.NomeScheda, Convert.ToInt32(((CheckBox) sender).CommandParameter), false);
        }

        private void btnArchivio_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                AbilitaComunicazione(true, true);
                if (!pausa)
                {
                    if (ImpostaComunicazione())
                    {
                        comConf.Polling = false;
                        comConf.CreaMessaggiDaInviareDownloadRegistro(this);
                        ImpostaSeriale();
                        Thread.Sleep(600);
                        InviaMessaggio();

                        lblPC.Content = "";
                        lblCentrale.Content = "";
                        comandoRic = "";
                    }
                    else
                    {
                        AbilitaComunicazione(false, false);
                    }
                }
                else
                {
                    pausa = false;
                    // Data received during the pause closed the port.
                    if (!serPort.IsOpen)
                    {
                        serPort.Open();
                    }
                    InviaMessaggio();
                }
                numTentativi = 0;
                numTentativiErrato = 0;
            }
            catch (Exception ex)
            {
                MessageBox.Show(FindResource("Ucc.ErrInizioTrasmissione") + ex.ToString(), App.App_Name, MessageBoxButton.OK,
                                MessageBoxImage.Error);
                App.log.WriteLog(GetType().Name, "btnAvvia_Click", "Errore nell'inizio della trasmissione", ex);
                btnInterrompi_Click(btnInterrompi, null);
            }
        }

        #region Nested type: ImpostaPulsantiCallback

        /// <summary>
        /// These delegate types let the Imposta* methods and StepProgressBar pass themselves to
        /// Dispatcher.Invoke when called off the UI thread.
        /// </summary>
        public delegate void ImpostaPulsantiCallback(string messaggio);

        #endregion

        #region Nested type: ImpostalblCentraleCallback

        public delegate void ImpostalblCentraleCallback(string messaggio);

        #endregion

        #region Nested type: ImpostalblPCCallback

        public delegate void ImpostalblPCCallback(string messaggio);

        #endregion

        #region Nested type: StepProgressBarCallback

        public delegate void StepProgressBarCallback();

        #endregion

        /// <summary>
        /// Reachable only while polling an S441 board, since ShowCommand shows the button just for
        /// that type.
        /// </summary>
        private void btnSerialNumber_Click(object sender, RoutedEventArgs e)
        {
            comConf.CreaMessaggioDaInviareSerialNumber(this, CurrentScheda.NomeScheda);
        }
    }
}
