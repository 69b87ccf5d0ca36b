/*
 * Models a board of eight numbered channels and converts them to and from the board's channel
 * frames. Each channel has an enable flag, a warm-up delay, preallarm and alarm thresholds and a
 * 21-character title. SchedaS500 owns the CanaleS500 list filled by CreaCanali. Its builders wrap
 * each channel's upload or query frame between section "C" start and end markers. Its receiver
 * checks a reply's header and channel digit against the request before the channel at that
 * position parses the rest.
 */
using System.Collections.Generic;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Drawing.Printing;
using System.Security;


namespace S040Configurazione.Classi
{
    [Serializable]
    public class CanaleS500
    {
        private bool abilitato;

        public bool Abilitato
        {
            get { return abilitato; }
            set { abilitato = value; }
        }
        private int numCanale;

        public int NumCanale
        {
            get { return numCanale; }
            set { numCanale = value; }
        }
        private string titolazione;

        public string Titolazione
        {
            get { return titolazione; }
            set { titolazione = value; }
        }
        private int ritardoWarmup;

        public int RitardoWarmup
        {
            get { return ritardoWarmup; }
            set { ritardoWarmup = value; }
        }
        private TipoSoglia tipoValoreSoglia;

        public TipoSoglia TipoValoreSoglia
        {
            get { return tipoValoreSoglia; }
            set { tipoValoreSoglia = value; }
        }
        private double sogliaPreallarme;

        public double SogliaPreallarme
        {
            get { return sogliaPreallarme; }
            set { sogliaPreallarme = value; }
        }
        private double sogliaAllarme;

        public double SogliaAllarme
        {
            get { return sogliaAllarme; }
            set { sogliaAllarme = value; }
        }


        /// <summary>
        /// Defaults: enabled, warm-up 120, percentage thresholds 8.8 and 13.6, which upload as
        /// "120", "088" and "136".
        /// </summary>
        public CanaleS500()
        {
            numCanale = 0;
            abilitato = true;
            ritardoWarmup = 120;
            tipoValoreSoglia = TipoSoglia.Percentuale;
            sogliaPreallarme = 8.8;
            sogliaAllarme = 13.6;
            titolazione = "";
        }

        /// <summary>
        /// Frame layout: '(', board name (1-3), DPBC (4-7), channel digit (8), enable flag (9, '0'
        /// = enabled), warm-up (10-12), preallarm (13-15), alarm (16-18), 21-character title
        /// (19-39), ')' (40).
        /// </summary>
        public MessRisp CreaMessaggioUpload(string nomeScheda)
        {
            MessRisp m = new MessRisp();

            //DPB 
            m.Messaggio = "(" + nomeScheda + "DPBC" + (char)(48 + numCanale);

            if (abilitato == true)
                m.Messaggio += "0";
            else
                m.Messaggio += "1";

            // Three digits with leading zeros, e.g. 45 → "045".
            m.Messaggio += ritardoWarmup.ToString("000");

            if (tipoValoreSoglia == TipoSoglia.Percentuale)
            {
                // Percent thresholds go out in tenths, rounded to a whole number by the format:
                // 8.8 → 88 → "088".
                m.Messaggio += (sogliaPreallarme * 10).ToString("000");
                m.Messaggio += (sogliaAllarme * 10).ToString("000");
            }
            else
            //tipo di valore = corrente
            {
                // Current thresholds are scaled by value / 6.25 * 10 + 4, e.g. 12.5 → 2 * 10 + 4 =
                // 24 → "024".
                m.Messaggio += (sogliaPreallarme / 6.25 * 10 + 4).ToString("000");
                m.Messaggio += (sogliaAllarme / 6.25 * 10 + 4).ToString("000");
            }
            m.Messaggio += titolazione.PadRight(21, ' ');
            // The expected reply built next has DVB in place of DPB in the header.
            m.Messaggio += ")";

            //schede in ritorno
            m.Risposta = m.Messaggio.Substring(0, 4) + "DVB" + m.Messaggio.Substring(7).Replace("0)", "*)");

            return m;
        }





