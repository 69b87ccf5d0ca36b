/*
 * Drives the panel's Viewer form without opening a serial port, reaching its private members
 * through reflection. NuovoViewer resets Viewer's static line, block and card, then runs the
 * set-up steps in order. The tests feed frames to DecodeResponse or click buttons and menu items,
 * then read the static Command property together with its CRC. Modal dialogs are handled by a
 * timer that finds the open form, acts on it and closes it. The last test calls the port-side
 * methods from another thread.
 */
using System;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Pannello;
using Xunit;

namespace Tests
{
    /// <summary>
    /// I lavori del pannello, dal Viewer come lo costruisce il programma, dopo il controllo di
    /// attivazione: qui si esegue ciò che Form1_Load esegue dopo quel controllo, senza aprire la porta.
    /// </summary>
    public class PannelloTest
    {
        /// <summary>
        /// These flags include non-public and static members, so private fields and the static
        /// Command property can be reached.
        /// </summary>
        const BindingFlags Tutti = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        static T Campo<T>(object o, string nome)
        {
            return (T)o.GetType().GetField(nome, Tutti).GetValue(o);
        }

        static object Chiama(object o, string nome, params object[] argomenti)
        {
            // Only the name and argument count are matched, not the parameter types.
            return o.GetType().GetMethods(Tutti).First(m => m.Name == nome && m.GetParameters().Length == argomenti.Length).Invoke(o, argomenti);
        }

        static string Comando
        {
            // Command is static, so it is read with a null target.
            get { return (string)typeof(Viewer).GetProperty("Command", Tutti).GetValue(null); }
        }

        /// <summary>La trama che SendRequest scriverebbe sulla porta: il comando in coda con il suo CRC.</summary>
        static string TramaInCoda
        {
            get { return Comando + Viewer.GetCRC(Comando); }
        }

        static Viewer NuovoViewer()
        {
            Viewer.linea = 1;
            Viewer.numero = 0;
            Viewer.scheda = "mba";
            Viewer v = new Viewer();
            Chiama(v, "InizializeForm");
            Chiama(v, "BuildPannello");
            Chiama(v, "InizializeDispositivi");
            return v;
        }

        static Button Bottone(Viewer v, int numero)
        {
            // Find with false searches only the form's direct children.
            return (Button)v.Controls.Find("CmdFlat" + numero, false)[0];
        }

        /// <summary>Il clic su un bottone: il Viewer non è mostrato, quindi PerformClick non lo farebbe.</summary>
        static void Clic(Button b)
        {
            Chiama(b, "OnClick", EventArgs.Empty);
        }

        /// <summary>Apre un dialogo modale e, dal suo ciclo di messaggi, esegue azione sul form aperto.</summary>
        static void ConDialogo<T>(Action apri, Action<T> azione) where T : Form
        {
            // The timer starts before apri because apri blocks while the dialog is modal. The
            // timer's Tick runs inside the dialog's message loop, checking every 100 ms until the
            // form appears. It then stops the timer, runs azione and closes the form, which lets
            // apri return.
            Timer t = new Timer { Interval = 100 };
            t.Tick += (s, e) =>
            {
                T f = Application.OpenForms.OfType<T>().FirstOrDefault();
                if (f == null) return;
                t.Stop();
                azione(f);
                f.Close();
            };
            t.Start();
            apri();
        }

        static string Stato(int blocco, string stati)
        {
            // State letters are padded to 50 with 'O'. For example, block 0 with "AFNC" sets
            // devices 1 to 4 and leaves 5 to 50 at 'O', which shows as "none".
            string s = "(mba99QD1" + blocco + stati.PadRight(50, 'O') + ")";
            return s + Viewer.GetCRC(s);
        }

        [Fact]
        public void IlCrcSeguiLeDueRegoleDelProtocollo()
        {
            // A frame starting with '(' gets a two-character CRC and a '$' frame gets one
            // character.
            Assert.Equal("<6", Viewer.GetCRC("(mba3ZZ1)"));
            Assert.Equal("<", Viewer.GetCRC("$mba7"));
        }

