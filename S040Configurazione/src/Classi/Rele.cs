/*
 * Holds the settings of one numbered relay and converts them to and from fixed-position text
 * messages. It matches OutCtr field for field, except that it has no enabled flag, uses "R" in
 * place of "O" in its command codes and expects the reply to close at index 26. ControllaRele
 * validates times and wired-formula links before upload. CreaMessaggioUpload and
 * CreaMessaggioDownload build the outgoing texts, and RiceviMessaggioDownload fills the fields
 * from a reply whose relay number matches. Values are sent as value plus 48, and an empty unit
 * travels as "000".
 */
using System;

namespace S040Configurazione.Classi
{
    [Serializable]
    public class Rele
    {
        /// <summary>
        /// Every field starts at zero or empty, so a new relay passes ControllaRele because its
        /// wired formula is 0.
        /// </summary>
        public Rele()
        {
            numRele = 0;
            tempoT1 = 0;
            durataT2 = 0;
            durataT3 = 0;
            contatoreCT = 0;
            numFormulaCablata = 0;
            unita = "";
            numLinea = 0;
            numZona = 0;
            formula1 = 0;
            descrizione = "";
        }

        public int NumRele
        {
            get { return numRele; }
            set { this.numRele = value; }
        }

        public int TempoT1
        {
            get { return tempoT1; }
            set { this.tempoT1 = value; }
        }

        public int DurataT2
        {
            get { return durataT2; }
            set { this.durataT2 = value; }
        }

        public int DurataT3
        {
            get { return durataT3; }
            set { this.durataT3 = value; }
        }

        public int ContatoreCT
        {
            get { return contatoreCT; }
            set { this.contatoreCT = value; }
        }

        public int NumFormulaCablata
        {
            get { return numFormulaCablata; }
            set { this.numFormulaCablata = value; }
        }

        public string Unita
        {
            get { return unita; }
            set { this.unita = value; }
        }

        public int NumLinea
        {
            get { return numLinea; }
            set { this.numLinea = value; }
        }

        public int NumZona
        {
            get { return numZona; }
            set { this.numZona = value; }
        }

        public int Formula1
        {
            get { return formula1; }
            set { this.formula1 = value; }
        }
        
        public string Descrizione
        {
            get { return descrizione; }
            set { this.descrizione = value; }
        }

        public bool ControllaRele()
        {
            if (TempoT1 > MaxTime)
                return false;
            if (DurataT2 > MaxTime)
                return false;
            if (DurataT3 > MaxTime)
                return false;

            if (numFormulaCablata > 0)
            {
                if (unita.StartsWith("l"))
                {
                    if (numFormulaCablata < 3 || numFormulaCablata > 6)
                    {
                        if (numLinea <= 0 || numZona != 0 || unita == "")
                            return false;
                    }
                }
                else
                {
                    if (numFormulaCablata < 3 || numFormulaCablata > 6)
                    {
                        if (numLinea <= 0 || numZona <= 0 || unita == "")
                            return false;
                    }
                }
            }
            return true;
        }


        /// <summary>
        /// The field order matches the output message, but the zone is followed directly by ")"
        /// with no enabled character, so the text is one character shorter. The relay number,
        /// formula digit and line are one character each and read as digits only for 0–9.
        /// </summary>
        public MessRisp CreaMessaggioUpload(string nomeScheda)
        {
            /* Messaggio relè completo
            "(YDBRa1731093000830000"+ 1015020003001000000)"
              253 - 2
             */
            string mess = "";
            int m, s;
            m = s = 0;
            int v1, v2;
            v1 = v2 = 0;
            mess = "(" + nomeScheda + "DPBR" + ((char)(48 + numRele));
            Globals.GetMinSecFromSec(tempoT1, ref m, ref s);
            mess += ((char)(48 + m)).ToString() + ((char)(48 + s)).ToString();
            Globals.GetMinSecFromSec(durataT2, ref m, ref s);
            mess += ((char)(48 + m)).ToString() + ((char)(48 + s)).ToString();
            Globals.GetMinSecFromSec(durataT3, ref m, ref s);
            mess += ((char)(48 + m)).ToString() + ((char)(48 + s)).ToString();

            // A counter of 35 gives "35", and values above 99 make the first character a
            // non-digit.
            v1 = contatoreCT / 10;
            v2 = contatoreCT % 10;
            mess += ((char)(48 + v1)).ToString() + ((char)(48 + v2)).ToString();
            mess += ((char)(48 + numFormulaCablata));

            v1 = formula1 / 10;
            v2 = formula1 % 10;
            mess += ((char)(48 + v1)).ToString() + ((char)(48 + v2)).ToString();
            // An empty unit is sent as "000", which the download parser maps back to "".
            mess += unita.PadRight(3, '0');
            mess += ((char)(48 + numLinea));
            v1 = numZona / 10;
            v2 = numZona % 10;
            mess += ((char)(48 + v1)).ToString() + ((char)(48 + v2)).ToString();

            mess += ")";
            MessRisp ms = new MessRisp();
            ms.Messaggio = mess;
            // The expected reply is the same text with "DPB" replaced by "DVB".
            ms.Risposta = ms.Messaggio.Replace("DPB", "DVB");
            return ms;
        }

        /// <summary>
        /// Builds the read request from the header, "DQBR", the relay number and ')', with no
        /// precomputed reply.
        /// </summary>
        public MessRisp CreaMessaggioDownload(string nomeScheda)
        {
            string mess = "(" + nomeScheda + "DQBR" + ((char)(48 + numRele)) + ")";
            MessRisp ms = new MessRisp();
            ms.Messaggio = mess;
            ms.Risposta = "";
            return ms;
        }

        /// <summary>
        /// Rejects a reply for another relay at index 8 before touching any field. Times, counter,
        /// formula, formula1, unit, line and zone follow at 9–25, and ')' must be at 26. A failure
        /// there, or an exception from a short or null message, returns false with the parsed
        /// fields already updated.
        /// </summary>
        public bool RiceviMessaggioDownload(string msgRicevuto)
        {
            try
            {
                char[] app = msgRicevuto.ToCharArray();
                int nRele = ((int)app[8] - 48);
                if (numRele != nRele)
                    return false;
                tempoT1 = Globals.GetSecFromMinSec(((int)app[9])- 48, (int)app[10]- 48);
                durataT2 = Globals.GetSecFromMinSec(((int)app[11])- 48, ((int)app[12]- 48));
                durataT3 = Globals.GetSecFromMinSec(((int)app[13])- 48, ((int)app[14]- 48));
                contatoreCT = ((int)app[15]- 48) * 10 + ((int)app[16]- 48);
                numFormulaCablata = ((int)app[17]- 48);
                formula1 = ((int)app[18]- 48) * 10 + ((int)app[19]- 48);
                unita = app[20].ToString() + app[21].ToString() + app[22];
                if (unita == "000")
                    unita = "";
                numLinea = app[23]- 48;
                numZona = ((int)app[24]- 48) * 10 + ((int)app[25]- 48);
                if (app[26] != ')')
                    return false;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private const int MaxTime = 3599;
        private int contatoreCT;
        private string descrizione;
        private int durataT2;
        private int durataT3;
        private int formula1;
        private int numFormulaCablata;
        private int numLinea;
        private int numRele;
        private int numZona;
        private int tempoT1;
        private string unita;

    }
}
