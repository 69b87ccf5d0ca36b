using System;
using System.Collections.Generic;
using System.Linq;

namespace S040Configurazione.Classi
{
    /// <summary>
    /// A line holding 99 sensors, 99 modules and 99 zones once CreaSMZ has run.
    /// </summary>
    [Serializable()]
    public class LineaS442
    {
        private int numLinea;
        private bool abilitata;
        private List<Modulo> moduli;
        private List<Sensore> sensori;

        private List<Zona> zone;
        /// <summary>
        /// The lists are created empty; the capacity only reserves space.
        /// </summary>
        public LineaS442()
        {
            numLinea = 1;
            abilitata = true;
            moduli = new List<Modulo>(99);
            sensori = new List<Sensore>(99);

            zone = new List<Zona>(99);
        }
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
        public List<Modulo> Moduli
        {
            get { return moduli; }
            set { moduli = value; }
        }
        public List<Sensore> Sensori
        {
            get { return sensori; }
            set { sensori = value; }
        }

        public List<Zona> Zone
        {
            get { return zone; }
            set { zone = value; }
        }
        /// <summary>
        /// Numbers each list from 1 to 99 in order, so item n sits at index n - 1, which
        /// RiceviMessaggioDownload relies on. A second call appends another 99 of each.
        /// </summary>
        public void CreaSMZ()
        {
            for (int i = 1; i <= 99; i++)
            {
                Modulo mod = new Modulo();
                mod.NumModulo = i;
                moduli.Add(mod);
            }
            for (int i = 1; i <= 99; i++)
            {
                Sensore sens = new Sensore();
                sens.NumSensore = i;
                sensori.Add(sens);
            }
            for (int i = 1; i <= 99; i++)
            {
                Zona zona = new Zona();
                zona.NumZona = i;
                zone.Add(zona);
            }
        }

        /// <summary>
        /// Linear search that returns null when no zone has that number. The sensor and module
        /// lookups below work the same way.
        /// </summary>
        public Zona GetZoneFromNum(int numZona)
        {
            foreach (Zona k in Zone)
            {
                if (k.NumZona == numZona)
                {
                    return k;
                }
            }
            return null;
        }

