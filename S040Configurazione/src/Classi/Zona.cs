/*
 * Holds one zone's number, enabled state, type and title, plus the numbers of the sensors and
 * modules linked to it, and converts the state and type to and from short fixed-position messages.
 * sSensori, sModuli and sTitolazione build display text from those fields. The module list is also
 * filled from outside, because Modulo.RiceviMessaggioDownload adds module numbers to the matching
 * zone. The upload sends the zone number, enabled flag and type, while a received reply updates
 * only the flag and type and leaves the number, title and lists unchanged.
 */
using System;
using System.Collections.Generic;

namespace S040Configurazione.Classi
{
    [Serializable]
    public class Zona
    {
        /// <summary>
        /// Both lists start empty, so the joined-text properties return "" for a new zone.
        /// </summary>
        public Zona()
        {
            numZona = 0;
            abilitata = false;
            titolazione = "";
            tZona = TipoZona.NA;
            sensori = new List<int>();
            moduli = new List<int>();
        }

        public int NumZona
        {
            get { return numZona; }
            set { this.numZona = value; }
        }

        public bool Abilitata
        {
            get { return abilitata; }
            set { this.abilitata = value; }
        }

        public string Titolazione
        {
            get { return titolazione; }
            set { this.titolazione = value; }
        }

        public TipoZona TZona
        {
            get { return tZona; }
            set { this.tZona = value; }
        }

        public List<int> Sensori
        {
            get { return sensori; }
            set { this.sensori = value; }
        }

        public List<int> Moduli
        {
            get { return moduli; }
            set { this.moduli = value; }
        }

        /// <summary>
        /// Sorts the stored sensori list itself into ascending order, joins it with ", " and
        /// removes the trailing separator. For example, [5, 2, 9] gives "2, 5, 9". An empty list
        /// gives "" because the length check skips the trim.
        /// </summary>
        public string sSensori
        {
            get
            {
                string val = "";
                sensori.Sort();
                foreach (int sensore in sensori)
                {
                    val += sensore.ToString() + ", ";
                }
                if (val.Length >= 2)
                    val = val.Substring(0, val.Length - 2);
                return val;
            }
        }

        /// <summary>
        /// Works like sSensori but on moduli, and likewise reorders the stored list every time it
        /// is read.
        /// </summary>
        public string sModuli
        {
            get
            {
                string val = "";
                moduli.Sort();
                foreach (int modulo in moduli)
                {
                    val += modulo.ToString() + ", ";
                }
                if (val.Length >= 2)
                    val = val.Substring(0, val.Length - 2);
                return val;
            }
        }

        /// <summary>
        /// Gives the zone number, followed by " - " and the title when one is set. For example, 3
        /// with "Ingresso" gives "3 - Ingresso", and 3 with an empty title gives "3".
        /// </summary>
        public string sTitolazione
        {
            get
            {
                string val = numZona.ToString();
                if (titolazione.Length > 0)
                {
                    val +=  " - " + titolazione;
                }
                return val;
            }
        }

        /// <summary>
        /// Appends to prefisso the two-digit zone number, the flag ('0' when enabled) and the type
        /// character, then "00)". Type values are written as characters without adding 48 (0x32 is
        /// '2'). NA, NonUtilizzata and unknown types all send '0'.
        /// </summary>
        public MessRisp CreaMessaggioUpload(string prefisso)
        {

            /* (YDBppzzS00)  
            DB, i caratteri di programmazione
            pp, numero zona (01,NN)
            S, 0=zona attiva, 1=non attiva
            0, tipo zona (0=no, 2=singolo consenso, 3=doppio consenso, 5=tecnologica)
            (YDBp012101100 )
            */
            string mess = "";
            mess = prefisso;
            // Uses two digits only: zone 12 gives "12", and zones of 100 or more produce a
            // non-digit first character.
            int val1 = numZona / 10;
            int val2 = numZona % 10;
            mess += ((char)(val1 + 48)).ToString();
            mess += ((char)(val2 + 48)).ToString();
            if (abilitata == true)
                mess += '0';
            else
                mess += '1';
            switch(this.tZona)
            {
                case TipoZona.NA:
                    val1 = 0x30;
                    break;
                case TipoZona.SingoloConsenso:
                    val1 = 0x32;
                    break;
                case TipoZona.DoppioConsenso:
                    val1 = 0x33;
                    break;
                case TipoZona.Tecnologica:
                    val1 = (int)'5';
                    break;
                case TipoZona.NonUtilizzata:
                    val1 = 0x30;
                    break;
                default:
                    val1 = 0x30;
                    break;
            }
            mess += ((char)val1).ToString();
            mess += "00)";

            MessRisp ms = new MessRisp();
            ms.Messaggio = mess;
            // The expected reply swaps "DPB" for "DVB" and "00)" for "**)".
            ms.Risposta = ms.Messaggio.Replace("DPB", "DVB").Replace("00)", "**)");
            return ms;
        }

        /// <summary>
        /// Builds the read request from prefisso, the zone number reduced modulo 100 to two digits,
        /// and ')'. For example, zone 112 is requested as "12".
        /// </summary>
        public MessRisp CreaMessaggioDownload(string prefisso)
        {
            MessRisp messaggio = new MessRisp();
            messaggio.Messaggio = prefisso;
            int val1 = numZona % 100 / 10;
            int val2 = numZona % 10;
            messaggio.Messaggio += ((char)(val1 + 48)).ToString();
            messaggio.Messaggio += ((char)(val2 + 48)).ToString();
            messaggio.Messaggio += ")";
            messaggio.Risposta = "";
            return messaggio;
        }

        /// <summary>
        /// Reads the flag at index 11 and the type at 12, and requires ')' at 15. Indices 13–14 and
        /// the zone number are not checked. A '0' type reads as NonUtilizzata, so a zone uploaded
        /// as NA comes back as NonUtilizzata. The flag and type are already assigned when the ')'
        /// check fails, and a short or null message returns false through the catch.
        /// </summary>
        public bool RiceviMessaggioDownload(string msgRicevuto)
        {
            /* (YDBppzzS000)  
            DB, i caratteri di programmazione
            pp, numero zona (01,NN)
            S, 0=zona attiva, 1=non attiva
            0, tipo zona (0=no, 2=singolo consenso, 3=doppio consenso, 5=tecnologica)
            (YDBp012101100 )
            */
            try
            {
                char[] app = msgRicevuto.ToCharArray();
                if (app[11] == '0')
                    abilitata = true;
                else
                    abilitata = false;
                switch (app[12])
                {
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
                if (app[15] != ')')
                    return false;

                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }

        private bool abilitata;
        private List<int> moduli;
        private int numZona;
        private List<int> sensori;
        private TipoZona tZona;
        private string titolazione;

    }
}
