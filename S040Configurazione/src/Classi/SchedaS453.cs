/*
 * Keeps a board's outputs as a list of OutCtr items and builds the message sequences that send
 * their settings to the device or ask for them back, then passes each reply to the matching
 * output. CreaOutput fills the list first. Both builders wrap one message per output between the
 * section "O" start and end markers. RiceviMessaggioDownload checks a reply's header, DVBO type
 * and output digit against the request before the output at that position parses it.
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
    public class SchedaS453 : Scheda
    {
        private List<OutCtr> uscite = new List<OutCtr>();

        #region PROPRIETA'

        public List<OutCtr> Uscite
        {
            get { return uscite; }
            set { uscite = value; }
        }



        #endregion


        #region METODI


        public SchedaS453()
        {


        }

        /// <summary>
        /// Appends outputs 1 to 8 without clearing the list; a second call adds eight more, and the
        /// receiver expects output n at index n-1.
        /// </summary>
        public void CreaOutput()
        {
            OutCtr o;

            for (int i = 1; i <= 8; i++)
            {
                o = new OutCtr();
                o.NumOutput = i;

                uscite.Add(o);
            }

        }



        /// <summary>
        /// The result is the AND of every output's check, true for an empty list; &amp;&amp; skips
        /// ControllaOutCtr on the outputs after the first failure.
        /// </summary>
        public bool ControlloOutput()
        {

            bool ris = true;
            foreach (OutCtr o in Uscite)
            {
                ris = ris && o.ControllaOutCtr();
            }

            return ris;
        }


        public void CreaMessaggiScheda(ref List<MessRisp> messaggi)
        {
            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "O", true));

            foreach (OutCtr o in Uscite)
            {
                messaggi.Add(o.CreaMessaggioUpload(NomeScheda));
            }
            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "O", false));
        }

        public void CreaMessaggiSchedaDownload(ref List<MessRisp> messaggi)
        {
            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "O", true));

            foreach (OutCtr o in Uscite)
            {
                messaggi.Add(o.CreaMessaggioDownload(NomeScheda));
            }
            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "O", false));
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
            //DVBO
            if (msgRicevuto.Substring(4, 4) == "DVBO")
            {
                //verifico che ms.messaggio[8] corrisponda al numero output del mess ricevuto
                int numOutput = ric[8] - 48;
                // Index 8 holds the output digit, e.g. '5' → 5, and it must equal index 8 of the
                // request; then uscite[4] parses the reply.
                if (numOutput >= 0 && numOutput <= 8 &&
                    ms.Messaggio.ToCharArray()[8] == ric[8])
                {
                    if (uscite[numOutput - 1].RiceviMessaggioDownload(msgRicevuto) == false)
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