        [Fact]
        public void LoStatoColoraIBottoniEPassaAlBloccoSeguente()
        {
            Viewer v = NuovoViewer();
            Assert.True((bool)Chiama(v, "DecodeResponse", Stato(0, "AFNC")));

            ToolTip tip = Campo<ToolTip>(v, "cmdTooltip");
            Assert.Equal("N°1\nnormal", Bottone(v, 1).Text);
            Assert.Equal(Color.Green, Bottone(v, 1).BackColor);
            Assert.Equal("N°2\nalarm", Bottone(v, 2).Text);
            Assert.Equal(Color.Red, Bottone(v, 2).BackColor);
            Assert.Equal(Color.HotPink, Bottone(v, 3).BackColor);
            Assert.Equal("dispositivo escluso", tip.GetToolTip(Bottone(v, 3)));
            Assert.Equal("indirizzo duplicato", tip.GetToolTip(Bottone(v, 4)));
            Assert.Equal("N°5\nnone", Bottone(v, 5).Text);
            // Decoding a block moves the static block counter on by one.
            Assert.Equal(1, Viewer.numero);

            // il blocco 4 (201-250) riporta il polling al blocco 0
            Viewer.numero = 4;
            Chiama(v, "DecodeResponse", Stato(4, "F"));
            // Block 4 covers devices 201 to 250, so its first letter colours button 201.
            Assert.Equal(Color.Red, Bottone(v, 201).BackColor);
            Assert.Equal(0, Viewer.numero);
        }

        [Fact]
        public void UnaTramaDiAltraLunghezzaVieneScartata()
        {
            Viewer v = NuovoViewer();
            // Cutting the frame to 62 characters makes DecodeResponse return true while changing
            // no button, no counter and opening no dialog.
            Assert.True((bool)Chiama(v, "DecodeResponse", Stato(0, "F").Substring(0, 62)));
            Assert.Equal("N°1", Bottone(v, 1).Text);
            Assert.Equal(0, Viewer.numero);
            Assert.Empty(Application.OpenForms.OfType<WindowBox>());
        }

        [Fact]
        public void IlRecordDelDispositivoApreWindowBox()
        {
            Viewer v = NuovoViewer();
            Clic(Bottone(v, 5));
            // Clicking device 5 queues a read of its record for the current card and line.
            Assert.Equal("(mbaDQBD1005)97", TramaInCoda);

            string record = "(mbaDVBD1005q03" + new string('0', 23) + "1" + "SIRENA CORRIDOIO     " + "0)";
            record += Viewer.GetCRC(record);
            // The reply to that read is built to exactly 64 characters, CRC included.
            Assert.Equal(64, record.Length);
            ConDialogo<WindowBox>(() => Chiama(v, "DecodeResponse", record), w =>
            {
                Assert.Equal("1", Campo<TextBox>(w, "txtLinea").Text);
                Assert.Equal("5", Campo<TextBox>(w, "txtNumero").Text);
                Assert.Equal("03", Campo<TextBox>(w, "txtZona").Text);
                Assert.Equal("SIRENA CORRIDOIO     ", Campo<TextBox>(w, "txtTitolazione").Text);
                Assert.Equal("DF51-WSOU (WSOU)", Campo<TextBox>(w, "txtTipo").Lines[0]);
                Assert.Equal("escluso", Campo<Label>(w, "lblStato").Text);
                Assert.NotNull(Campo<PictureBox>(w, "picDevice").Image);
            });
        }

        [Fact]
        public void IComandiDelMenuMettonoInCodaLaLoroTrama()
        {
            Viewer v = NuovoViewer();
            ContextMenuStrip menu = Campo<ContextMenuStrip>(v, "contextMenuDevice");
            // il menu si apre sul bottone 5 (Mono lo ricorda in source_control)
            typeof(ContextMenuStrip).GetField("source_control", Tutti).SetValue(menu, Bottone(v, 5));
            // Each menu click returns the frame it left queued.
            Func<string, string> clic = testo =>
            {
                menu.Items.OfType<ToolStripMenuItem>().First(i => i.Text == testo).PerformClick();
                return TramaInCoda;
            };

            // LED and output commands differ only in Y or N and the last digit: 0 for the LED, 1
            // to 4 for the outputs.
            Assert.Equal("(mba7AYD10050)" + Viewer.GetCRC("(mba7AYD10050)"), clic("Led On"));
            Assert.Equal("(mba7AND10050)" + Viewer.GetCRC("(mba7AND10050)"), clic("Led Off"));
            for (int k = 1; k <= 4; k++)
            {
                string on = "(mba7AYD1005" + k + ")", off = "(mba7AND1005" + k + ")";
                Assert.Equal(on + Viewer.GetCRC(on), clic("Uscita " + k + " On"));
                Assert.Equal(off + Viewer.GetCRC(off), clic("Uscita " + k + " Off"));
            }

            ConDialogo<ChangeAddress>(() => clic("Cambia indirizzo"), f =>
            {
                Campo<NumericUpDown>(f, "numNuovoIndirizzo").Value = 12;
                Clic(Campo<Button>(f, "cmdOk"));
            });
            // The new address of 12 is queued as three digits after the device key.
            Assert.Equal("(mbaID1005012)45", TramaInCoda);

            // Annulla non mette nulla in coda
            Chiama(v, "SendRequest", 7);
            ConDialogo<ChangeAddress>(() => clic("Cambia indirizzo"), f => Clic(Campo<Button>(f, "cmdAnnulla")));
            Assert.Equal("(mbaDQBD1007)", Comando);
        }

