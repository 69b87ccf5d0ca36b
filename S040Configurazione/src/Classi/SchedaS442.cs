/*
 * Models a board with two LineaS442 lines and a sensor-LED flag, and builds the ordered message
 * lists that write or read its configuration. The messages fall into three blocks, sensors,
 * modules and zones, each framed by start and end markers from ComunicazioneConfigurazione. The
 * board message sits at the head of the sensor block, before the sensor messages of the selected
 * lines. RiceviMessaggioDownload matches a reply to this board and its request, then hands it to
 * RiceviMessaggioDownloadScheda or to the line named by character 8. The board-level code indexes
 * the first two lines, so CreaLinee or the Linee setter must supply them before messages are built
 * or decoded.
 */
using System;
using System.Collections.Generic;

namespace S040Configurazione.Classi
{
    /// <summary>
    /// Runtime serialization stores the private fields declared at the end of the class, so
    /// renaming or retyping them changes the stored form.
    /// </summary>
    [Serializable]
    public class SchedaS442 : Scheda
    {
        /// <summary>
        /// Starts with an empty list of capacity 2 and the LED on; the lines themselves come from
        /// CreaLinee or the setter.
        /// </summary>
        public SchedaS442()
        {
            linee = new List<LineaS442>(2);
            ledSensoriAccesi = true;
        }

        public List<LineaS442> Linee
        {
            get { return linee; }
            set { this.linee = value; }
        }

        public bool LedSensoriAccesi
        {
            get { return ledSensoriAccesi; }
            set { this.ledSensoriAccesi = value; }
        }

        public void CreaLinee()
        {
            LineaS442 l;
            for (int i = 1 ; i <= 2 ; i ++)
            {
                l = new LineaS442();
                l.NumLinea = i;
                l.CreaSMZ();
                linee.Add(l);
            }
        }

        /// <summary>
        /// Replaces the first line with the same NumLinea and stops; a line whose number is not
        /// present is not added.
        /// </summary>
        public void SetLine(LineaS442 linea)
        {
            for (int i = 0; i < linee.Count; i++)
                if (linee[i].NumLinea == linea.NumLinea)
                {
                    linee[i] = linea;
                    return;
                }
        }

        /// <summary>
        /// Matches the number as text, so only the exact decimal string, such as "2", finds a line;
        /// otherwise returns null.
        /// </summary>
        public LineaS442 GetLine(string numLinea)
        {
            foreach(LineaS442 l in Linee)
                if (l.NumLinea.ToString() == numLinea)
                    return l;
            return null;
        }

        public void CreaMessaggiScheda442(ref List<MessRisp> messaggi, bool bLinea1, bool bLinea2, int indiceScheda)
        {
            string app = "";
            //Messaggio di inizio scheda
            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "S", true));

