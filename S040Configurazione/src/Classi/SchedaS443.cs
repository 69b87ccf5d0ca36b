/*
 * Keeps a board's relays in a list and turns them into the message sequences that send their
 * settings to the device or request them back, then routes each reply to the matching relay.
 * CreaRele fills the list first. Both builders put one message per relay between the section "R"
 * start and end markers from ComunicazioneConfigurazione. RiceviMessaggioDownload checks a reply's
 * frame against the request it answers before the relay at that position parses it.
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
    public class SchedaS443 : Scheda
    {

        private List<Rele> rele     = new List<Rele>();
       

        #region PROPRIETA'


        public List<Rele> Relee
        {
            get { return rele; }
            set { rele = value; }
        }

        #endregion





        #region METODI


        public SchedaS443()
        {


        }

        /// <summary>
        /// Appends relays 1 to 8 without clearing the list, so a second call adds eight more; the
        /// receiver relies on relay n sitting at index n-1.
        /// </summary>
        public void CreaRele()
        {
            Rele r;

            for (int i = 1; i <= 8; i++)
            {
                r = new Rele();
                r.NumRele = i;

                rele.Add(r);
            }

        }

        /// <summary>
        /// ANDs every relay's check, starting from true; &amp;&amp; stops calling ControllaRele
        /// after the first failure, and an empty list gives true.
        /// </summary>
        public bool ControlloRele()
        {
            bool ris = true;
            foreach (Rele r in Relee)
            {
                ris = ris && r.ControllaRele();
            }

            return ris;
        }



        public void CreaMessaggiScheda(ref List<MessRisp> messaggi)
        {
            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "R", true));
            foreach (Rele r in Relee)
            {
                messaggi.Add(r.CreaMessaggioUpload(NomeScheda));
            }
            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "R", false));
        }

        public void CreaMessaggiSchedaDownload(ref List<MessRisp> messaggi)
        {
            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "R", true));
            foreach (Rele r in Relee)
            {
                messaggi.Add(r.CreaMessaggioDownload(NomeScheda));
            }
            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "R", false));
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
            //DVBR
            if (msgRicevuto.Substring(4, 4) == "DVBR")
            {
                //verifico che ms.messaggio[8] corrisponda al numerorele del mess ricevuto
                int numrele = ric[8] - 48;
                // The digit at index 8 minus 48 gives the relay number, e.g. '3' → 3, and that
                // digit must also sit at index 8 of the request; the reply then goes to rele[2].
                if (numrele >= 0 && numrele <= 8 &&
                    ms.Messaggio.ToCharArray()[8] == ric[8])
                {
                    if (rele[numrele - 1].RiceviMessaggioDownload(msgRicevuto) == false)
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