        public Sensore GetSensorFromNum(int numSensore)
        {
            foreach (Sensore s in sensori)
            {
                if (s.NumSensore == numSensore)
                {
                    return s;
                }
            }
            return null;
        }
        public Modulo GetModuleFromNum(int numModulo)
        {
            foreach (Modulo m in moduli)
            {
                if (m.NumModulo == numModulo)
                {
                    return m;
                }
            }
            return null;
        }
        /// <summary>
        /// Each record prefix is "(" + board name + command + kind letter + line digit. With a
        /// three-character name it is nine characters long, and the sensor parser reads its fields
        /// from index 9 onward.
        /// </summary>
        public void CreaMessaggiUploadSensori(string nomeScheda, ref List<MessRisp> messaggi)
        {
            string msg = "";

            // The line number is sent as '0' plus its value, so it must be within 0–9.
            msg = "(" + nomeScheda + "DPBS" + (char)(((int)'0') + NumLinea);
            foreach (Sensore s in sensori)
            {
                messaggi.Add(s.CreaMessaggioUpload(msg));
            }
        }
        public void CreaMessaggiUploadModuli(string nomeScheda, ref List<MessRisp> messaggi)
        {
            string msg = "";

            msg = "(" + nomeScheda + "DPBM" + (char)(((int)'0') + NumLinea);
            foreach (Modulo m in moduli)
            {
                messaggi.Add(m.CreaMessaggioUpload(msg));
            }
        }
        public void CreaMessaggiUploadZone(string nomeScheda, ref List<MessRisp> messaggi)
        {
            string msg = "";

            msg = "(" + nomeScheda + "DPBZ" + (char)(((int)'0') + NumLinea);
            foreach (Zona z in zone)
            {
                messaggi.Add(z.CreaMessaggioUpload(msg));
            }
        }
        /// <summary>
        /// Read requests carry DQB, and their replies are matched in RiceviMessaggioDownload.
        /// </summary>
        public void CreaMessaggiDownloadSensori(string nomeScheda, ref List<MessRisp> messaggi)
        {
            string msg = "";

            msg = "(" + nomeScheda + "DQBS" + (char)(((int)'0') + NumLinea);
            foreach (Sensore s in sensori)
            {
                messaggi.Add(s.CreaMessaggioDownload(msg));
            }
        }
        public void CreaMessaggiDownloadModuli(string nomeScheda, ref List<MessRisp> messaggi)
        {
            string msg = "";

            msg = "(" + nomeScheda + "DQBM" + (char)(((int)'0') + NumLinea);
            foreach (Modulo m in moduli)
            {
                messaggi.Add(m.CreaMessaggioDownload(msg));
            }
        }
        public void CreaMessaggiDownloadZone(string nomeScheda, ref List<MessRisp> messaggi)
        {
            string msg = "";

            msg = "(" + nomeScheda + "DQBZ" + (char)(((int)'0') + NumLinea);
            foreach (Zona z in zone)
            {
                messaggi.Add(z.CreaMessaggioDownload(msg));
            }
        }
        /// <summary>
        /// Routes a reply by the kind letter at index 7. The number in the reply must equal the one
        /// in the request ms: three digits at 9–11 for sensors and modules, two at 9–10 for zones.
        /// </summary>
        public bool RiceviMessaggioDownload(MessRisp ms, string msgRicevuto)
        {
            try
            {
                char[] car = msgRicevuto.ToCharArray();
                char[] carIndirizzo = ms.Messaggio.ToCharArray();

                bool ok = true;
                int numRicevuto, numInviato;
                switch (car[7])
                {
                    case 'S':
                        numRicevuto = ((car[9] - '0') * 100) + ((car[10] - '0') * 10) + (car[11] - '0');
                        numInviato = ((carIndirizzo[9] - '0') * 100) + ((carIndirizzo[10] - '0') * 10) + (carIndirizzo[11] - '0');

                        if (numInviato == numRicevuto)
                        {
                            // Number n maps to index n - 1. A number of 0 or above the list size
                            // throws, and the catch turns that into false.
                            ok = sensori[numRicevuto - 1].RiceviMessaggioDownload(msgRicevuto, this);
                        }
                        else
                        {
                            ok = false;
                        }
                        break;
                    case 'M':
                        numRicevuto = ((car[9] - '0') * 100) + ((car[10] - '0') * 10) + (car[11] - '0');
                        numInviato = ((carIndirizzo[9] - '0') * 100) + ((carIndirizzo[10] - '0') * 10) + (carIndirizzo[11] - '0');

                        if (numInviato == numRicevuto)
                        {
                            ok = moduli[numRicevuto - 1].RiceviMessaggioDownload(msgRicevuto, this);
                        }
                        else
                        {
                            ok = false;
                        }
                        break;
                    case 'Z':
                        numRicevuto = ((car[9] - '0') * 10) + (car[10] - '0');
                        numInviato = ((carIndirizzo[9] - '0') * 10) + (carIndirizzo[10] - '0');

                        if (numInviato == numRicevuto)
                        {
                            ok = zone[numRicevuto - 1].RiceviMessaggioDownload(msgRicevuto);
                        }
                        else
                        {
                            ok = false;
                        }
                        break;
                    default:
                        ok = false;
                        break;
                }
                return ok;
            }
            catch (Exception)
            { return false; }
        }
    }
    /// <summary>
    /// A sensor on a line, written and read as a fixed-width record.
    /// </summary>
    [Serializable()]
    public class Sensore
    {
        private bool abilitato;
        private ModelloSensore mSensore;
        private int numSensore;
        private int numZona;
        private TipoSensore tSensore;
        private string titolazione;
        public Sensore()
        {
            numSensore = 0;
            tSensore = TipoSensore.NA;
            mSensore = ModelloSensore.NA;
            abilitato = false;
            numZona = 0;
            titolazione = "";
        }
        public int NumSensore
        {
            get
            {
                return numSensore;
            }
            set
            {
                numSensore = value;
            }
        }
        public TipoSensore TSensore
        {
            get
            {
                return tSensore;
            }
            set
            {
                tSensore = value;
            }
        }
        public ModelloSensore MSensore
        {
            get
            {
                return mSensore;
            }
            set
            {
                mSensore = value;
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
            get
            {
                return numZona;
            }
            set
            {
                numZona = value;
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
        /// <summary>
        /// Write record: prefix, three-digit number, type code, two-digit zone, inverted enable
        /// flag ("0" enabled), a 21-character title and the filler "0" before ")". A title over 21
        /// characters is not cut and lengthens the record.
        /// </summary>
        public MessRisp CreaMessaggioUpload(string prefisso)
        {
            MessRisp messaggio = new MessRisp();
            messaggio.Messaggio = prefisso;

            int valore1 = numSensore / 100;
            int valore2 = (numSensore / 10) % 10;
            int valore3 = numSensore % 10;

            messaggio.Messaggio += (char)(((int)'0') + valore1);
            messaggio.Messaggio += ((char)(((int)'0') + valore2)).ToString();
            messaggio.Messaggio += (char)(((int)'0') + valore3);

            int tipoDispositivo;

            // Type codes run from 1 to 6, with NA and unknown values both sent as 1. The model is
            // not sent.
            switch (tSensore)
            {
                case TipoSensore.NA:
                    tipoDispositivo = 1;
                    break;
                case TipoSensore.Automatico:
                    tipoDispositivo = 2;
                    break;
                case TipoSensore.FiammaUV:
                    tipoDispositivo = 3;
                    break;
                case TipoSensore.FiammaIR:
                    tipoDispositivo = 4;
                    break;
                case TipoSensore.CavoTermosensibile:
                    tipoDispositivo = 5;
                    break;
                case TipoSensore.BaseIndirizzata:
                    tipoDispositivo = 6;
                    break;
                default:
                    tipoDispositivo = 1;
                    break;
            }
            messaggio.Messaggio += (char)(((int)'0') + tipoDispositivo);

            valore2 = (numZona / 10);
            valore3 = numZona % 10;

            messaggio.Messaggio += (char)(((int)'0') + valore2);
            messaggio.Messaggio += ((char)(((int)'0') + valore3)).ToString();

            if (abilitato)
                messaggio.Messaggio += "0";
            else
                messaggio.Messaggio += "1";

            messaggio.Messaggio += titolazione.PadRight(21, ' ');
            messaggio.Messaggio += "0)";

            // In the expected echo, DPB becomes DVB and the filler "0)" becomes "*)". A "0)" inside
            // the title becomes "*)" too, which still matches the echoed "0".
            messaggio.Risposta = messaggio.Messaggio.Substring(0, 4) + "DVB" + messaggio.Messaggio.Substring(7).Replace("0)", "*)");
            return messaggio;
        }
        public MessRisp CreaMessaggioDownload(string prefisso)
        {
            MessRisp messaggio = new MessRisp();

            messaggio.Messaggio = prefisso;

            int valore1 = numSensore / 100;
            int valore2 = (numSensore / 10) % 10;
            int valore3 = numSensore % 10;

            messaggio.Messaggio += (char)(((int)'0') + valore1);
            messaggio.Messaggio += ((char)(((int)'0') + valore2)).ToString();
            messaggio.Messaggio += (char)(((int)'0') + valore3);


            messaggio.Messaggio += ")";
            messaggio.Risposta = "";
            return messaggio;
        }
        /// <summary>
        /// Parses a sensor reply: type code at 12, zone 13–14, enable flag 15, title 16–36 and ')'
        /// at 38. The filler at 37 is not checked. Returns false on a short or malformed reply.
        /// </summary>
        public bool RiceviMessaggioDownload(string msgRicevuto, LineaS442 linea)
        {
            try
            {
                char[] car = msgRicevuto.ToCharArray();
                // The model is derived from the type code, so any model set locally is replaced.
                // Code 2 gives R102, 4 gives R104, 3 and 5 give Sconosciuto, 6 gives
                // BaseIndirizzata and 1 gives NA. An unknown code gives type NA with model
                // Sconosciuto.
                switch (car[12])
                {
                    case '1':
                        tSensore = TipoSensore.NA;
                        mSensore = ModelloSensore.NA;
                        break;
                    case '2':
                        tSensore = TipoSensore.Automatico;
                        mSensore = ModelloSensore.R102;
                        break;
                    case '3':
                        tSensore = TipoSensore.FiammaUV;
                        mSensore = ModelloSensore.Sconosciuto;
                        break;
                    case '4':
                        tSensore = TipoSensore.FiammaIR;
                        mSensore = ModelloSensore.R104;
                        break;
                    case '5':
                        tSensore = TipoSensore.CavoTermosensibile;
                        mSensore = ModelloSensore.Sconosciuto;
                        break;
                    case '6':
                        tSensore = TipoSensore.BaseIndirizzata;
                        mSensore = ModelloSensore.BaseIndirizzata;
                        break;
                    default:
                        tSensore = TipoSensore.NA;
                        mSensore = ModelloSensore.Sconosciuto;
                        break;
                }
                // Fields are overwritten before the ')' is checked, so a false return can leave
                // the sensor partly updated.
                numZona = ((car[13] - '0') * 10) + (car[14] - '0');
                if (car[15] == '0')
                    abilitato = true;
                else
                    abilitato = false;

                int ind = 16;

                // The title is kept with its padding spaces.
                titolazione = "";
                while (ind < 37)
                {
                    titolazione += car[ind];
                    ind++;
                }
                if (car[38] != ')')
                    return false;

                // Adds the sensor to the zone it names, without duplicates. Nothing happens if the
                // line has no such zone. The sensor stays listed in any zone it was in before.
                Zona zona = linea.GetZoneFromNum(numZona);
                if (zona != null)
                {
                    if (!zona.Sensori.Contains(numSensore))
                    {
                        zona.Sensori.Add(numSensore);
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
}
