/*
 * Models a board with two LineaS441 lines and a device-LED flag, and builds the ordered message
 * lists that write or read its configuration. CreaMessaggiScheda441 and
 * CreaMessaggiScheda441Download emit a board message, then device messages, then zone messages for
 * the selected lines, with the device and zone blocks each framed by start and end markers from
 * ComunicazioneConfigurazione. RiceviMessaggioDownload checks that a reply belongs to this board
 * and to the request it answers. It then routes the reply to RiceviMessaggioDownloadScheda or to
 * the line named by character 8. The board-level code indexes linee[0] and linee[1], so CreaLinee
 * or the Linee setter must supply two lines first.
 */
using System;
using System.Collections.Generic;

namespace S040Configurazione.Classi
{
    [Serializable()]
    public class SchedaS441 : Scheda
    {
        /// <summary>
        /// Sent and read as '1' for on and '0' for off.
        /// </summary>
        private bool ledDispositiviAccesi;
        /// <summary>
        /// The capacity of 2 given in the constructor only reserves space; the list stays empty
        /// until CreaLinee or the setter fills it.
        /// </summary>
        private List<LineaS441> linee;
        public SchedaS441()
        {
            linee = new List<LineaS441>(2);
            ledDispositiviAccesi = true;
        }

        public List<LineaS441> Linee
        {
            get
            {
                return linee;
            }
            set
            {
                linee = value;
            }
        }
        public bool LedDispositiviAccesi
        {
            get
            {
                return ledDispositiviAccesi;
            }
            set
            {
                ledDispositiviAccesi = value;
            }
        }
        /// <summary>
        /// Adds lines numbered 1 and 2, each prepared by CreaSMZ; calling it again appends two more
        /// lines.
        /// </summary>
        public void CreaLinee()
        {
            for (int i = 1; i <= 2; i++)
            {
                LineaS441 linea = new LineaS441();
                linea.NumLinea = i;
                linea.CreaSMZ();
                linee.Add(linea);
            }
        }
        /// <summary>
        /// Replaces the first line with the same NumLinea; when none matches, the list is left
        /// unchanged.
        /// </summary>
        public void SetLine(LineaS441 linea)
        {
            for (int i = 0; i < linee.Count; i++)
            {
                if (linee[i].NumLinea == linea.NumLinea)
                {
                    linee[i] = linea;
                    break;
                }
            }
        }
        public LineaS441 GetLine(string numLinea)
        {
            foreach (LineaS441 l in Linee)
            {
                if (l.NumLinea.ToString() == numLinea)
                {
                    return l;
                }
            }
            return null;
        }
        /// <summary>
        /// Order: device-block start marker, board message, device messages of each selected line,
        /// device-block end, zone-block start, zone messages, zone-block end. A line is selected
        /// only when its NumLinea is 1 with bLinea1 set, or 2 with bLinea2 set.
        /// </summary>
        public void CreaMessaggiScheda441(ref List<MessRisp> messaggi, bool bLinea1, bool bLinea2, int indiceScheda)
        {
            string msg = "";

            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "D", true));

            // indiceScheda becomes '0' plus the index, so only 0–9 give a digit. The resulting
            // layout is '(' at 0, board code 1–3, "DPBI" 4–7, index 8, LED 9, line flags 10 and 11
            // and ')' at 12, which RiceviMessaggioDownloadScheda reads back.
            msg = "(" + NomeScheda + "DPBI" + (char)(((int)'0') + indiceScheda);

            if (ledDispositiviAccesi)
            {
                msg += "1";
            }
            else
            {
                msg += "0";
            }
            if (linee[0].Abilitata)
            {
                msg += "1";
            }
            else
            {
                msg += "0";
            }
            if (linee[1].Abilitata)
            {
                msg += "1";
            }
            else
            {
                msg += "0";
            }
            msg += ")";

            MessRisp messaggio = new MessRisp();
            messaggio.Messaggio = msg;
            // The board is expected to send the same string back with DPB turned into DVB.
            messaggio.Risposta = messaggio.Messaggio.Replace("DPB", "DVB");

            messaggi.Add(messaggio);

