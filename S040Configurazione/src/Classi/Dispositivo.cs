/*
 * Builds and parses the fixed-position character messages that configure a device and a zone of a
 * line. Dispositivo and ZonaDispositivo each do three things. CreaMessaggioUpload appends their
 * settings to a caller-supplied prefix, as one '0'-offset character per digit or flag.
 * CreaMessaggioDownload builds a short read request holding only the number.
 * RiceviMessaggioDownload decodes the reply by absolute character index back into the fields. A
 * decoded device also registers its number in the matching ZonaDispositivo of the LineaS441 passed
 * in, so zones should exist before device replies are parsed. Upload messages carry an expected
 * echo in Risposta, while download requests carry an empty one.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace S040Configurazione.Classi
{
    /// <summary>
    /// Runtime serialization stores the private fields, so renaming or retyping one changes the
    /// stored form.
    /// </summary>
    [Serializable()]
    public class Dispositivo
    {
        private bool abilitato;
        /// <summary>
        /// Each canaleFormulaN is written as one character, so only 0–9 give a digit; each formulaN
        /// is written as two digits, so 0–99.
        /// </summary>
        private int canaleFormula1;
        private int canaleFormula2;
        private int canaleFormula3;
        private int canaleFormula4;
        private int canaleFormula5;
        private int formula1;
        private int formula2;
        private int formula3;
        private int formula4;
        private int formula5;
        /// <summary>
        /// Sent as three digits, so the scheme yields digit characters only for 0–999; it is never
        /// read back from a reply.
        /// </summary>
        private int numDispositivo;
        /// <summary>
        /// Sent as two digits, 0–99, and used after a download to find the zone this device joins.
        /// </summary>
        private int numZona;
        /// <summary>
        /// Each delay is held as one number and sent as the two values produced by
        /// Globals.GetMinSecFromSec.
        /// </summary>
        private int ritardoAttivazioneCh1;
        private int ritardoAttivazioneCh2;
        private int ritardoAttivazioneCh3;
        private int ritardoAttivazioneCh4;
        private TipoDispositivo tDispositivo;
        /// <summary>
        /// Sent as a space-padded 21-character field; it starts as an empty string rather than null
        /// so PadRight in CreaMessaggioUpload has a value to work on.
        /// </summary>
        private string titolazione;

        public Dispositivo()
        {
            numDispositivo = 0;
            tDispositivo = TipoDispositivo.NA;
            abilitato = false;

            numZona = 0;
            canaleFormula1 = 0;
            formula1 = 0;
            canaleFormula2 = 0;
            formula2 = 0;
            canaleFormula3 = 0;
            formula3 = 0;
            canaleFormula4 = 0;
            formula4 = 0;
            canaleFormula5 = 0;
            formula5 = 0;

            ritardoAttivazioneCh1 = 0;
            ritardoAttivazioneCh2 = 0;
            ritardoAttivazioneCh3 = 0;
            ritardoAttivazioneCh4 = 0;
            titolazione = "";
        }
        public int NumDispositivo
        {
            get
            {
                return numDispositivo;
            }
            set
            {
                numDispositivo = value;
            }
        }
        public TipoDispositivo TDispositivo
        {
            get
            {
                return tDispositivo;
            }
            set
            {
                tDispositivo = value;
            }
        }
        public bool Abilitato
        {
            get
            {
                return abilitato;
            }
            set
            {
                abilitato = value;
            }
        }
        public int NumZona
        {
            get { return numZona; }
            set { numZona = value; }
        }
        public int CanaleFormula1
        {
            get { return canaleFormula1; }
            set { canaleFormula1 = value; }
        }
        public int Formula1
        {
            get { return formula1; }
            set { formula1 = value; }
        }
        public int CanaleFormula2
        {
            get { return canaleFormula2; }
            set { canaleFormula2 = value; }
        }
        public int Formula2
        {
            get { return formula2; }
            set { formula2 = value; }
        }
        public int CanaleFormula3
        {
            get { return canaleFormula3; }
            set { canaleFormula3 = value; }
        }
        public int Formula3
        {
            get { return formula3; }
            set { formula3 = value; }
        }
        public int CanaleFormula4
        {
            get { return canaleFormula4; }
            set { canaleFormula4 = value; }
        }
        public int Formula4
        {
            get { return formula4; }
            set { formula4 = value; }
        }
        public int CanaleFormula5
        {
            get { return canaleFormula5; }
            set { canaleFormula5 = value; }
        }
        public int Formula5
        {
            get { return formula5; }
            set { formula5 = value; }
        }
        public int RitardoAttivazioneCh1
        {
            get { return ritardoAttivazioneCh1; }
            set { ritardoAttivazioneCh1 = value; }
        }
        public int RitardoAttivazioneCh2
        {
            get { return ritardoAttivazioneCh2; }
            set { ritardoAttivazioneCh2 = value; }
        }
        public int RitardoAttivazioneCh3
        {
            get { return ritardoAttivazioneCh3; }
            set { ritardoAttivazioneCh3 = value; }
        }
        public int RitardoAttivazioneCh4
        {
            get { return ritardoAttivazioneCh4; }
            set { ritardoAttivazioneCh4 = value; }
        }
        public string Titolazione
        {
            get
            {
                return titolazione;
            }
            set
            {
                titolazione = value;
            }
        }

        /// <summary>
        /// Appends to prefisso, in order: three device digits, the type, two zone digits, five
        /// groups of channel plus two formula digits, four pairs of delay characters, the inverted
        /// enable flag, the 21-character title and the filler "0)". With a nine-character prefix
        /// this puts the type at index 12, the flag at 38, the title at 39–59 and ')' at 61, the
        /// positions RiceviMessaggioDownload reads.
        /// </summary>
        public MessRisp CreaMessaggioUpload(string prefisso)
        {
            string msg = "";
            msg = prefisso;

            // Splits the number into hundreds, tens and units; for example 125 gives 1, 2 and 5,
            // which are sent as "125".
            int valore1 = numDispositivo / 100;
            int valore2 = (numDispositivo / 10) % 10;
            int valore3 = numDispositivo % 10;

            msg += (char)(((int)'0') + valore1);
            msg += ((char)(((int)'0') + valore2)).ToString();
            msg += (char)(((int)'0') + valore3);
            // The enum's integer value becomes a single character, so it must lie in 0–9 to stay a
            // digit.
            msg += ((char)(((int)'0') + (int)tDispositivo)).ToString();

            // Zone as tens and units: zone 7 gives 0 and 7, sent as "07".
            valore1 = numZona / 10;
            valore2 = numZona % 10;

            msg += (char)(((int)'0') + valore1);
            msg += ((char)(((int)'0') + valore2)).ToString();

            // Channel as one character, then the formula as tens and units; channel 2 with formula
            // 37 gives "237".
            msg += ((char)(((int)'0') + canaleFormula1)).ToString();
            valore1 = formula1 / 10;
            valore2 = formula1 % 10;
            msg += (char)(((int)'0') + valore1);
            msg += ((char)(((int)'0') + valore2)).ToString();

            msg += ((char)(((int)'0') + canaleFormula2)).ToString();
            valore1 = formula2 / 10;
            valore2 = formula2 % 10;
            msg += (char)(((int)'0') + valore1);
            msg += ((char)(((int)'0') + valore2)).ToString();

            msg += ((char)(((int)'0') + canaleFormula3)).ToString();
            valore1 = formula3 / 10;
            valore2 = formula3 % 10;
            msg += (char)(((int)'0') + valore1);
            msg += ((char)(((int)'0') + valore2)).ToString();

            msg += ((char)(((int)'0') + canaleFormula4)).ToString();
            valore1 = formula4 / 10;
            valore2 = formula4 % 10;
            msg += (char)(((int)'0') + valore1);
            msg += ((char)(((int)'0') + valore2)).ToString();

            msg += ((char)(((int)'0') + canaleFormula5)).ToString();
            valore1 = formula5 / 10;
            valore2 = formula5 % 10;
            msg += (char)(((int)'0') + valore1);
            msg += ((char)(((int)'0') + valore2)).ToString();

            int min = 0, sec = 0;

            // The delay goes through Globals.GetMinSecFromSec and each of the two results is sent
            // as one character; min and sec are reset before each later call so no earlier value
            // carries over.
            Globals.GetMinSecFromSec(ritardoAttivazioneCh1, ref min, ref sec);
            msg += (char)(((int)'0') + min);
            msg += ((char)(((int)'0') + sec)).ToString();

            min = sec = 0;
            Globals.GetMinSecFromSec(ritardoAttivazioneCh2, ref min, ref sec);
            msg += (char)(((int)'0') + min);
            msg += ((char)(((int)'0') + sec)).ToString();

            min = sec = 0;
            Globals.GetMinSecFromSec(ritardoAttivazioneCh3, ref min, ref sec);
            msg += (char)(((int)'0') + min);
            msg += ((char)(((int)'0') + sec)).ToString();

            min = sec = 0;
            Globals.GetMinSecFromSec(ritardoAttivazioneCh4, ref min, ref sec);
            msg += (char)(((int)'0') + min);
            msg += ((char)(((int)'0') + sec)).ToString();

            // The flag is inverted on the wire: an enabled device sends '0', a disabled one '1'.
            if (abilitato)
                msg += "0";
            else
                msg += "1";

            // PadRight only lengthens, so the fixed positions the receiver reads hold only for
            // titles of at most 21 characters.
            msg += titolazione.PadRight(21, ' ');

            // Closing filler; of these two characters the receiver checks only the ')'.
            msg += "0)";

            MessRisp messaggio = new MessRisp();
            messaggio.Messaggio = msg;
            // In the expected echo, the command letters DPB become DVB and the filler "0)" becomes
            // "*)". A "0)" inside the title becomes "*)" too, which still matches the echoed "0".
            messaggio.Risposta = messaggio.Messaggio.Substring(0, 4) + "DVB" + messaggio.Messaggio.Substring(7).Replace("0)", "*)");
            return messaggio;
        }
        /// <summary>
        /// The read request is prefisso plus the three device digits and ')', for example the
        /// prefix followed by "125)"; no fixed echo is expected, so Risposta is empty.
        /// </summary>
        public MessRisp CreaMessaggioDownload(string prefisso)
        {
            MessRisp messaggio = new MessRisp();

            messaggio.Messaggio = prefisso;

            int valore1 = numDispositivo / 100;
            int valore2 = (numDispositivo / 10) % 10;
            int valore3 = numDispositivo % 10;

            messaggio.Messaggio += (char)(((int)'0') + valore1);
            messaggio.Messaggio += ((char)(((int)'0') + valore2)).ToString();
            messaggio.Messaggio += (char)(((int)'0') + valore3);


            messaggio.Messaggio += ")";
            messaggio.Risposta = "";
            return messaggio;
        }
        /// <summary>
        /// Decodes a reply by absolute index into this device's fields, without reading the device
        /// number at 9–11, then adds numDispositivo to the zone of linea whose number matches the
        /// decoded zone. Returns false when the string is too short for an index (the exception is
        /// caught) or when index 61 is not ')'; in both cases the fields assigned up to that point
        /// keep their new values.
        /// </summary>
        public bool RiceviMessaggioDownload(string msgRicevuto, LineaS441 linea)
        {
            try
            {
                char[] car = msgRicevuto.ToCharArray();

                // Each character minus '0' gives its digit; zone characters '0' and '7' give 0 *
                // 10 + 7 = 7.
                tDispositivo = (TipoDispositivo)(car[12] - '0');
                numZona = ((car[13] - '0') * 10) + (car[14] - '0');

                canaleFormula1 = (car[15] - '0');
                formula1 = ((car[16] - '0') * 10) + (car[17] - '0');

                canaleFormula2 = (car[18] - '0');
                formula2 = ((car[19] - '0') * 10) + (car[20] - '0');

                canaleFormula3 = (car[21] - '0');
                formula3 = ((car[22] - '0') * 10) + (car[23] - '0');

                canaleFormula4 = (car[24] - '0');
                formula4 = ((car[25] - '0') * 10) + (car[26] - '0');

                canaleFormula5 = (car[27] - '0');
                formula5 = ((car[28] - '0') * 10) + (car[29] - '0');

                // Each delay pair is turned back into one value by Globals.GetSecFromMinSec, the
                // counterpart of the conversion used when sending.
                ritardoAttivazioneCh1 = Globals.GetSecFromMinSec(car[30] - '0', car[31] - '0');
                ritardoAttivazioneCh2 = Globals.GetSecFromMinSec(car[32] - '0', car[33] - '0');
                ritardoAttivazioneCh3 = Globals.GetSecFromMinSec(car[34] - '0', car[35] - '0');
                ritardoAttivazioneCh4 = Globals.GetSecFromMinSec(car[36] - '0', car[37] - '0');

                // '0' means enabled, matching the inverted flag written by CreaMessaggioUpload.
                if (car[38] == '0')

                    abilitato = true;
                else
                    abilitato = false;

                // Indices 39 to 59 give the 21 title characters; the padding spaces are kept in
                // titolazione and the filler at index 60 is skipped.
                int ind = 39;

                titolazione = "";
                while (ind < 60)
                {
                    titolazione += car[ind];
                    ind++;
                }
                // Only the closing ')' is verified, and only after every field has already been
                // assigned.
                if (car[61] != ')')
                    return false;

                // When the line has no zone with this number nothing is registered, and the method
                // still returns true.
                ZonaDispositivo zona = linea.GetZoneFromNum(numZona);
                if (zona != null)
                {
                    // Contains keeps the list free of duplicates when the same reply is decoded
                    // again.
                    if (!zona.Dispositivi.Contains(numDispositivo))
                    {
                        zona.Dispositivi.Add(numDispositivo);
                    }
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Zone settings for a line: number, enable flag, type, title and the numbers of the devices
    /// assigned to it.
    /// </summary>
    [Serializable()]
    public class ZonaDispositivo
    {
        private bool abilitata;
        /// <summary>
        /// Filled by Dispositivo.RiceviMessaggioDownload; the constructor starts it as an empty
        /// list rather than null.
        /// </summary>
        private List<int> dispositivi;
        private int numZona;
        private TipoZona tZona;
        private string titolazione;

        public ZonaDispositivo()
        {
            numZona = 0;
            abilitata = false;
            titolazione = "";
            tZona = TipoZona.NA;
            dispositivi = new List<int>();
        }
        public int NumZonaDispositivo
        {
            get { return numZona; }
            set { numZona = value; }
        }
        public bool Abilitata
        {
            get
            {
                return abilitata;
            }
            set
            {
                abilitata = value;
            }
        }
        public string Titolazione
        {
            get
            {
                return titolazione;
            }
            set
            {
                titolazione = value;
            }
        }
        public TipoZona TZona
        {
            get
            {
                return tZona;
            }
            set
            {
                tZona = value;
            }
        }
        public List<int> Dispositivi
        {
            get
            {
                return dispositivi;
            }
            set
            {
                dispositivi = value;
            }
        }
        /// <summary>
        /// Sorts dispositivi in place each time it is read, then joins the numbers with ", " and
        /// drops the final separator; [5, 2] becomes "2, 5", and an empty list gives an empty
        /// string.
        /// </summary>
        public string sDispositivi
        {
            get
            {
                string elenco = "";
                dispositivi.Sort();
                foreach (int num in dispositivi)
                {
                    elenco += num + ", ";
                }
                if (elenco.Length >= 2)
                    elenco = elenco.Substring(0, (elenco.Length - 2));

                return elenco;
            }
        }
        /// <summary>
        /// The number alone when the title is empty, otherwise number, " - " and title; zone 3
        /// titled Ingresso gives "3 - Ingresso".
        /// </summary>
        public string sTitolazione
        {
            get
            {
                string ret = numZona.ToString();
                if (titolazione.Length > 0)
                    ret += " - " + titolazione;

                return ret;
            }
        }

        /// <summary>
        /// Appends two zone digits, the inverted enable flag, a type code and "00)" to prefisso;
        /// with a nine-character prefix the flag lands at index 11, the code at 12 and ')' at 15,
        /// as RiceviMessaggioDownload expects.
        /// </summary>
        public MessRisp CreaMessaggioUpload(string prefisso)
        {
            string msg = "";
            msg = prefisso;
            int valore1 = numZona / 10;
            int valore2 = numZona % 10;

            msg += (char)(((int)'0') + valore1);
            msg += ((char)(((int)'0') + valore2)).ToString();

            if (abilitata)
                msg += "0";
            else
                msg += "1";

            int tipoZona;

            // Type codes on the wire are SingoloConsenso 2, DoppioConsenso 3 and Tecnologica 5;
            // NA, NonUtilizzata and any other value all send 0.
            switch (tZona)
            {
                case TipoZona.NA:
                    tipoZona = 0;
                    break;
                case TipoZona.SingoloConsenso:
                    tipoZona = 2;
                    break;
                case TipoZona.DoppioConsenso:
                    tipoZona = 3;
                    break;
                case TipoZona.Tecnologica:
                    tipoZona = 5;
                    break;
                case TipoZona.NonUtilizzata:
                    tipoZona = 0;
                    break;
                default:
                    tipoZona = 0;
                    break;
            }
            msg += (char)(((int)'0') + tipoZona);

            msg += "00)";

            MessRisp messaggio = new MessRisp();
            messaggio.Messaggio = msg;
            // The echo swaps DPB for DVB and the filler "00)" for "**)"; Replace acts on every
            // occurrence in the string.
            messaggio.Risposta = messaggio.Messaggio.Replace("DPB", "DVB").Replace("00)", "**)");

            return messaggio;
        }
        public MessRisp CreaMessaggioDownload(string prefisso)
        {
            MessRisp messaggio = new MessRisp();

            messaggio.Messaggio = prefisso;

            // The % 100 keeps the tens digit within 0–9, so zone 123 gives 2 and 3 and is
            // requested as "23".
            int valore1 = numZona % 100 / 10;
            int valore2 = numZona % 10;

            messaggio.Messaggio += (char)(((int)'0') + valore1);
            messaggio.Messaggio += ((char)(((int)'0') + valore2)).ToString();


            messaggio.Messaggio += ")";
            messaggio.Risposta = "";
            return messaggio;
        }
        /// <summary>
        /// Reads only the inverted enable flag at index 11 and the type code at 12, then requires
        /// ')' at 15; the zone number is not read. A string too short for these indices throws,
        /// which is caught as false, possibly after the flag and type were already set.
        /// </summary>
        public bool RiceviMessaggioDownload(string msgRicevuto)
        {
            try
            {
                char[] car = msgRicevuto.ToCharArray();

                if (car[11] == '0')
                    abilitata = true;
                else
                    abilitata = false;

                switch (car[12])
                {
                    // '0' decodes to NonUtilizzata, so a zone sent as NA comes back as
                    // NonUtilizzata; any unknown character gives NA.
                    case '0':
                        tZona = TipoZona.NonUtilizzata;
                        break;
                    case '2':
                        tZona = TipoZona.SingoloConsenso;
                        break;
                    case '3':
                        tZona = TipoZona.DoppioConsenso;
                        break;
                    case '5':
                        tZona = TipoZona.Tecnologica;
                        break;
                    default:
                        tZona = TipoZona.NA;
                        break;
                }
                if (car[15] != ')')
                {
                    return false;
                }

                return true;
            }
            catch (Exception)
            { return false; }
        }
    }
}
