/*
 * Holds the configuration of one numbered module and converts it to and from the fixed-position
 * text messages exchanged with a device. CreaMessaggioUpload writes every field except mModulo
 * into a message and also derives the reply it expects back. CreaMessaggioDownload builds a short
 * request that carries only the module number, and RiceviMessaggioDownload parses the reply to
 * that request back into the fields by character index. Numbers travel as characters computed as
 * value plus 48, so each position holds '0'–'9' only while the value fits its width. Parsing also
 * registers the module number in the Zona that the given LineaS442 returns for the parsed zone.
 */
using System;
using System.Linq;

namespace S040Configurazione.Classi
{
    /// <summary>
    /// Marked serializable, so every private field below is part of the serialized state, including
    /// mModulo, which no outgoing message carries.
    /// </summary>
    [Serializable]
    public class Modulo
    {
        /// <summary>
        /// Defaults describe an inactive module: type and model NA, not enabled, zone 0, all
        /// formulas and the delay 0, and an empty title, which still uploads as 21 spaces.
        /// </summary>
        public Modulo()
        {
            numModulo = 0;
            tModulo = TipoModulo.NA;
            mModulo = ModelloModulo.NA;
            abilitato = false;
            numZona = 0;
            formula1 = 0;
            formula2 = 0;
            formula3 = 0;
            formula4 = 0;
            formula5 = 0;
            ritardoAttivazione = 0;
            titolazione = "";
        }

        public int NumModulo
        {
            get { return numModulo; }
            set { this.numModulo = value; }
        }

        public TipoModulo TModulo
        {
            get { return tModulo; }
            set { this.tModulo = value; }
        }

        public ModelloModulo MModulo
        {
            get { return mModulo; }
            set { this.mModulo = value; }
        }