        /// <summary>
        /// The query frame holds only the DQBC header, the channel digit and ')'; Risposta is left
        /// empty.
        /// </summary>
        public MessRisp CreaMessaggioDownload(string nomeScheda)
        {
            string m = "(" + nomeScheda + "DQBC" + (char)(48 + numCanale) + ")";

            MessRisp ms = new MessRisp();
            ms.Messaggio = m;

            //si aspetta stesso messaggio in ritorno ma da alcune risposte
            ms.Risposta = "";

            return ms;
        }




        /// <summary>
        /// Reads the upload layout back into the fields; any exception, such as a too-short reply,
        /// returns false, and fields set before a failure keep their new values.
        /// </summary>
        public bool RiceviMessaggioDownload(string msgRicevuto)
        {
            try
            {
                char[] ric = msgRicevuto.ToCharArray();

                int temp = ric[8] - 48;
                //verifico se la linea corrisponde al messaggio ricevuto
                if (numCanale != temp)
                    return false;


                //abilitata
                if (ric[9] == '0')
                    abilitato = true;
                else
                    abilitato = false;

                //tipo di valore
                tipoValoreSoglia = TipoSoglia.Percentuale;

                //ritardo warmup
                ritardoWarmup = (ric[10] - 48) * 100 + (ric[11] - 48) * 10 + (ric[12] - 48);

                //soglia preallarme
                sogliaPreallarme = ((ric[13] - 48) * 10) + (ric[14] - 48);
                // Thresholds are read as tens, units and tenths, always as percentages: "088" →
                // 8.8, "136" → 13.6. A current setting uploaded as "024" comes back as 2.4
                // percent.
                sogliaPreallarme += ((ric[15] - 48) / 10d);

                //soglia allarme
                sogliaAllarme = ((ric[16] - 48) * 10) + (ric[17] - 48);
                sogliaAllarme += ((ric[18] - 48) / 10d);

                //titolazione 
                temp = 19;
                titolazione = "";
                // Reads 21 title characters (19-39), padding spaces included.
                for (; temp < 40; temp++)
                    titolazione += ric[temp].ToString();
                

                // The closing ')' must sit at index 40, right after the 21 title characters.
                if (ric[40] != ')')
                    return false;
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

    }



   [Serializable]
    public class SchedaS500: Scheda
   {
        private List<CanaleS500> canali;

        public List<CanaleS500> Canali
        {
            get { return canali; }
            set { canali = value; }
        }

        public SchedaS500()
        {
            // This sets capacity 8 only; CreaCanali adds the channels.
            canali = new List<CanaleS500>(8);
        }

        /// <summary>
        /// Appends channels 1 to 8 without clearing the list; the receiver expects channel n at
        /// index n-1.
        /// </summary>
        public void CreaCanali()
        {
            CanaleS500 c;

            for (int i = 1; i <= 8; i++)
            {
                c = new CanaleS500();
                c.NumCanale = i;

                canali.Add(c);
            }

        }


        /// <summary>
        /// Linear search by NumCanale, returning null when none matches.
        /// </summary>
        public CanaleS500 GetCanaleFromNum(int numCanale)
        {
            foreach (CanaleS500 c in canali)
            {
                if (c.NumCanale == numCanale)
                    return c;
            }

            return null;
        }


        public void CreaMessaggiScheda(ref List<MessRisp> messaggi)
        {
            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "C", true));

            foreach (CanaleS500 c in Canali)
            {
                messaggi.Add(c.CreaMessaggioUpload(NomeScheda));
            }
            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "C", false));
        }

        public void CreaMessaggiSchedaDownload(ref List<MessRisp> messaggi)
        {
            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "C", true));

            foreach (CanaleS500 c in Canali)
            {
                messaggi.Add(c.CreaMessaggioDownload(NomeScheda));
            }
            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "C", false));
        }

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
            if (msgRicevuto.Substring(4, 4) == "DVBC")
            {
                //verifico che ms.messaggio[8] corrisponda all'indice del mess ricevuto
                int numCanale = ric[8] - 48;
                // The channel digit at index 8, e.g. '2' → 2, must match index 8 of the request;
                // canali[1] then parses the reply.
                if (numCanale >= 0 && numCanale <= 8 &&
                    ms.Messaggio.ToCharArray()[8] == ric[8])
                {
                    if (canali[numCanale - 1].RiceviMessaggioDownload(msgRicevuto) == false)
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

   }
}
