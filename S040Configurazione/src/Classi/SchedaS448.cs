using System.Collections.Generic;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Drawing.Printing;
using System.Security;


namespace S040Configurazione.Classi
{
    [Serializable]
    public class LineaS448
    {
        private bool abilitata;
        private int numLinea;
        private TipoLinea tLinea;
        private string titolazione;



        #region PROPRIETA'

        public int NumLinea
        {
            get { return numLinea; }
            set { numLinea = value; }
        }

        public bool Abilitata
        {
            get { return abilitata; }
            set { abilitata = value; }
        }

        public TipoLinea TLinea
        {
            get { return tLinea; }
            set { tLinea = value; }
        }

        public string Titolazione
        {
            get { return titolazione; }
            set { titolazione = value; }
        }

        #endregion


        #region METODI


        public LineaS448()
        {
            numLinea = 0;
            abilitata = false;
            tLinea = TipoLinea.NA;
            titolazione = "";
        }


        /// <summary>
        /// Builds a line frame: '(', board name (1-3), DPBL (4-7), line digit (8), type code (9),
        /// enable flag (10), 21-character title (11-31), '0' (32), ')' (33).
        /// </summary>
        public MessRisp CreaMessaggioUpload(string nomeScheda)
        {
            MessRisp m = new MessRisp();

            m.Messaggio = "(" + nomeScheda + "DPBL" + (char)(48 + numLinea);
            int temp;

            // NA and NonUtilizzata both go out as 0, so NA reads back as NonUtilizzata.
            switch (tLinea)
            {
                case TipoLinea.NA:
                    temp = 0;
                    break;
                case TipoLinea.SingoloConsenso:
                    temp = 2;
                    break;
                case TipoLinea.DoppioConsenso:
                    temp = 3;
                    break;
                case TipoLinea.Tecnologica:
                    temp = 5;
                    break;
                case TipoLinea.NonUtilizzata:
                    temp = 0;
                    break;
                default: temp = 0;
                    break;
             
            } 

            m.Messaggio += (char)(48 + temp);

            // The flag is inverted: '0' means enabled, '1' disabled.
            if (abilitata == true)
                m.Messaggio += "0";
            else
                m.Messaggio += "1";

            m.Messaggio += titolazione.PadRight(21, ' ');
            // Expected reply: the first four characters, then DVB in place of DPB, and the closing
            // "0)" turned into "*)".
            m.Messaggio += "0)";

            //schede in ritorno
            m.Risposta = m.Messaggio.Substring(0, 4) + "DVB" + m.Messaggio.Substring(7).Replace("0)", "*)");

            return m;
        }


        /// <summary>
        /// The query frame holds only the DQBL header, the line digit and ')'; Risposta is left
        /// empty, and the reply is checked by SchedaS448.RiceviMessaggioDownload.
        /// </summary>
        public MessRisp CreaMessaggioDownload(string nomeScheda)
        {
            string m = "(" + nomeScheda + "DQBL" + (char)(48 + numLinea) + ")";

            MessRisp ms = new MessRisp();
            ms.Messaggio = m;

            //si aspetta stesso messaggio in ritorno ma da alcune risposte
            ms.Risposta = "";

            return ms;
        }


        /// <summary>
        /// Reads the layout that CreaMessaggioUpload writes; any exception, such as a reply too
        /// short for the indexes read, returns false, and fields already set stay changed.
        /// </summary>
        public bool RiceviMessaggioDownload(string msgRicevuto)
        {
            try
            {
                char[] ric = msgRicevuto.ToCharArray();

                int temp = ric[8] - 48;
                //verifico se la linea corrisponde al messaggio ricevuto
                if (numLinea != temp)
                    return false;

                //tipologia linea
                switch (ric[9])
                {
                    case '0': 
                        tLinea = TipoLinea.NonUtilizzata;
                        break;
                    case '2':
                        tLinea = TipoLinea.SingoloConsenso;
                        break;
                    case '3':
                        tLinea = TipoLinea.DoppioConsenso;
                        break;
                    case '5':
                        tLinea = TipoLinea.Tecnologica;
                        break;
                    default:
                        tLinea=TipoLinea.NA;
                        break;
                }

                //abilitata
                if (ric[10] == '0')
                    abilitata = true;
                else
                    abilitata = false;

                //titolazione 
                temp = 11;
                titolazione = "";
                // Copies indexes 11 to 31, which is 21 characters, so the title keeps its padding
                // spaces.
                for (; temp < 32; temp++)
                    titolazione += ric[temp].ToString();

                // Index 32 carries '*' in the reply and is not checked; only the closing ')' at 33
                // is.
                if (ric[33] != ')')
                    return false;
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }


        #endregion

    }



    [Serializable]
    public class SchedaS448 : Scheda
    {
        private List<LineaS448> linee;

        #region PROPRIETA'

        public List<LineaS448> Linee
        {
            get { return linee; }
            set { linee = value; }
        }
        #endregion


        #region METODI
        public SchedaS448()
        {
            // This sets capacity 8 only; the list stays empty until CreaLinee runs.
            linee = new List<LineaS448>(8);
        }

        public void CreaLinee()
        {
            LineaS448 l;

            for (int i = 1; i <= 8; i++)
            {
                l = new LineaS448();
                l.NumLinea = i;

                linee.Add(l);
            }

        }

        /// <summary>
        /// Linear search by NumLinea, returning null when no line has that number.
        /// </summary>
        public LineaS448 GetLineFromNum(int numLinea)
        {
            foreach (LineaS448 l in linee)
            {
                if (l.NumLinea == numLinea)
                    return l;
            }

            return null;
        }


        public void CreaMessaggiScheda(ref List<MessRisp> messaggi)
        {
            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "L", true));

            foreach (LineaS448 l in Linee)
            {
                messaggi.Add(l.CreaMessaggioUpload(NomeScheda));
            }
            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "L", false));
        }

        public void CreaMessaggiSchedaDownload(ref List<MessRisp> messaggi)
        {
            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "L", true));

            foreach (LineaS448 l in Linee)
            {
                messaggi.Add(l.CreaMessaggioDownload(NomeScheda));
            }
            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "L", false));
        }

        /// <summary>
        /// Accepts a reply only if it meets all of these: at least 9 characters long, opens with
        /// '(', names this board in 1-3, has type DVBL, and carries at index 8 the same line digit
        /// as the request. For example, '6' goes to linee[5].
        /// </summary>
        public bool RiceviMessaggioDownload(MessRisp ms, string msgRicevuto)
        {
            char[] ric = msgRicevuto.ToCharArray();

            //verifico che inizi con (
            if (ric.Length < 9 || ric[0] != '(')
                return false;

            //verifico che la scheda sia quella corretta
            string schedaRic = ric[1] + ric[2].ToString() + ric[3];
            if (schedaRic != NomeScheda)
                return false;

            //verifico la tipologia del messaggio
            if (msgRicevuto.Substring(4, 4) == "DVBL")
            {
                //verifico che ms.messaggio[8] corrisponda all'indice del mess ricevuto
                int numLinea = ric[8] - 48;
                if (numLinea >= 0 && numLinea <= 8 &&
                    ms.Messaggio.ToCharArray()[8] == ric[8])
                {
                    if (linee[numLinea - 1].RiceviMessaggioDownload(msgRicevuto) == false)
                        return false;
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


            return true;
        }
        #endregion
    }
}