        public bool Abilitato
        {
            get { return abilitato; }
            set { this.abilitato = value; }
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

        public int Formula2
        {
            get { return formula2; }
            set { this.formula2 = value; }
        }

        public int Formula3
        {
            get { return formula3; }
            set { this.formula3 = value; }
        }

        public int Formula4
        {
            get { return formula4; }
            set { this.formula4 = value; }
        }

        public int Formula5
        {
            get { return formula5; }
            set { this.formula5 = value; }
        }

        public int RitardoAttivazione
        {
            get { return ritardoAttivazione; }
            set { this.ritardoAttivazione = value; }
        }

        public string Titolazione
        {
            get { return titolazione; }
            set { this.titolazione = value; }
        }


        /// <summary>
        /// Appends to prefisso, in fixed order: the three-digit module number, the type letter, the
        /// two-digit zone, five two-digit formulas, two delay characters, the enabled flag, the
        /// 21-character title and the terminator "0)". Returns both the message and the reply the
        /// device is expected to echo.
        /// </summary>
        public MessRisp CreaMessaggioUpload(string prefisso)
        {

            /* ( Y D P B n n n H L L Z Z F F 1 F F 2 F F 3 F F 4 F F 5 M M S A)  
            yy, numero modulo (000-099)
            H, tipo modulo; a=non attivo, b=ingresso, c=ing.tecnologico, d=ing.singoloconsenso, e=uscita, f=ing+uscita, g=ing+usc singolo cons
            ZZ, numero zona collegata al modulo (00-24)
            FF 1 FF 2 FF 3 FF 4 FF 5, valore 5 FORMULE collegate al modulo (00-99)  <----- ATTENZIONE!!!!!
            MM, ritardo attivazione (sec. min:sec)
            S, 0=modulo attivo, 1=disabilitato
            A titolazione del modulo (21 caratteri ASCII)

             (YDBp124bZZnn004500010110)
                               000000000000000000000     
             */
            string mess = "";
            mess = prefisso;
            // Splits numModulo into hundreds, tens and units. For example, 57 gives 0, 5 and 7,
            // which become "057". Only 0–999 yield three digit characters, because a place value
            // of 10 or more becomes a non-digit character.
            int val1 = numModulo / 100;
            int val2 = (numModulo % 100) / 10;
            int val3 = numModulo % 10;
            mess += ((char)(val1 + 48)).ToString();
            mess += ((char)(val2 + 48)).ToString();
            mess += ((char)(val3 + 48)).ToString();

            // Each case value, once 48 is added below, gives the letter listed in the comment
            // above: 0x31 + 48 = 97 = 'a' for NA, up to 0x37 + 48 = 'g'. Unknown types fall back
            // to 'a'.
            switch (this.tModulo)
            {
                case TipoModulo.NA:
                    val1 = 0x31;
                    break;
                case TipoModulo.Ingresso:
                    val1 = 0x32;
                    break;
                case TipoModulo.IngressoTecnologico:
                    val1 = 0x33;
                    break;
                case TipoModulo.IngressoSingoloConsenso:
                    val1 = 0x34;
                    break;
                case TipoModulo.Uscita:
                    val1 = 0x35;
                    break;
                case TipoModulo.IngressoUscita:
                    val1 = 0x36;
                    break;
                case TipoModulo.IngressoUscitaSingoloConsenso:
                    val1 = 0x37;
                    break;
                default:
                    val1 = 0x31;
                    break;
            }

            mess += ((char)(val1 + 48)).ToString();

            // Zone and formulas are two digits each, so they encode as digits only for 0–99. For
            // example, zone 7 becomes "07".
            val2 = numZona / 10;
            val3 = numZona % 10;
            mess += ((char)(val2 + 48)).ToString();
            mess += ((char)(val3 + 48)).ToString();
            val2 = formula1 / 10;
            val3 = formula1 % 10;
            mess += ((char)(val2 + 48)).ToString();
            mess += ((char)(val3 + 48)).ToString();
            val2 = formula2 / 10;
            val3 = formula2 % 10;
            mess += ((char)(val2 + 48)).ToString();
            mess += ((char)(val3 + 48)).ToString();
            val2 = formula3 / 10;
            val3 = formula3 % 10;
            mess += ((char)(val2 + 48)).ToString();
            mess += ((char)(val3 + 48)).ToString();
            val2 = formula4 / 10;
            val3 = formula4 % 10;
            mess += ((char)(val2 + 48)).ToString();
            mess += ((char)(val3 + 48)).ToString();
            val2 = formula5 / 10;
            val3 = formula5 % 10;
            mess += ((char)(val2 + 48)).ToString();
            mess += ((char)(val3 + 48)).ToString();
            int minuti = 0;
            int secondi = 0;
            // Globals.GetMinSecFromSec splits ritardoAttivazione into two parts, and each part is
            // written as a single character, so each reads as a digit only if it is 0–9.
            Globals.GetMinSecFromSec(ritardoAttivazione, ref minuti, ref secondi);
            mess += ((char)(minuti + 48)).ToString();
            mess += ((char)(secondi + 48)).ToString();
            // The flag is inverted: an enabled module sends '0' and a disabled one sends '1',
            // matching what RiceviMessaggioDownload reads at index 27.
            if (abilitato == true)
            {
                mess += '0';
            }
            else
            {
                mess += '1';
            }
            // PadRight only adds spaces. A title shorter than 21 characters is filled out to 21,
            // while a longer one is appended whole and moves the terminator further along.
            mess += titolazione.PadRight(21, ' ');
            mess += "0)";

            MessRisp ms = new MessRisp();
            ms.Messaggio = mess;
            // The expected reply keeps characters 0–3, puts "DVB" in place of characters 4–6,
            // keeps the rest and turns "0)" into "*)".
            ms.Risposta = ms.Messaggio.Substring(0, 4) + "DVB" + ms.Messaggio.Substring(7).Replace("0)", "*)");
            return ms;
        }

        /// <summary>
        /// Builds the read request for this module from prefisso, the three-digit module number and
        /// ')'. No reply is precomputed, so Risposta stays empty.
        /// </summary>
        public MessRisp CreaMessaggioDownload(string prefisso)
        {
            MessRisp messaggio = new MessRisp();
            messaggio.Messaggio = prefisso;
            int val1 = numModulo / 100;
            int val2 = (numModulo % 100) / 10;
            int val3 = numModulo % 10;
            messaggio.Messaggio += ((char)(val1 + 48)).ToString();
            messaggio.Messaggio += ((char)(val2 + 48)).ToString();
            messaggio.Messaggio += ((char)(val3 + 48)).ToString();            
            messaggio.Messaggio += ")";
            messaggio.Risposta = "";
            return messaggio;
        }

        /// <summary>
        /// Reads the reply by fixed index: type letter at 12, zone at 13–14, formulas at 15–24,
        /// delay at 25–26, enabled flag at 27 and title at 28–48, and requires ')' at 50. Index 49
        /// is not read. Returns false on a missing ')' or on any exception, such as a message too
        /// short for these indices, but fields assigned before that point keep their new values.
        /// </summary>
        public bool RiceviMessaggioDownload(string msgRicevuto, LineaS442 linea)
        {
            /* ( Y D V B n n n H L L Z Z F F 1 F F 2 F F3 F F 4 F F 5 M M S A)  
            yy, numero modulo (000-099)
            H, tipo modulo; a=non attivo, b=ingresso, c=ing.tecnologico, d=ing.singoloconsenso, e=uscita, f=ing+uscita, g=ing+usc singolo cons
            ZZ, numero zona collegata al modulo (00-24)
            FF 1 FF 2 FF 3 FF 4 FF 5, Valore 5 FORMULE collegate al modulo (00-99)  <----- ATTENZIONE!!!!!
            MM, ritardo attivazione (sec. min:sec)
            S, 0=modulo attivo, 1=disabilitato
            A titolazione del modulo (21 caratteri ASCII)
            */
            try
            {
                char[] app = msgRicevuto.ToCharArray();
                // The type letter also sets mModulo, the only place where the model is derived.
                // The letters 'c', 'd' and 'g' give Sconosciuto, and an unknown letter sets the
                // type to NA with model Sconosciuto.
                switch (app[12])
                {
                    case 'a':
                        tModulo = TipoModulo.NA;
                        mModulo = ModelloModulo.NA;
                        break;
                    case 'b':
                        tModulo = TipoModulo.Ingresso;
                        mModulo = ModelloModulo.R010I;
                        break;
                    case 'c':
                        tModulo = TipoModulo.IngressoTecnologico;
                        mModulo = ModelloModulo.Sconosciuto; //Mancanza modello per la tecnologica <===================
                        break;
                    case 'd':
                        tModulo = TipoModulo.IngressoSingoloConsenso;
                        mModulo = ModelloModulo.Sconosciuto;  //Mancanza modello per il Singolo consenso <===================
                        break;
                    case 'e':
                        tModulo = TipoModulo.Uscita;
                        mModulo = ModelloModulo.R010U;
                        break;
                    case 'f':
                        tModulo = TipoModulo.IngressoUscita;
                        mModulo = ModelloModulo.R010IU;
                        break;
                    case 'g':
                        //Mancanza modello per il Singolo consenso <===================
                        tModulo = TipoModulo.IngressoUscitaSingoloConsenso;
                        mModulo = ModelloModulo.Sconosciuto;
                        break;
                    default:
                        tModulo = TipoModulo.NA;
                        mModulo = ModelloModulo.Sconosciuto;
                        break;
                }
                // Each two-digit field is rebuilt as tens × 10 + units from character codes minus
                // 48, so '1' and '2' give 12. Non-digit characters are not rejected and produce
                // values outside 0–99.
                numZona = (app[13] - 48) * 10 + (app[14] - 48);
                formula1 = (app[15] - 48) * 10 + (app[16] - 48);
                formula2 = (app[17] - 48) * 10 + (app[18] - 48);
                formula3 = (app[19] - 48) * 10 + (app[20] - 48);
                formula4 = (app[21] - 48) * 10 + (app[22] - 48);
                formula5 = (app[23] - 48) * 10 + (app[24] - 48);

                // The two delay characters are combined back into ritardoAttivazione by
                // Globals.GetSecFromMinSec.
                ritardoAttivazione = Globals.GetSecFromMinSec(app[25] - 48, app[26] - 48);
                if (app[27] == '0')
                    abilitato = true;
                else
                    abilitato = false;
                // Copies exactly 21 characters and keeps any padding spaces, so the title is not
                // trimmed.
                int i = 28;
                titolazione = "";
                while (i < 49)
                {
                    titolazione += app[i].ToString();
                    i++;
                }
                if (app[50] != ')')
                    return false;

                // The module is linked to its zone only after the ')' check passes, and the number
                // is added to that zone's Moduli once, so repeated downloads leave no duplicates.
                // If linea has no zone for numZona, nothing is linked. A null linea throws and is
                // reported as false after the fields are already set.
                Zona z = linea.GetZoneFromNum(numZona);
                if (z != null)
                {
                    if (z.Moduli.Contains(numModulo) == false)
                    {
                        z.Moduli.Add(numModulo);
                    }
                }
                return true;

            }
            catch (Exception)
            {
                return false;
            }
        }
               
        private bool abilitato;
        private int formula1;
        private int formula2;
        private int formula3;
        private int formula4;
        private int formula5;
        private ModelloModulo mModulo;
        private int numModulo;
        private int numZona;
        private int ritardoAttivazione;
        private TipoModulo tModulo;
        private string titolazione;
    }
}
