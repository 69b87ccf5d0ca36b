/*
 * Shows a panel of 250 device buttons and polls a board over a serial port, colouring each button
 * by the state the board reports. A System.Timers.Timer every 3000 ms, and each accepted reply on
 * the serial DataReceived thread, call SendRequest. SendRequest writes either the pending user
 * Command or the request for the next block of 50 devices, with a GetCRC checksum appended.
 * Replies collect in Buffer until DecodeResponse accepts them; UpdateDevice then spreads 50 state
 * characters over the buttons and advances numero, so five replies cover all 250 devices. Menu and
 * button handlers only set the shared static Command, scheda and linea, so nothing goes out before
 * the next send, and control updates from the timer and serial threads are posted through
 * BeginInvoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO.Ports;
using System.Threading;
using System.Reflection;
using System.Timers;

namespace Pannello
{
    public partial class Viewer : Form
    {
        #region VARIABILE PER GESTIONE DISPLAY

        /// <summary>
        /// Opened and closed by rbOnOff_CheckedChanged and reopened by
        /// cbSerialPort_SelectedIndexChanged; SendRequest also uses it as its lock object.
        /// </summary>
        private SerialPort COM = new SerialPort(); // la nostra porta seriale

        /// <summary>
        /// Raises Elapsed on a thread-pool thread rather than the UI thread, which is why GoRun and
        /// the control setters check InvokeRequired.
        /// </summary>
        private System.Timers.Timer MainTimer = new System.Timers.Timer();

        /// <summary>
        /// Timer interval in milliseconds: the request is sent again if no accepted reply restarts
        /// the count within 3 seconds.
        /// </summary>
        private const int Timeout = 3000;

        /// <summary>
        /// Line number written into every frame, 1 or 2, taken from rbLinea1/rbLinea2 by
        /// ConfigCheckedChanged.
        /// </summary>
        public static int linea = 1;

        /// <summary>
        /// Index of the 50-device block to request next, 0 to 4; it goes into the request as a
        /// single digit and UpdateDevice advances it after each accepted reply.
        /// </summary>
        public static int numero = 0;

        /// <summary>
        /// Board name from cbScheda, placed right after the opening character of every frame; the
        /// default equals the combo's first item.
        /// </summary>
        public static string scheda = "mba";

        /// <summary>
        /// Frame counter for the run animation, cycled 0 to 5 by GoRun.
        /// </summary>
        private static int current_run = 0;

        #endregion

        public static List<Dispositivo> Loop;

        // Second form form ChangeAddress
        public class ForChangeAddress
        {
            /// <summary>
            /// Pairs a device's current address with the one it should move to; Eseguito starts
            /// false.
            /// </summary>
            public ForChangeAddress(int _address, int _newAddress)
            {
                address = _address;
                newAddress = _newAddress;
                Eseguito = false;
            }

            public int address { get; set; }
            public int newAddress { get; set; }
            public bool Eseguito { get; set; }
        }

        /// <summary>
        /// Holder for one device: its number, its line and five integer values.
        /// </summary>
        public class Dispositivo
        {
            public Dispositivo(int numero, int linea)
            {
                Numero = numero;
                Linea = linea;
            }

            public int Numero { get; set; }

            public int Linea { get; set; }

            public int Pw1 { get; set; }

            public int Pw2 { get; set; }

            public int Pw3 { get; set; }

            public int Pw4 { get; set; }
            public int Pw5 { get; set; }
        }

        #region INIZIALIZZAZIONE FORM
        /// <summary>
        /// The Splash form is modal, so it has to be closed before InitializeComponent runs and
        /// before any control of this form exists.
        /// </summary>
        public Viewer()
        {
            Splash f = new Splash();
            f.ShowDialog();
            InitializeComponent();
        }

        /// <summary>
        /// Runs once at startup in a fixed order: activation check, form defaults, the 250 buttons,
        /// the device list, the serial handler, opening the port, then the timer. Because the timer
        /// starts last, its first tick finds the port either open or the panel already Off.
        /// </summary>
        private void Form1_Load(object sender, EventArgs e)
        {
            string S = S040Configurazione.Classi.Attivazione.GetSerialActivation();
            string RegisterCode = S040Configurazione.Classi.Attivazione.GetRegisterKey("registrationNumber");
            if (!S040Configurazione.Classi.Attivazione.IsActivation(S, RegisterCode))
            {
                Close();
            }

            // Buffer must be non-null before the first DataReceived event appends to it.
            Buffer = string.Empty;
            InizializeForm();
            BuildPannello();
            InizializeDispositivi();

            COM.DataReceived += ComDataReceived; // imposto gestore dell'evento

            // A port that fails to open leaves the panel Off (rbOnOff_CheckedChanged).
            rbOn.Checked = true;

            MainTimer.Interval = Timeout;
            MainTimer.AutoReset = true;
            MainTimer.Elapsed += MainTimer_Elapsed;
            MainTimer.Enabled = true;
            MainTimer.Start();
        }

        private void InizializeForm()
        {
            Command = string.Empty;
            string[] Elencoseriali = SerialPort.GetPortNames(); //Ottengo tutte le porte seriali del PC in un’array di stringhe
            cbSerialPort.DataSource = Elencoseriali;  //Li aggiungo al combobox direttamente
            // With no serial ports the combo stays empty and PortName keeps its default, so
            // opening can fail and the panel is left Off.
            if (Elencoseriali.Length > 0)
            {
                cbSerialPort.SelectedIndex = 0;
                COM.PortName = cbSerialPort.SelectedItem.ToString();
            }
            rbLinea1.Checked = true;

            cbScheda.SelectedIndex = 0;

            rbLinea2.CheckedChanged += ConfigCheckedChanged;
            rbLinea1.CheckedChanged += ConfigCheckedChanged;
            cbScheda.SelectedIndexChanged += ConfigCheckedChanged;
            rbOn.CheckedChanged += rbOnOff_CheckedChanged;
            rbOff.CheckedChanged += rbOnOff_CheckedChanged;
        }

        /// <summary>
        /// Opens the port only when rbOn is checked and the port is not already open; any other
        /// state closes it, and with the port closed MainTimer_Elapsed sends nothing.
        /// </summary>
        private void rbOnOff_CheckedChanged(object sender, EventArgs e)
        {
            if (rbOn.Checked)
            {
                if (!COM.IsOpen)
                {
                    try
                    {
                        COM.Open();
                    }
                    catch
                    {
                        // A missing or busy port leaves the panel Off.
                        rbOff.Checked = true;
                    }
                }
            }
            else
            {
                COM.Close();
            }
        }

        /// <summary>
        /// Entries are numbered 1 to 250, the same range as the panel buttons.
        /// </summary>
        private void InizializeDispositivi()
        {
            Loop = new List<Dispositivo>();
            for (int n = 1; n <= 250; n++)
            {
                Loop.Add(new Dispositivo(n,1));
            }
        }

        /// <summary>
        /// With AutoReset it ticks every 3000 ms. ComDataReceived turns it off and back on around
        /// each read, which restarts the count, so this path runs when replies stop. It shows the
        /// Stop image and sends again, which restarts a stalled exchange.
        /// </summary>
        private void MainTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (!COM.IsOpen)
            {
                // if not in connection do nothing
                return;
            }

            GoRun(0);
            SendRequest();
        }

        /// <summary>
        /// Lays the 250 buttons out as a snake of 10 rows by 25 columns, 50 px per cell: down the
        /// first column, up the next, and so on. Trace: buttons 1 to 10 take rows 0 to 9 of column
        /// 0. After button 10 the row would be 10, so the direction flips, the column becomes 1 and
        /// the row steps back to 9, where button 11 goes. Button 20 lands on row 0, and button 21
        /// starts column 2 going down.
        /// </summary>
        private void BuildPannello()
        {
            Button flatButton;
            int n_colonna = 0;
            int n_riga = 0;
            bool scendere = true;

            for (int i = 1; i <= 250; i++)
            {
                flatButton = new Button();
                flatButton.ContextMenuStrip = contextMenuDevice;
                contextMenuDevice.Opening += contextMenuDevice_Opening;
                
                // The device number follows the 7-character prefix CmdFlat. Every handler recovers
                // it with Substring(7), and SetValue finds the button by this name, so the prefix
                // and the parsing must stay in step.
                flatButton.Name = "CmdFlat" + i;
                flatButton.FlatStyle = FlatStyle.Flat;
                flatButton.Left = 10;
                flatButton.Top = 10;
                flatButton.Text = "N°" + i;
                flatButton.Height = 50;
                flatButton.Width = 50;
                flatButton.Top = flatButton.Height * i;
                //Top: spostamento riga
                flatButton.Top = n_riga * flatButton.Height;
                //Left: spostamento colonna
                flatButton.Left = n_colonna * flatButton.Width;
                flatButton.Click += CmdFlatClick;
                this.Controls.Add(flatButton); // aggiungo il bottone al form

                if (scendere)
                {
                    n_riga++;
                }
                else
                {
                    n_riga--;
                }

                if (n_riga > 9)
                {
                    scendere = false;
                    n_colonna++;
                    n_riga--;
                }
                else
                {
                    if (n_riga < 0)
                    {
                        scendere = true;
                        n_colonna++;
                        n_riga++;
                    }
                }
            }

            this.Refresh();


        }

        /// <summary>
        /// Example: a click on CmdFlat42 yields 42 and queues the single-device frame for it;
        /// nothing is written until the next SendRequest().
        /// </summary>
        private void CmdFlatClick(object sender, EventArgs e)
        {
            Button flatButton = (Button)sender;

            int number = Convert.ToInt32(flatButton.Name.Substring(7));

            SendRequest(number);

        }
        #endregion

        #region GESTIONE SERIAL COMMUNICATION
        /// <summary>
        /// Sends exactly one frame: the pending Command if one is set, otherwise the block request.
        /// The CRC is appended here in both cases, so the frame builders leave it off.
        /// </summary>
        private void SendRequest()
        {
            // The timer and the serial thread both send: one at a time.
            lock (COM)
            {
                if (Command == string.Empty)
                {
                    string _Command = "(" + scheda + "99QD" + linea + numero + ")";
                    _Command = _Command + GetCRC(_Command);
                    COM.Write(_Command);
                }
                else
                {
                    Command = Command + GetCRC(Command);
                    COM.Write(Command);
                    // Clearing after the write sends a user command once; the next call goes back
                    // to the block request.
                    Command = string.Empty;
                }

                MainTimer.Enabled = true;
            }
        }

        private void SendRequest(int Num_device)
        {
            Command = "(" + scheda + "DQB" + "D" + linea + Num_device.ToString("000") + ")";
        }

        /// <summary>
        /// Accumulates received characters across DataReceived events until DecodeResponse accepts
        /// them.
        /// </summary>
        private string Buffer { get; set; }

        private void ComDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            // Joining the current thread with a timeout simply waits 100 ms, which gives the rest
            // of a frame time to arrive before the read.
            Thread.CurrentThread.Join(100); // waiting 100ms for processing                                     
            // The UI thread may have closed the port while this thread waited.
            if (!COM.IsOpen) return;
            Byte[] data_read = new Byte[512];
            // Reads whatever is pending now into a zero-filled 512-byte array.
            int n_char_read = COM.Read(data_read, 0, COM.BytesToRead);

            if (n_char_read > 0)
            {
                foreach (Byte caratteri in data_read)
                {
                    // The array starts zeroed, so the first zero byte marks the end of the data
                    // just read; a zero byte inside the data also ends the copy.
                    if (caratteri == 0x00) break;

                    Buffer = Buffer + (char)caratteri;
                }

                //stoppo timer
                MainTimer.Enabled = false;
                // stampa il msg ricevuto
                lock (Buffer)
                {


                    // The raw buffer is shown before decoding, so partial frames also appear on
                    // the monitor.
                    SetMonitor(Buffer);

                    // On acceptance the buffer is emptied, the animation advances one frame and
                    // the next request goes out at once, so replies drive the exchange. A rejected
                    // frame stays in Buffer, and later bytes are appended to it.
                    if (DecodeResponse(Buffer))
                    {
                        Buffer = string.Empty;

                        GoRun(1);

                        SendRequest();
                    }
                }
                //riabilito timer
                MainTimer.Enabled = true;
            }
        }

        // decode a Response from board to divice
        private bool DecodeResponse(string data)
        {
            // A 63-character frame counts as a block reply only when characters 4 to 7 are 99QD;
            // those follow the opening character and the three-letter board name. False comes only
            // from UpdateDevice, and every other case, including other lengths, returns true so
            // the caller clears Buffer.
            if (data.Length == 63)
            {
                if (data.Substring(4, 4) == "99QD")
                {
                    return UpdateDevice(data);
                }
            }
            else if (data.Length == 64)
            {
                //E’ arrivata una segnalazione di alarm
                WindowBox seg = new WindowBox(data);
                // ShowDialog blocks the serial thread that called it until the WindowBox is
                // closed.
                seg.ShowDialog();
            }
            return true;
        }

        /// <summary>
        /// stato 0 shows the Stop image and any positive value shows the next run frame. Example:
        /// with current_run at 5 it shows _5 and current_run becomes 6; the next call resets it to
        /// 0 and shows _0, so frames _0 to _5 repeat.
        /// </summary>
        private void GoRun(int stato)
        {
            // Called from the timer and serial threads: the image is set on the UI thread.
            if (picRun.InvokeRequired)
            {
                // Repeats the call on the UI thread with the same argument; BeginInvoke does not
                // wait for it.
                MethodInvoker setRun = delegate { GoRun(stato); };
                BeginInvoke(setRun);
            }
            else if (stato > 0)
            {
                if (current_run > 5) current_run = 0;
                picRun.Image = Program.GetResourceImage("_" + current_run, System.Drawing.Imaging.ImageFormat.Png);
                current_run++;
            }
            else
            {
                picRun.Image = Program.GetResourceImage("Stop", System.Drawing.Imaging.ImageFormat.Png);
            }
        }

        #endregion

        #region GESTIONE CHECKSUM
        /// <summary>
        /// XORs the characters after the first one and turns the result into ASCII by adding 0x30
        /// to each 4-bit half, so a half above 9 becomes one of : ; &lt; = &gt; ?. A string
        /// starting with any other character returns an empty checksum.
        /// </summary>
        public static string GetCRC(string contenuto)
        {
            string risultato = string.Empty;

            char[] arrayChar;
            arrayChar = contenuto.ToCharArray();

            char xor = (char)0x00;
            char modulo = (char)0x00;

            // For a $ frame, the XOR of the four characters after $ is folded into one character.
            // Example $mba7, as built by CmdReset_Click: the XOR is 0x59, 5 XOR 0x59 masked to 4
            // bits is 0xC, and the result is <. A string shorter than five characters returns an
            // empty checksum.
            if (contenuto.StartsWith("$")) // se richiesta
            {
                if (contenuto.Length >= 5)
                {
                    //calcolo il checksum da $ fino a 5Byte compreso
                    for (int n = 1; n < 5; n++)
                    {
                        //xor
                        xor = (char)(xor ^ arrayChar[n]);
                    }

                    //take the 4 bit MSB and divide by 16
                    int msb = (xor & 0xF0) >> 4;
                    modulo = (char)msb;
                    //take 4 bit LSB
                    msb = (xor ^ modulo) & 0x0F;
                    xor = (char)msb;

                    xor = (char)((int)xor + 0x30);

                    risultato = risultato + xor;
                }

            }
            else if (contenuto.StartsWith("(")) // se risposta
            {
                // For a ( frame, the XOR runs from the character after ( up to the last ), not
                // including it, and the result is the low-half digit followed by the high-half
                // digit. Example (AB): 0x41 XOR 0x42 is 0x03, giving 30. Without a ) the loop
                // never runs and the result is 00.
                int finale = contenuto.LastIndexOf(')');

                for (int n = 1; n < finale; n++)
                {
                    //xor
                    xor = (char)(xor ^ arrayChar[n]);
                }

                //take the 4 bit MSB and divide by 16
                int msb = (xor & 0xF0) >> 4;
                modulo = (char)msb;
                //take 4 bit LSB
                msb = xor & 0x0F;
                xor = (char)msb;

                modulo = (char)((int)modulo + 0x30);
                xor = (char)((int)xor + 0x30);

                risultato = risultato + xor + modulo;
            }

            return risultato;
        }
        #endregion

        #region LOOP DISPLAY

        /// <summary>
        /// The state characters start six positions after 99QD, one per device, and the device
        /// number is numero*50 + i + 1. With numero 2, i 0 is device 101 and i 49 is device 150.
        /// Only the count of 50 stops the reading; in a 63-character frame with 99QD at index 4,
        /// the states occupy indices 10 to 59.
        /// </summary>
        private bool UpdateDevice(string data)
        {
            int pos = data.IndexOf("99QD");
            if (pos < 0) return false;
            // The closing ) only has to exist after 99QD; its position is not used.
            int posEnd = data.Substring(pos).IndexOf(')');
            if (posEnd < 0) return false;
            //extract 50 devices
            for (int i = 0; i < 50; i++)
            {
                char stato = data[pos + 6 + i];
                int dispositivo = numero * 50 + (i + 1);
                if (dispositivo >= 1 && dispositivo <= 250)
                {
                    SetValue(dispositivo, stato);
                }
            }

            // Moves to the next block and wraps from 4 to 0, so the request after devices 201 to
            // 250 asks for 1 to 50 again.
            numero++;
            if (numero > 4) numero = 0;

            return true;
        }

        /// <summary>
        /// number must be 1 to 250, or Find returns an empty array and indexing it throws. On the
        /// UI thread the button shows its number and the short state, the tooltip gets the long
        /// text, and the back colour comes from GetBackGround.
        /// </summary>
        private void SetValue(int number, char stato)
        {
            Button flatButton;
            string[] strStato;

            flatButton = (Button)Controls.Find("CmdFlat" + number, false)[0];

            if (flatButton.InvokeRequired)
            {
                MethodInvoker setStato = delegate { SetValue(number, stato); };
                // The serial thread does not wait for the UI thread, which may itself be waiting
                // in COM.Close for the serial thread.
                BeginInvoke(setStato);
            }
            else
            {

                strStato = GetDescrizioneStato(stato);

                flatButton.Text = "N°" + number + '\n' + strStato[0];

                cmdTooltip.SetToolTip(flatButton, strStato[1]);

                flatButton.BackColor = GetBackGround(stato);
            }


        }

        /// <summary>
        /// Shows the current buffer on the monitor label, posting to the UI thread when called from
        /// the serial thread.
        /// </summary>
        private void SetMonitor(string data)
        {
            MethodInvoker Imonitoring = null;
            if (txtMonitor.InvokeRequired)
            {
                if (Imonitoring == null) Imonitoring = () => SetMonitor(data);
                BeginInvoke(Imonitoring);
            }
            else
            {
                //Imposto il testo nella label
                txtMonitor.Text = data;
            }
        }

        /// <summary>
        /// Element 0 is the short text shown on the button and element 1 is the tooltip; an unknown
        /// character leaves both empty.
        /// </summary>
        private string[] GetDescrizioneStato(char stato)
        {
            string[] descStato = { "", "" };
            switch (stato)
            {
                case 'A': descStato[0] = "normal"; descStato[1] = "";
                    break;
                case 'B': descStato[0] = "not inizialized"; descStato[1] = "";
                    break;
                case 'C': descStato[0] = "duplicated"; descStato[1] = "indirizzo duplicato";
                    break;
                case 'D': descStato[0] = "new device"; descStato[1] = "non configurato";
                    break;
                case 'E': descStato[0] = "maintenance"; descStato[1] = "richiesta manutenzione";
                    break;
                case 'F': descStato[0] = "alarm"; descStato[1] = "";
                    break;
                case 'K': descStato[0] = "fault"; descStato[1] = "guasto";
                    break;
                case 'L': descStato[0] = "fault"; descStato[1] = "errore trasmissione";
                    break;
                case 'M': descStato[0] = "fault"; descStato[1] = "non raggiungibile";
                    break;
                case 'N': descStato[0] = "disabled"; descStato[1] = "dispositivo escluso";
                    break;
                case 'O': descStato[0] = "none"; descStato[1] = "nessun dispositivo";
                    break;
                default:
                    break;
            }
            return descStato;
        }

        /// <summary>
        /// Green for A and B, red for F, pink for D, hot pink for N and yellow for the other known
        /// codes. O and unknown characters return Color.Empty, so the button gets no explicit
        /// colour of its own.
        /// </summary>
        private Color GetBackGround(char stato)
        {
            switch (stato)
            {
                case 'A': return Color.Green;
                case 'B': return Color.Green;
                case 'C': return Color.Yellow;
                case 'D': return Color.Pink;
                case 'E': return Color.Yellow;
                case 'F': return Color.Red;
                case 'K': return Color.Yellow;
                case 'L': return Color.Yellow;
                case 'M': return Color.Yellow;
                case 'N': return Color.HotPink;
                case 'O': return Color.Empty;
                default: return Color.Empty;
            }
        }

        /// <summary>
        /// Runs on any line or board change, and the new values go into every frame built
        /// afterwards, including the block request. cbScheda must have a selection, which
        /// InizializeForm ensures.
        /// </summary>
        private void ConfigCheckedChanged(object sender, EventArgs e)
        {
            linea = (rbLinea1.Checked) ? 1 : 2;
            scheda = cbScheda.SelectedItem.ToString();
        }

        #endregion

        public void SetValori(int numero, int linea, int pw1, int pw2, int pw3, int pw4, int pw5)
        {
        }

        public static void CmdSetNewAddress(ForChangeAddress add)
        {
            Command = "(" + scheda + "ID" + linea + add.address.ToString("000") + add.newAddress.ToString("000") + ")";
        }

        /// <summary>
        /// Holds one pending frame without its checksum and is shared across threads. SendRequest
        /// sends and clears it, and any setter called before then replaces the earlier value.
        /// </summary>
        private static string Command { get; set; }

        /// <summary>
        /// Builds four status digits, each 1 or 0, in the order ledLoop1, ledLoop2, loop1Enable,
        /// loop2Enable, which differs from the parameter order. Example: CmdLoop(true, false,
        /// false, true) gives 0110.
        /// </summary>
        private void CmdLoop(bool loop1Enable, bool loop2Enable, bool ledLoop1, bool ledLoop2)
        {
            string status = "0";
            if (ledLoop1)
            {
                status = "1";
            }

            if (ledLoop2)
            {
                status = status + "1";
            }
            else
            {
                status = status + "0";
            }

            if (loop1Enable)
            {
                status = status + "1";
            }
            else
            {
                status = status + "0";
            }

            if (loop2Enable)
            {
                status = status + "1";
            }
            else
            {
                status = status + "0";
            }

            Command = "(" + scheda + "DPB" + "I" + status + ")";
        }

        /// <summary>
        /// The context-menu handlers get the right-clicked button from the menu's SourceControl and
        /// read the device number from its name. The LED items use 7AYD for on and 7AND for off
        /// with a final 0; the output items use the same two forms with the output number 1 to 4 in
        /// that last place.
        /// </summary>
        private void ledOnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripItem menuItem = sender as ToolStripItem;
            if (menuItem != null)
            {
                ContextMenuStrip owner = menuItem.Owner as ContextMenuStrip;
                if (owner != null)
                {
                    Control sourceControl = owner.SourceControl;
                    Button flatButton = (Button)sourceControl;

                    int number = Convert.ToInt32(flatButton.Name.Substring(7));

                    Command = "(" + scheda + "7AYD" + linea + number.ToString("000") + "0)";
                }
            }
        }

        private void ledOffToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripItem menuItem = sender as ToolStripItem;
            if (menuItem != null)
            {
                ContextMenuStrip owner = menuItem.Owner as ContextMenuStrip;
                if (owner != null)
                {
                    Control sourceControl = owner.SourceControl;
                    Button flatButton = (Button)sourceControl;

                    int number = Convert.ToInt32(flatButton.Name.Substring(7));

                    Command = "(" + scheda + "7AND" + linea + number.ToString("000") + "0)";
                }
            }
        }

        /// <summary>
        /// Opens the modal ChangeAddress dialog with the device number; this handler queues no
        /// frame itself.
        /// </summary>
        private void changeAddressToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripItem menuItem = sender as ToolStripItem;
            if (menuItem != null)
            {
                ContextMenuStrip owner = menuItem.Owner as ContextMenuStrip;
                if (owner != null)
                {
                    Control sourceControl = owner.SourceControl;
                    Button flatButton = (Button)sourceControl;

                    int number = Convert.ToInt32(flatButton.Name.Substring(7));

                    ChangeAddress f = new ChangeAddress(number);
                    f.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Index 0 builds a $ frame, exactly five characters with a three-letter board, which
        /// GetCRC checksums over the four characters after $. Index 1 builds a ( frame. With
        /// nothing selected, SelectedIndex is -1 and nothing is queued.
        /// </summary>
        private void CmdReset_Click(object sender, EventArgs e)
        {
            switch (comboCmd.SelectedIndex)
            {
                case 0:
                    Command = "$" + scheda + "7";
                    break;
                case 1:
                    Command = "(" + scheda + "3ZZ1)";
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs before the menu appears, so the caption names the device whose button was
        /// right-clicked, e.g. Dispositivo N.042 for button 42.
        /// </summary>
        private void contextMenuDevice_Opening(object sender, CancelEventArgs e)
        {
            ContextMenuStrip owner = sender as ContextMenuStrip;

            Control sourceControl = owner.SourceControl;
            Button flatButton = (Button)sourceControl;

            int number = Convert.ToInt32(flatButton.Name.Substring(7));

            MenuCaptionDevice.Text = "Dispositivo N." + number.ToString("000");
        }

        private void outputOnToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripItem menuItem = sender as ToolStripItem;
            if (menuItem != null)
            {
                ContextMenuStrip owner = menuItem.Owner as ContextMenuStrip;
                if (owner != null)
                {
                    Control sourceControl = owner.SourceControl;
                    Button flatButton = (Button)sourceControl;

                    int number = Convert.ToInt32(flatButton.Name.Substring(7));

                    Command = "(" + scheda + "7AYD" + linea + number.ToString("000") + "1)";
                }
            }
        }

        private void outputOffToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripItem menuItem = sender as ToolStripItem;
            if (menuItem != null)
            {
                ContextMenuStrip owner = menuItem.Owner as ContextMenuStrip;
                if (owner != null)
                {
                    Control sourceControl = owner.SourceControl;
                    Button flatButton = (Button)sourceControl;

                    int number = Convert.ToInt32(flatButton.Name.Substring(7));

                    Command = "(" + scheda + "7AND" + linea + number.ToString("000") + "1)";
                }
            }
        }

        /// <summary>
        /// Builds the same frames as the output menu items, with the channel passed in instead of a
        /// fixed digit.
        /// </summary>
        private void SetOutput(int numero, int canale, bool on)
        {
            if (on)
            {
                Command = "(" + scheda + "7AYD" + linea + numero.ToString("000") + canale + ")";
            }
            else
            {
                Command = "(" + scheda + "7AND" + linea + numero.ToString("000") + canale + ")";
            }           
        }

        /// <summary>
        /// Item numbers do not follow channel numbers. For on, items 1, 2, 4 and 3 send channels 1,
        /// 2, 3 and 4; for off, outputOff and items 6, 7 and 5 send channels 1 to 4. Each item's
        /// channel matches its menu text.
        /// </summary>
        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            ToolStripItem menuItem = sender as ToolStripItem;
            if (menuItem != null)
            {
                ContextMenuStrip owner = menuItem.Owner as ContextMenuStrip;
                if (owner != null)
                {
                    Control sourceControl = owner.SourceControl;
                    Button flatButton = (Button)sourceControl;

                    int number = Convert.ToInt32(flatButton.Name.Substring(7));

                    Command = "(" + scheda + "7AYD" + linea + number.ToString("000") + "1)";
                }
            }
        }

        private void toolStripMenuItem2_Click(object sender, EventArgs e)
        {
            ToolStripItem menuItem = sender as ToolStripItem;
            if (menuItem != null)
            {
                ContextMenuStrip owner = menuItem.Owner as ContextMenuStrip;
                if (owner != null)
                {
                    Control sourceControl = owner.SourceControl;
                    Button flatButton = (Button)sourceControl;

                    int number = Convert.ToInt32(flatButton.Name.Substring(7));

                    Command = "(" + scheda + "7AYD" + linea + number.ToString("000") + "2)";
                }
            }
        }

        private void toolStripMenuItem3_Click(object sender, EventArgs e)
        {
            ToolStripItem menuItem = sender as ToolStripItem;
            if (menuItem != null)
            {
                ContextMenuStrip owner = menuItem.Owner as ContextMenuStrip;
                if (owner != null)
                {
                    Control sourceControl = owner.SourceControl;
                    Button flatButton = (Button)sourceControl;

                    int number = Convert.ToInt32(flatButton.Name.Substring(7));

                    Command = "(" + scheda + "7AYD" + linea + number.ToString("000") + "4)";
                }
            }
        }

        private void toolStripMenuItem4_Click(object sender, EventArgs e)
        {
            ToolStripItem menuItem = sender as ToolStripItem;
            if (menuItem != null)
            {
                ContextMenuStrip owner = menuItem.Owner as ContextMenuStrip;
                if (owner != null)
                {
                    Control sourceControl = owner.SourceControl;
                    Button flatButton = (Button)sourceControl;

                    int number = Convert.ToInt32(flatButton.Name.Substring(7));

                    Command = "(" + scheda + "7AYD" + linea + number.ToString("000") + "3)";
                }
            }
        }

        private void toolStripMenuItem5_Click(object sender, EventArgs e)
        {
            ToolStripItem menuItem = sender as ToolStripItem;
            if (menuItem != null)
            {
                ContextMenuStrip owner = menuItem.Owner as ContextMenuStrip;
                if (owner != null)
                {
                    Control sourceControl = owner.SourceControl;
                    Button flatButton = (Button)sourceControl;

                    int number = Convert.ToInt32(flatButton.Name.Substring(7));

                    Command = "(" + scheda + "7AND" + linea + number.ToString("000") + "4)";
                }
            }
        }

        private void toolStripMenuItem6_Click(object sender, EventArgs e)
        {
            ToolStripItem menuItem = sender as ToolStripItem;
            if (menuItem != null)
            {
                ContextMenuStrip owner = menuItem.Owner as ContextMenuStrip;
                if (owner != null)
                {
                    Control sourceControl = owner.SourceControl;
                    Button flatButton = (Button)sourceControl;

                    int number = Convert.ToInt32(flatButton.Name.Substring(7));

                    Command = "(" + scheda + "7AND" + linea + number.ToString("000") + "2)";
                }
            }
        }

        private void toolStripMenuItem7_Click(object sender, EventArgs e)
        {
            ToolStripItem menuItem = sender as ToolStripItem;
            if (menuItem != null)
            {
                ContextMenuStrip owner = menuItem.Owner as ContextMenuStrip;
                if (owner != null)
                {
                    Control sourceControl = owner.SourceControl;
                    Button flatButton = (Button)sourceControl;

                    int number = Convert.ToInt32(flatButton.Name.Substring(7));

                    Command = "(" + scheda + "7AND" + linea + number.ToString("000") + "3)";
                }
            }
        }

        /// <summary>
        /// SerialPort refuses a new PortName while open, so an open port is closed, renamed and
        /// reopened, while a closed one is only renamed.
        /// </summary>
        private void cbSerialPort_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool open = COM.IsOpen;
            if (open) COM.Close(); //Chiudo la porta se è aperta



            COM.PortName = cbSerialPort.SelectedItem.ToString(); //Imposto la porta seriale



            if (open) COM.Open(); //Riapro la porta seriale se era aperta
        }

    }


}
