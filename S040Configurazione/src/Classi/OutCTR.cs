/*
 * Holds the timing, counter, formula and link settings of one numbered output and converts them to
 * and from fixed-position text messages. ControllaOutCtr checks the values before upload.
 * CreaMessaggioUpload writes them after a fixed header, CreaMessaggioDownload builds the read
 * request, and RiceviMessaggioDownload parses the reply by index, accepting it only when its
 * output number matches NumOutput. Single-character fields hold value plus 48, and the unit is
 * sent as three characters, with "000" standing for empty in both directions. Descrizione is kept
 * locally and never sent.
 */
using System;

namespace S040Configurazione.Classi
{
    [Serializable]
    public class OutCtr
    {
        /// <summary>
        /// A new output starts enabled, while every other field starts at zero or empty.
        /// </summary>
        public OutCtr()
        {
            _numOutput = 0;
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
            _abilitata = true;
        }

        public int NumOutput
        {
            get { return _numOutput; }
            set{ this._numOutput = value; }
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

        public bool Abilitata
        {
            get { return _abilitata; }
            set { this._abilitata = value; }
        }

        public bool ControllaOutCtr()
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
        /// The layout after "(" + nomeScheda is: "DPBO", the output number, three time pairs from
        /// Globals.GetMinSecFromSec, the two-digit counter, the formula digit, two-digit formula1,
        /// three unit characters, the line digit, the two-digit zone, the enabled flag ('0' when
        /// enabled) and ")". The output number, formula and line stay digits only for 0–9, and the
        /// counter, formula1 and zone only for 0–99.
        /// </summary>
        public MessRisp CreaMessaggioUpload(string nomeScheda)
        {
            /* 
            "(YDBO16111118080802010300020)" //Upload con tutte le formule
            253 - 20 = 233
             */
            string mess = "";
            int m, s;
            m = s = 0;
            int v1, v2;
            v1 = v2 = 0;
            mess = "(" + nomeScheda + "DPBO" + ((char)(48 + NumOutput));
            Globals.GetMinSecFromSec(tempoT1, ref m, ref s);
            mess += ((char)(48 + m)).ToString() + ((char)(48 + s)).ToString();
            Globals.GetMinSecFromSec(durataT2, ref m, ref s);
            mess += ((char)(48 + m)).ToString() + ((char)(48 + s)).ToString();
            Globals.GetMinSecFromSec(durataT3, ref m, ref s);
            mess += ((char)(48 + m)).ToString() + ((char)(48 + s)).ToString();

            // A counter of 35 gives "35". Above 99, the tens character is no longer a digit.
            v1 = contatoreCT / 10;
            v2 = contatoreCT % 10;
            mess += ((char)(48 + v1)).ToString() + ((char)(48 + v2)).ToString();
            mess += ((char)(48 + numFormulaCablata));

            v1 = formula1 / 10;
            v2 = formula1 % 10;
            mess += ((char)(48 + v1)).ToString() + ((char)(48 + v2)).ToString();
            // An empty unit becomes "000", which RiceviMessaggioDownload turns back into "".
            // PadRight does not shorten a unit longer than three characters, so such a unit shifts
            // every later field.
            mess += unita.PadRight(3, '0');
            mess += ((char)(48 + numLinea));
            v1 = numZona / 10;
            v2 = numZona % 10;
            mess += ((char)(48 + v1)).ToString() + ((char)(48 + v2)).ToString();
            if (Abilitata == true)
                mess += '0';
            else
                mess += '1';

            mess += ")";
            MessRisp ms = new MessRisp();
            ms.Messaggio = mess;
            // The expected reply is the same text with "DPB" changed to "DVB".
            ms.Risposta = ms.Messaggio.Replace("DPB", "DVB");
            return ms;
        }

        /// <summary>
        /// Builds the read request from the header, "DQBO", the output number as one character and
        /// ')'. No reply is precomputed.
        /// </summary>
        public MessRisp CreaMessaggioDownload(string nomeScheda)
        {
            string mess = "(" + nomeScheda + "DQBO" + ((char)(48 + NumOutput)) + ")";
            MessRisp ms = new MessRisp();
            ms.Messaggio = mess;
            ms.Risposta = "";
            return ms;
        }

        /// <summary>
        /// Index 8 must hold this output's number, otherwise false is returned before any field
        /// changes, so a reply meant for another output is ignored. The remaining fields sit at
        /// 9–26 in upload order, and ')' must be at 27. Fields are assigned before that check and
        /// stay assigned when it fails. Short or null input throws and is reported as false.
        /// </summary>
        public bool RiceviMessaggioDownload(string msgRicevuto)
        {
            try
            {
                char[] app = msgRicevuto.ToCharArray();
                int nOut = ((int)app[8] - 48);
                if (NumOutput != nOut)
                    return false;
                tempoT1 = Globals.GetSecFromMinSec(((int)app[9]) - 48, (int)app[10] - 48);
                durataT2 = Globals.GetSecFromMinSec(((int)app[11]) - 48, ((int)app[12] - 48));
                durataT3 = Globals.GetSecFromMinSec(((int)app[13]) - 48, ((int)app[14] - 48));
                contatoreCT = ((int)app[15] - 48) * 10 + ((int)app[16] - 48);
                numFormulaCablata = ((int)app[17] - 48);
                formula1 = ((int)app[18] - 48) * 10 + ((int)app[19] - 48);
                // Joining two strings and a char yields the three-character unit, and "000" maps
                // back to empty to match the padding on upload.
                unita = app[20].ToString() + app[21].ToString() + app[22];
                if (unita == "000")
                    unita = "";
                numLinea = app[23] - 48;
                numZona = ((int)app[24] - 48) * 10 + ((int)app[25] - 48);
                if (app[26] == '0')
                    Abilitata = true;
                else
                    Abilitata = false;
                if (app[27] != ')')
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
        private int _numOutput;
        private int numZona;
        private int tempoT1;
        private string unita;
        private bool _abilitata;

    }
}