            app = "(" + NomeScheda + "DPBI" + ((char)(48 + indiceScheda));
            if (LedSensoriAccesi)
                app += "1";
            else
                app += "0";
            if (Linee[0].Abilitata)
                app += "1";
            else
                app += "0";
            if (Linee[1].Abilitata)
                app += "1";
            else
                app += "0";
            app += ")";
            MessRisp m = new MessRisp();
            m.Messaggio = app;
            // The expected echo is identical apart from DPB becoming DVB.
            m.Risposta = m.Messaggio.Replace("DPB", "DVB");
            messaggi.Add(m);
            //Caricamento sensori
            foreach(LineaS442 l in Linee)
                if ((l.NumLinea == 1 && bLinea1 == true) || (l.NumLinea == 2 && bLinea2 == true))
                {
                    l.CreaMessaggiUploadSensori(NomeScheda, ref messaggi);
                }
            //Messaggio di fine scheda
            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "S", false));

            //Messaggio di inizio moduli
            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "M", true));
            //Caricamento moduli
            foreach (LineaS442 l in Linee)
                if ((l.NumLinea == 1 && bLinea1 == true) || (l.NumLinea == 2 && bLinea2 == true))
                {
                    l.CreaMessaggiUploadModuli(NomeScheda, ref messaggi);
                }
            //Messaggio di fine moduli
            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "M", false));

            //Messaggio di inizio zone
            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "Z", true));
            //Caricamento zone
            foreach (LineaS442 l in Linee)
                if ((l.NumLinea == 1 && bLinea1 == true) || (l.NumLinea == 2 && bLinea2 == true))
                {
                    l.CreaMessaggiUploadZone(NomeScheda, ref messaggi);
                }
            //Messaggio di fine zone
            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "Z", false));
        }

        /// <summary>
        /// Same block order as the upload, but the board request "(" + code + "DQBI)" has no fixed
        /// echo, and each selected line adds its own read requests instead of settings.
        /// </summary>
        public void CreaMessaggiScheda442Download(ref List<MessRisp> messaggi, bool bLinea1, bool bLinea2, int indiceScheda)
        {
            string app = "";
            //Messaggio di inizio scheda
            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "S", true));

            app = "(" + NomeScheda + "DQBI)";
            MessRisp m = new MessRisp();
            m.Messaggio = app;
            m.Risposta = "";
            messaggi.Add(m);
            //Caricamento sensori
            foreach (LineaS442 l in Linee)
                if ((l.NumLinea == 1 && bLinea1 == true) || (l.NumLinea == 2 && bLinea2 == true))
                {
                    l.CreaMessaggiDownloadSensori(NomeScheda, ref messaggi);
                }
            //Messaggio di fine scheda
            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "S", false));

            //Messaggio di inizio moduli
            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "M", true));
            //Caricamento moduli
            foreach (LineaS442 l in Linee)
                if ((l.NumLinea == 1 && bLinea1 == true) || (l.NumLinea == 2 && bLinea2 == true))
                {
                    l.CreaMessaggiDownloadModuli(NomeScheda, ref messaggi);
                }
            //Messaggio di fine moduli
            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "M", false));

            //Messaggio di inizio zone
            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "Z", true));
            //Caricamento zone
            foreach (LineaS442 l in Linee)
                if ((l.NumLinea == 1 && bLinea1 == true) || (l.NumLinea == 2 && bLinea2 == true))
                {
                    l.CreaMessaggiDownloadZone(NomeScheda, ref messaggi);
                }
            //Messaggio di fine zone
            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "Z", false));
        }

        /// <summary>
        /// Checks the '(' and the three-character board code, then that characters 4-7 match the
        /// request with DQB turned into DVB. For example, a request with "DQBI" expects "DVBI".
        /// A reply shorter than 9 characters, or a board reply shorter than 13, is rejected.
        /// </summary>
        public bool RiceviMessaggioDownload(MessRisp ms, string msgRicevuto)
        {
            //Controllo che la stringa ricevuta sia per questa scheda
            char[] app = msgRicevuto.ToCharArray();
            // The length check covers every character read by index up to 8 in this method.
            if (app.Length < 9 || app[0] != '(')
                return false;
            string codScheda = app[1].ToString() + app[2].ToString() + app[3].ToString();
            if (codScheda != NomeScheda)
                return false;

            if (msgRicevuto.Substring(4, 4) == ms.Messaggio.Substring(4, 4).Replace("DQB", "DVB"))
            {
                //Controllo se i messaggi si riferiscono per una scheda o una linea
                //Messaggio per la scheda
                if (app[7] == 'I')
                {
                    //Decodifico messaggio per scheda
                    if (!RiceviMessaggioDownloadScheda(msgRicevuto))
                        return false;
                }
                else
                {
                    //Messaggio per la linea
                    int numLinea = ((int)app[8]) - 48;
                    // The line digit must equal character 8 of the request, so a reply is decoded
                    // only by the line that was asked; line n is held at position n - 1.
                    if (numLinea >= 0 && numLinea <= 2 && ms.Messaggio.ToCharArray()[8] == app[8])
                    {
                        if (linee[numLinea - 1].RiceviMessaggioDownload(ms, msgRicevuto) == false)
                            return false;
                    }
                    else
                        return false;
                }
            }
            else
                return false;
                        
            return true;
        }
        
        /// <summary>
        /// Checks the closing ')' at 12 before touching any field, so a rejected reply leaves the
        /// LED and line flags unchanged; a '1' at 9, 10 or 11 switches the matching value on, and
        /// any other character switches it off.
        /// </summary>
        public bool RiceviMessaggioDownloadScheda(string msgRicevuto)
        {
            char[] app = msgRicevuto.ToCharArray();
            if (app.Length < 13 || app[12] != ')')
                return false;
            //Segnalazione di sensore in allarme
            if (app[9] == '1')
                ledSensoriAccesi = true;
            else
                ledSensoriAccesi = false;
            
            if (app[10] == '1')
                linee[0].Abilitata = true;
            else
                linee[0].Abilitata = false;

            if (app[11] == '1')
                linee[1].Abilitata = true;
            else
                linee[1].Abilitata = false;

            return true;
        }
        
        /// <summary>
        /// Must hold at least two lines for the board message and the board reply to work.
        /// </summary>
        private List<LineaS442> linee;
        /// <summary>
        /// '1' means on both when sent in the board message and when read back.
        /// </summary>
        private bool ledSensoriAccesi;
    }
}