            foreach (LineaS441 l in linee)
            {
                if ((l.NumLinea == 1 && bLinea1 != false) || (l.NumLinea == 2 && bLinea2 != false))
                {
                    l.CreaMessaggiUploadDispositivi(NomeScheda, ref messaggi);
                }
            }

            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "D", false));
            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "Z", true));

            foreach (LineaS441 l in linee)
            {
                if ((l.NumLinea == 1 && bLinea1 != false) || (l.NumLinea == 2 && bLinea2 != false))
                {
                    l.CreaMessaggiUploadZone(NomeScheda, ref messaggi);
                }
            }

            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "Z", false));
        }
        /// <summary>
        /// Unlike the upload, the board read request "(" + code + "DQBI)" comes before the
        /// device-block start marker and has no fixed echo; each selected line then adds its own
        /// read requests.
        /// </summary>
        public void CreaMessaggiScheda441Download(ref List<MessRisp> messaggi, bool bLinea1, bool bLinea2, int indiceScheda)
        {
            string msg = "";

            msg = "(" + NomeScheda + "DQBI" + ")";

            MessRisp messaggio = new MessRisp();
            messaggio.Messaggio = msg;
            messaggio.Risposta = "";

            messaggi.Add(messaggio);

            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "D", true));

            foreach (LineaS441 l in linee)
            {
                if ((l.NumLinea == 1 && bLinea1 != false) || (l.NumLinea == 2 && bLinea2 != false))
                {
                    l.CreaMessaggiDownloadDispositivi(NomeScheda, ref messaggi);
                }
            }

            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "D", false));
            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "Z", true));

            foreach (LineaS441 l in linee)
            {
                if ((l.NumLinea == 1 && bLinea1 != false) || (l.NumLinea == 2 && bLinea2 != false))
                {
                    l.CreaMessaggiDownloadZone(NomeScheda, ref messaggi);
                }
            }

            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "Z", false));
        }
        /// <summary>
        /// Rejects a reply that lacks '(' at 0, carries a different board code at 1–3, or whose
        /// characters 4–7 differ from the request's with DQB changed to DVB; a request with "DQBI"
        /// needs a reply with "DVBI". An 'I' at index 7 marks a board reply. Otherwise character 8
        /// must equal the request's and picks the line at position linea - 1.
        /// </summary>
        public bool RiceviMessaggioDownload(MessRisp ms, string msgRicevuto)
        {
            char[] car = msgRicevuto.ToCharArray();
            if (car[0] != ('('))
                return false;

            string nomeSchedaOrig = "" + car[1] + car[2] + car[3];
            if (nomeSchedaOrig != NomeScheda)
                return false;

            if (msgRicevuto.Substring(4, 4) == ms.Messaggio.Substring(4, 4).Replace("DQB", "DVB"))
            {
                if (car[7] == 'I')
                {
                    if (RiceviMessaggioDownloadScheda(msgRicevuto) == false)
                    {
                        return false;
                    }
                }
                else
                {
                    int linea = car[8] - '0';
                    if (linea >= 0 && linea <= 2)
                    {
                        char[] carIndirizzo = ms.Messaggio.ToCharArray();
                        if (carIndirizzo[8] == car[8])
                        {
                            if (linee[linea - 1].RiceviMessaggioDownload(ms, msgRicevuto) == false)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            else
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads the LED and both line flags from indices 9–11, with '1' meaning on, and only
        /// afterwards checks ')' at 12, so a false result still leaves the three values set.
        /// </summary>
        public bool RiceviMessaggioDownloadScheda(string msgRicevuto)
        {
            char[] car = msgRicevuto.ToCharArray();
            if (car[9] == '1')
            {
                ledDispositiviAccesi = true;
            }
            else
            {
                ledDispositiviAccesi = false;
            }
            if (car[10] == '1')
            {
                linee[0].Abilitata = true;
            }
            else
            {
                linee[0].Abilitata = false;
            }
            if (car[11] == '1')
            {
                linee[1].Abilitata = true;
            }
            else
            {
                linee[1].Abilitata = false;
            }
            if (car[12] != ')')
            {
                return false;
            }
            return true;
        }
    }
}