        [Fact]
        public void SendCmdMetteInCodaResetEDefault()
        {
            Viewer v = NuovoViewer();
            ComboBox combo = Campo<ComboBox>(v, "comboCmd");
            Button invia = Campo<Button>(v, "CmdReset");
            // Index 0 of the command list queues a '$' frame and index 1 a '(' frame, each with
            // its own CRC.
            combo.SelectedIndex = 0;
            Clic(invia);
            Assert.Equal("$mba7<", TramaInCoda);
            combo.SelectedIndex = 1;
            Clic(invia);
            Assert.Equal("(mba3ZZ1)<6", TramaInCoda);
        }

        [Fact]
        public void LineaESchedaCambianoLeTrameSeguenti()
        {
            Viewer v = NuovoViewer();
            Campo<RadioButton>(v, "rbLinea2").Checked = true;
            Campo<ComboBox>(v, "cbScheda").SelectedIndex = 1;
            Assert.Equal(2, Viewer.linea);
            Assert.Equal("mbb", Viewer.scheda);
            Clic(Bottone(v, 5));
            // The line and card chosen on the form change the static values used by the next
            // request.
            Assert.Equal("(mbbDQBD2005)", Comando);
        }

        [Fact]
        public void UnaPortaMancanteLasciaSpentoEIThreadDellaPortaNonAspettanoLaUI()
        {
            Viewer v = NuovoViewer();
            SerialPort com = Campo<SerialPort>(v, "COM");
            com.PortName = "/dev/ttyNessuna";
            // Opening a port that does not exist fails, and the form puts the switch back to Off
            // with the port closed.
            Campo<RadioButton>(v, "rbOn").Checked = true;
            Assert.True(Campo<RadioButton>(v, "rbOff").Checked);
            Assert.False(com.IsOpen);

            // dal thread del timer o della seriale: nessuna attesa della UI, che in COM.Close
            // aspetterebbe la seriale, e nessun controllo toccato fuori dal suo thread
            foreach (Control c in new Control[] { v, Campo<PictureBox>(v, "picRun"), Campo<Label>(v, "txtMonitor"), Bottone(v, 1) })
                Chiama(c, "CreateHandle");
            bool verifica = Control.CheckForIllegalCrossThreadCalls;
            // With cross-thread checking on, any direct access to a control from the worker thread
            // throws, and that exception ends up in errore.
            Control.CheckForIllegalCrossThreadCalls = true;
            try
            {
                Exception errore = null;
                System.Threading.Thread t = new System.Threading.Thread(() =>
                {
                    try
                    {
                        Chiama(v, "GoRun", 1);
                        Chiama(v, "SetMonitor", "(mba99QD10)");
                        Chiama(v, "SetValue", 1, 'F');
                    }
                    catch (Exception ex)
                    {
                        errore = ex;
                    }
                });
                t.Start();
                // Join waits at most 3 seconds and fails if a call waits for the UI thread, which
                // is blocked right here in Join.
                Assert.True(t.Join(3000));
                Assert.Null(errore);
                // DoEvents runs the work posted to the UI thread, after which the label, the
                // button colour and the run picture show the results.
                Application.DoEvents();
                Assert.Equal("(mba99QD10)", Campo<Label>(v, "txtMonitor").Text);
                Assert.Equal(Color.Red, Bottone(v, 1).BackColor);
                Assert.NotNull(Campo<PictureBox>(v, "picRun").Image);
            }
            finally
            {
                // The static check setting is put back so later tests run with the previous value.
                Control.CheckForIllegalCrossThreadCalls = verifica;
            }
        }
    }
}
