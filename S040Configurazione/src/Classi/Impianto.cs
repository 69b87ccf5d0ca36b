/*
 * Models an installation: the central's name and type, delay timers, flags, serial port settings,
 * a module list and up to 20 scales. The class builds the text commands for the central as
 * MessRisp objects, each framed by "(" and ")" and usually led by the central name.
 * RiceviMessaggioDownload parses a reply and overwrites this object's fields from it, reading
 * whichever layout the upload builder writes for the current central type. Several methods read
 * Globals.Impianto instead of this instance, so their results match this object only when it is
 * that global instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace S040Configurazione.Classi
{
    [Serializable()]
    public class Impianto
    {
        private string descrizione;
        private bool esclusioneSirene;
        private bool modBilancie;
        private bool modSetteSchede;
        private string nomeCentrale;
        private string nomeFile;
        private int numeroPannelli;
        private string percorsoFile;
        private bool presidiata;
        private int ritardoRele;
        private int ritardoSirena1;
        private int ritardoSirena2;
        private int ritardoT1;
        private int ritardoT2;
        private List<Scheda> schede;
        private bool serialeMS;
        private bool serialePrint;
        private bool serialeRem;
        private bool teletrasmissione;
        private string tipoCentrale;
        private List<Bilancia> bilancie;
        /// <summary>
        /// Set to true both here and in the constructor.
        /// </summary>
        private bool serialePc = true;

        public Impianto()
        {
            // The central type is stored as the enum member's name, and other code compares it
            // against Enum.GetName results.
            tipoCentrale = Enum.GetName(typeof(TipoCentrale), S040Configurazione.Classi.TipoCentrale.DF40);
            nomeCentrale = "aaa";
            teletrasmissione = true;
            presidiata = false;
            ritardoRele = 0;
            ritardoSirena1 = 0;
            ritardoSirena2 = 0;
            ritardoT1 = 0;
            ritardoT2 = 0;
            descrizione = "";
            modSetteSchede = false;
            nomeFile = "";
            percorsoFile = "";
            esclusioneSirene = false;
            numeroPannelli = 0;
            serialePc = true;
            serialePrint = false;
            serialeMS = false;
            serialeRem = false;
            schede = new List<Scheda>();
            // The capacity of 20 only preallocates, so the list starts empty;
            // ControllaElencoBilancie keeps the count at 20 or fewer.
            bilancie = new List<Bilancia>(20);
        }

        public string TipoCentrale
        {
            get { return tipoCentrale; }
            set { tipoCentrale = value; }
        }

        public string NomeCentrale
        {
            get { return nomeCentrale; }
            set { nomeCentrale = value; }
        }

        public bool Teletrasmissione
        {
            get { return teletrasmissione; }
            set { teletrasmissione = value; }
        }

        public bool Presidiata
        {
            get { return presidiata; }
            set { presidiata = value; }
        }

        public int RitardoRele
        {
            get { return ritardoRele; }
            set { ritardoRele = value; }
        }

        public int RitardoSirena1
        {
            get { return ritardoSirena1; }
            set { ritardoSirena1 = value; }
        }

        public int RitardoSirena2
        {
            get { return ritardoSirena2; }
            set { ritardoSirena2 = value; }
        }

        public int RitardoT1
        {
            get { return ritardoT1; }
            set { ritardoT1 = value; }
        }

        public int RitardoT2
        {
            get { return ritardoT2; }
            set { ritardoT2 = value; }
        }

        public string Descrizione
        {
            get { return descrizione; }
            set { descrizione = value; }
        }

        public bool ModBilancie
        {
            get { return modBilancie; }
            set { modBilancie = value; }
        }

        public bool ModSetteSchede
        {
            get { return modSetteSchede; }
            set { modSetteSchede = value; }
        }

        public string NomeFile
        {
            get { return nomeFile; }
            set { nomeFile = value; }
        }

        public string PercorsoFile
        {
            get { return percorsoFile; }
            set { percorsoFile = value; }
        }

        public List<Scheda> Schede
        {
            get { return schede; }
            set { schede = value; }
        }

        public bool EsclusioneSirene
        {
            get { return esclusioneSirene; }
            set { esclusioneSirene = value; }
        }

        public int NumeroPannelli
        {
            get { return numeroPannelli; }
            set { numeroPannelli = value; }
        }

        public bool SerialePc
        {
            // The getter returns true whatever was set; the setter changes only the field, which
            // the upload message reads directly.
            get { return true; }
            set { serialePc = value; }
        }

        public bool SerialePrint
        {
            get { return serialePrint; }
            set { serialePrint = value; }
        }

        public bool SerialeMS
        {
            get { return serialeMS; }
            set { serialeMS = value; }
        }

        public bool SerialeRem
        {
            get { return serialeRem; }
            set { serialeRem = value; }
        }

        public string sDescrizione
        {
            get
            {
                // The description is appended only when it is non-empty. Example: name "abc" and
                // description "Main" give "abc - Main", while an empty description gives "abc".
                string testo = nomeCentrale;
                if (descrizione.Length > 0)
                    testo = testo + " - " + descrizione;
                return testo;
            }
        }

        public List<Bilancia> Bilancie
        {
            get { return bilancie; }
            set { bilancie = value; }
        }

        public void ControllaElencoBilancie()
        {
            // Bilancie.Count is re-read on each pass, so every removal shrinks the bound. Entries
            // past the 20th are removed and the rest are renumbered 1 to 20 by position. Example:
            // with 22 scales, index 20 is removed twice and numbers 1..20 are written.
            for (int numero = 1; numero <= Bilancie.Count; numero++)
            {
                if (numero > 20)
                {
                    Bilancie.RemoveAt(numero - 1);
                    // The decrement cancels the loop's increment, so the item that shifted into
                    // the removed slot is checked next.
                    numero--;
                }
                else
                {
                    Bilancie[numero - 1].Numero = numero;
                }
            }
        }

        public Scheda GetModuleFromName(string nomeScheda)
        {
            // An empty name returns null without searching.
            if (nomeScheda == "")
                return null;

            // This searches the global installation's list, not this instance's, and returns the
            // first match or null.
            List<Scheda> trovate = Globals.Impianto.Schede.Where(s => s.NomeScheda == nomeScheda).ToList();
            if (trovate.Count > 0)
                return trovate.First();
            return null;
        }

        /// <summary>
        /// Unlike the other overload, this searches this instance's list. indice is written only
        /// when a match is found, so the caller's value stays unchanged on a miss.
        /// </summary>
        public Scheda GetModuleFromName(string nomeScheda, ref int indice)
        {
            if (nomeScheda == "")
                return null;

            Scheda trovata = null;
            for (int i = 0; i < schede.Count; i++)
            {
                if (schede[i].NomeScheda == nomeScheda)
                {
                    trovata = schede[i];
                    indice = i;
                    break;
                }
            }
            return trovata;
        }

        /// <summary>
        /// Replaces the first module with the same name. If no module has that name, the list is
        /// left unchanged and nothing is added.
        /// </summary>
        public void SetModule(Scheda scheda)
        {
            for (int i = 0; i < schede.Count; i++)
            {
                if (schede[i].NomeScheda == scheda.NomeScheda)
                {
                    schede[i] = scheda;
                    return;
                }
            }
        }

        /// <summary>
        /// Builds the configuration upload. The main message carries the module slots, flags and
        /// delays; when scales are enabled on the global instance, one write message per scale
        /// follows it.
        /// </summary>
        public List<MessRisp> CreaMessaggioUploadConfigurazione()
        {
            var messaggi = new List<MessRisp>();
            var messaggio = new MessRisp();
            int minuti = 0;
            int secondi = 0;
            int decine = 0;
            int unita = 0;

            // The tag depends on the seven-module flag, and the central name appears both before
            // and after it.
            if (modSetteSchede)
                messaggio.Messaggio = "(" + nomeCentrale + "DPBI" + nomeCentrale;
            else
                messaggio.Messaggio = "(" + nomeCentrale + "DPBY" + nomeCentrale;

            // Each name takes one slot. The padding uses three characters per slot, and the
            // download parser reads names in three-character steps.
            foreach (Scheda scheda in schede)
                messaggio.Messaggio += scheda.NomeScheda;

            // Pads to 7 or 26 slots. Example: 5 modules in seven-module mode add two "---". With
            // more modules than slots, nothing is padded and nothing is cut.
            int totaleSchede = modSetteSchede ? 7 : 26;
            for (int i = schede.Count; i < totaleSchede; i++)
                messaggio.Messaggio += "---";

            // Teletransmission on is written as "0", and the download parser reads it back the
            // same way.
            messaggio.Messaggio += teletrasmissione ? "0" : "1";

            // The layout is chosen by the global central type, not by this instance's field.
            if (Globals.Impianto.TipoCentrale == Enum.GetName(typeof(TipoCentrale), S040Configurazione.Classi.TipoCentrale.S040))
            {
                messaggio.Messaggio += presidiata ? "0" : "1";
                messaggio.Messaggio += "1";

                // Each delay is split into minutes and seconds. Each part is written as the
                // character with code 48+v, so 0–9 become '0'–'9'. The ToString on the second char
                // makes + a string concatenation; two chars alone would add up to an int.
                Globals.GetMinSecFromSec(ritardoRele, ref minuti, ref secondi);
                messaggio.Messaggio += (char)(48 + minuti) + ((char)(48 + secondi)).ToString();
                Globals.GetMinSecFromSec(ritardoSirena1, ref minuti, ref secondi);
                messaggio.Messaggio += (char)(48 + minuti) + ((char)(48 + secondi)).ToString();
                Globals.GetMinSecFromSec(ritardoT1, ref minuti, ref secondi);
                messaggio.Messaggio += (char)(48 + minuti) + ((char)(48 + secondi)).ToString();
                Globals.GetMinSecFromSec(ritardoT2, ref minuti, ref secondi);
                messaggio.Messaggio += (char)(48 + minuti) + ((char)(48 + secondi)).ToString();

                // The three fixed characters and the panel count are written here but are not read
                // back by the S040 parser.
                messaggio.Messaggio += "100";
                messaggio.Messaggio += (char)(48 + numeroPannelli);
                messaggio.Messaggio += ")";
                // The expected reply is set to the sent text itself.
                messaggio.Risposta = messaggio.Messaggio;
                messaggi.Add(messaggio);
            }
            else
            {
                // Here a true flag is written as "1", the opposite of the teletransmission
                // encoding above.
                messaggio.Messaggio += esclusioneSirene ? "1" : "0";
                messaggio.Messaggio += (char)(48 + numeroPannelli);

                // The three-argument overload gives minutes, tens and units, so each delay takes
                // three characters. The order is relay, siren 1, siren 2, with T1 and T2 left out
                // of this layout.
                Globals.GetMinSecFromSec(ritardoRele, ref minuti, ref decine, ref unita);
                messaggio.Messaggio += (char)(48 + minuti) + ((char)(48 + decine)).ToString() + (char)(48 + unita);
                Globals.GetMinSecFromSec(ritardoSirena1, ref minuti, ref decine, ref unita);
                messaggio.Messaggio += (char)(48 + minuti) + ((char)(48 + decine)).ToString() + (char)(48 + unita);
                Globals.GetMinSecFromSec(ritardoSirena2, ref minuti, ref decine, ref unita);
                messaggio.Messaggio += (char)(48 + minuti) + ((char)(48 + decine)).ToString() + (char)(48 + unita);

                // Reads the field, not the SerialePc property.
                messaggio.Messaggio += serialePc ? "1" : "0";
                messaggio.Messaggio += serialePrint ? "1" : "0";
                messaggio.Messaggio += serialeMS ? "1" : "0";
                messaggio.Messaggio += serialeRem ? "1" : "0";
                messaggio.Messaggio += ")";
                messaggio.Risposta = messaggio.Messaggio;
                messaggi.Add(messaggio);

                if (Globals.Impianto.ModBilancie)
                {
                    // Each scale's Numero is passed on, and CreaMessaggioWriteBilancia looks the
                    // scale up again by that number.
                    foreach (Bilancia bilancia in Globals.Impianto.Bilancie)
                        messaggi.Add(CreaMessaggioWriteBilancia(bilancia.Numero));
                }
            }

            return messaggi;
        }

        public MessRisp CreaMessaggioDownloadArchivio()
        {
            // "???" takes the place of a three-digit event number. No reply text is expected.
            string testo = "(" + nomeCentrale + "6MQT???)";
            return new MessRisp { Messaggio = testo, Risposta = string.Empty, Command = CommandType.DownloadRegistro };
        }

        public MessRisp CreaMessaggioDownloadArchivio(int numero)
        {
            // The number is zero-padded to three digits, so 7 gives "007".
            string testo = "(" + nomeCentrale + "6MQT" + numero.ToString("000") + ")";
            return new MessRisp { Messaggio = testo, Risposta = "", Command = CommandType.DownloadRegistro };
        }

        public MessRisp CreaMessaggioReset()
        {
            string testo = "(" + nomeCentrale + "4r700)";
            return new MessRisp { Messaggio = testo, Risposta = testo, Command = CommandType.Reset };
        }

        public MessRisp CreaMessaggioSyncDateTime()
        {
            DateTime adesso = DateTime.Now;
            // Uses local time, and the central character is fixed to 'a'.
            string testo = GetImpostaOrologio('a', adesso.Year, adesso.Month, adesso.Day, adesso.Hour, adesso.Minute, adesso.Second);
            return new MessRisp { Messaggio = testo, Risposta = testo, Command = CommandType.SyncClock };
        }

        /// <summary>
        /// Each field gets zeros prepended and keeps its last two characters. Month 3 becomes "003"
        /// and then "03", and the year keeps only its last two digits. Fields go out in the order
        /// day, month, year, hour, minute, second, after a fixed "(aa" prefix and the given central
        /// character.
        /// </summary>
        public static string GetImpostaOrologio(char centrale, int year, int month, int day, int hour, int minute, int second)
        {
            string anno = "0000" + year;
            string mese = "00" + month;
            string giorno = "00" + day;
            string ora = "00" + hour;
            string minuti = "00" + minute;
            string secondi = "00" + second;

            return "(aa" + centrale + "CPI"
                + giorno.Substring(giorno.Length - 2, 2)
                + mese.Substring(mese.Length - 2, 2)
                + anno.Substring(anno.Length - 2, 2)
                + ora.Substring(ora.Length - 2, 2)
                + minuti.Substring(minuti.Length - 2, 2)
                + secondi.Substring(secondi.Length - 2, 2)
                + ")";
        }

        public MessRisp CreaMessaggioSerialNumber(string nomeScheda)
        {
            // This command is led by the module name, not the central name.
            string testo = "(" + nomeScheda + "SEE)";
            return new MessRisp { Messaggio = testo, Risposta = testo, Command = CommandType.SerialNumer };
        }

        public string CreaMessaggioReadBilancia(int numero)
        {
            string testo = "(" + Globals.Impianto.NomeCentrale + "DQBB";
            // The number is written as a tens digit and a units digit, so 7 gives "07". The global
            // central name is used.
            testo += (numero / 10).ToString();
            testo += (numero % 10).ToString();
            testo += ")";
            return testo;
        }

        public MessRisp CreaMessaggioWriteBilancia(int numero)
        {
            var messaggio = new MessRisp();
            string testo = "(" + Globals.Impianto.NomeCentrale + "DPBB";
            testo += (numero / 10).ToString();
            testo += (numero % 10).ToString();

            // A scale with this number must exist in the global list, or bilancia is null. Each
            // weight is scaled by 100, truncated and padded to five digits, so a tare of 12.345
            // gives 1234 and then "01234".
            Bilancia bilancia = Globals.Impianto.Bilancie.Find(b => b.Numero == numero);
            testo += ((int)(bilancia.PesoTara * 100m)).ToString("00000");
            testo += ((int)(bilancia.PesoNetto * 100m)).ToString("00000");
            testo += ")";

            messaggio.Messaggio = testo;
            messaggio.Risposta = testo;
            return messaggio;
        }

        public MessRisp CreaMessaggioRele(string nomeScheda, int numeroRele, bool onOff)
        {
            string testo;
            // Names starting with "k" use the R variants and all others the O variants. The relay
            // number is prefixed with "0", so relay 3 gives "03".
            if (nomeScheda.StartsWith("k"))
            {
                if (onOff)
                    testo = "(" + nomeScheda + "5AYR0" + numeroRele + ")";
                else
                    testo = "(" + nomeScheda + "5ANR0" + numeroRele + ")";
            }
            else if (onOff)
            {
                testo = "(" + nomeScheda + "5AYO0" + numeroRele + ")";
            }
            else
            {
                testo = "(" + nomeScheda + "5ANO0" + numeroRele + ")";
            }
            return new MessRisp { Messaggio = testo, Risposta = testo, Command = CommandType.TestRele443 };
        }

        public List<MessRisp> CreaMessaggioDownloadConfigurazione()
        {
            var messaggi = new List<MessRisp>();
            string testo;
            // The request tag follows the seven-module flag. An empty Risposta means no fixed
            // reply text is expected.
            if (modSetteSchede)
                testo = "(" + nomeCentrale + "DQBI)";
            else
                testo = "(" + nomeCentrale + "DQBY)";

            var messaggio = new MessRisp();
            messaggio.Messaggio = testo;
            messaggio.Risposta = "";
            messaggi.Add(messaggio);

            // One read request per scale follows the main request, built from the global scale
            // list.
            if (Globals.Impianto.ModBilancie)
            {
                foreach (Bilancia bilancia in Globals.Impianto.Bilancie)
                    messaggi.Add(new MessRisp(Globals.Impianto.CreaMessaggioReadBilancia(bilancia.Numero)));
            }

            return messaggi;
        }

        /// <summary>
        /// Returns true when the reply is recognised and parsed. Any exception, such as a short or
        /// malformed reply, is logged and gives false. Fields already changed before the failure
        /// stay changed; for example, schede may already be cleared.
        /// </summary>
        public bool RiceviMessaggioDownload(MessRisp ms, string msgRicevuto)
        {
            try
            {
                char[] caratteri = msgRicevuto.ToCharArray();
                int maxSchede = 26;
                int minuti, secondi;

                if (caratteri[0] != '(')
                    return false;

                // Characters 1–3 overwrite the central name before the tag is checked, so even
                // archive or unrecognised replies change it.
                nomeCentrale = string.Concat(caratteri[1], caratteri[2].ToString(), caratteri[3]);

                // The seven characters at index 4 hold the four-letter tag plus the name just
                // read. Both tags are accepted, whatever the current seven-module flag.
                if (msgRicevuto.Substring(4, 7) == "DVBI" + nomeCentrale || msgRicevuto.Substring(4, 7) == "DVBY" + nomeCentrale)
                {
                    schede.Clear();
                    int pos = 11;
                    // Names are read in three-character steps from index 11 until a '0' or '1' is
                    // met. That character is the teletransmission flag, so a slot starting with
                    // '0' or '1' would end the list early. Slots equal to "---" are skipped, and
                    // modules past 26 are dropped.
                    for (; caratteri[pos] != '0' && caratteri[pos] != '1'; pos += 3)
                    {
                        string nome = string.Concat(caratteri[pos], caratteri[pos + 1].ToString(), caratteri[pos + 2]);
                        if (nome != "---" && schede.Count < maxSchede)
                        {
                            // The first letter picks the module class, and each class gets its
                            // lines, relays, channels or outputs built. "l" gets none of these. An
                            // unknown letter returns false, leaving the list partly rebuilt.
                            switch (nome.Substring(0, 1))
                            {
                                case "m":
                                    var s441 = new SchedaS441();
                                    s441.CreaLinee();
                                    s441.TScheda = TipoScheda.S441;
                                    s441.NomeScheda = nome;
                                    schede.Add(s441);
                                    break;
                                case "i":
                                    var s448 = new SchedaS448();
                                    s448.CreaLinee();
                                    s448.TScheda = TipoScheda.S448;
                                    s448.NomeScheda = nome;
                                    schede.Add(s448);
                                    break;
                                case "j":
                                    var s442 = new SchedaS442();
                                    s442.CreaLinee();
                                    s442.TScheda = TipoScheda.S442;
                                    s442.NomeScheda = nome;
                                    schede.Add(s442);
                                    break;
                                case "k":
                                    var s443 = new SchedaS443();
                                    s443.CreaRele();
                                    s443.TScheda = TipoScheda.S443;
                                    s443.NomeScheda = nome;
                                    schede.Add(s443);
                                    break;
                                case "l":
                                    var s444 = new SchedaS444();
                                    s444.TScheda = TipoScheda.S444;
                                    s444.NomeScheda = nome;
                                    schede.Add(s444);
                                    break;
                                case "n":
                                    var s500 = new SchedaS500();
                                    s500.CreaCanali();
                                    s500.TScheda = TipoScheda.S500;
                                    s500.NomeScheda = nome;
                                    schede.Add(s500);
                                    break;
                                case "o":
                                    var s453 = new SchedaS453();
                                    s453.CreaOutput();
                                    s453.TScheda = TipoScheda.S453;
                                    s453.NomeScheda = nome;
                                    schede.Add(s453);
                                    break;
                                default:
                                    return false;
                            }
                        }
                    }

                    // The flag is derived from the number of slots read. Example: 7 slots leave
                    // pos at 32, and (32−11)/3 = 7 gives true; 26 slots give false.
                    modSetteSchede = (pos - 11) / 3 <= 7;
                    teletrasmissione = caratteri[pos] == '0';
                    pos++;

                    if (Globals.Impianto.TipoCentrale == Enum.GetName(typeof(TipoCentrale), S040Configurazione.Classi.TipoCentrale.S040))
                    {
                        presidiata = caratteri[pos] == '0';
                        // Skips the presidiata character and the constant "1" that the upload
                        // writes after it.
                        pos += 2;

                        // Subtracting 48 undoes the upload's character encoding for minutes and
                        // seconds. The four delays are read in the same order they were written.
                        minuti = caratteri[pos] - 48;
                        secondi = caratteri[pos + 1] - 48;
                        ritardoRele = Globals.GetSecFromMinSec(minuti, secondi);
                        pos += 2;

                        minuti = caratteri[pos] - 48;
                        secondi = caratteri[pos + 1] - 48;
                        ritardoSirena1 = Globals.GetSecFromMinSec(minuti, secondi);
                        pos += 2;

                        minuti = caratteri[pos] - 48;
                        secondi = caratteri[pos + 1] - 48;
                        ritardoT1 = Globals.GetSecFromMinSec(minuti, secondi);
                        pos += 2;

                        minuti = caratteri[pos] - 48;
                        secondi = caratteri[pos + 1] - 48;
                        ritardoT2 = Globals.GetSecFromMinSec(minuti, secondi);
                        pos += 2;
                    }
                    else
                    {
                        // Fields are read in upload order: siren exclusion, panel count, three
                        // three-character delays, then four serial flags.
                        esclusioneSirene = caratteri[pos++] == '1';
                        numeroPannelli = caratteri[pos++] - 48;

                        minuti = caratteri[pos++] - 48;
                        // Tens and units rebuild the seconds, so '1','3','0' gives 1 minute and 30
                        // seconds, which are passed to GetSecFromMinSec.
                        secondi = (caratteri[pos++] - 48) * 10;
                        secondi += caratteri[pos++] - 48;
                        ritardoRele = Globals.GetSecFromMinSec(minuti, secondi);

                        minuti = caratteri[pos++] - 48;
                        secondi = (caratteri[pos++] - 48) * 10;
                        secondi += caratteri[pos++] - 48;
                        ritardoSirena1 = Globals.GetSecFromMinSec(minuti, secondi);

                        minuti = caratteri[pos++] - 48;
                        secondi = (caratteri[pos++] - 48) * 10;
                        secondi += caratteri[pos++] - 48;
                        ritardoSirena2 = Globals.GetSecFromMinSec(minuti, secondi);

                        serialePc = caratteri[pos++] == '1';
                        serialePrint = caratteri[pos++] == '1';
                        serialeMS = caratteri[pos++] == '1';
                        serialeRem = caratteri[pos++] == '1';
                    }
                }
                else if (msgRicevuto.Substring(4, 4) == "DVBB")
                {
                    int numeroBilancia = Convert.ToInt32(msgRicevuto.Substring(8, 2));
                    // Digits 8–9 give the scale number. The reply is used only when its first ')'
                    // is at index 30; otherwise it is ignored and true is still returned.
                    if (msgRicevuto.IndexOf(')') == 30)
                    {
                        decimal tara;
                        decimal netto;
                        // Tare is read from characters 10–14 and net from 15–19, each divided by
                        // 100, so "01234" gives 12.34. A failed TryParse leaves 0.
                        decimal.TryParse(msgRicevuto.Substring(10, 5), out tara);
                        tara /= 100m;
                        decimal.TryParse(msgRicevuto.Substring(15, 5), out netto);
                        netto /= 100m;

                        // An unknown scale number leaves bilancia null; the exception that follows
                        // is caught and gives false.
                        Bilancia bilancia = bilancie.Find(b => b.Numero == numeroBilancia);
                        bilancia.PesoNetto = netto;
                        bilancia.PesoTara = tara;
                    }
                }
                else
                {
                    if (msgRicevuto.Substring(4, 4) == "6MQT")
                    {
                        // The event number is three digits at 8–10. A ')' at index 11 means no
                        // event text, so true is returned without storing anything.
                        int numeroEvento = Convert.ToInt32(msgRicevuto.Substring(8, 3));
                        if (msgRicevuto.IndexOf(')') != 11)
                        {
                            // Reaching here with no ')' at all makes both searches give −1, so
                            // false is returned. Otherwise the text between index 11 and the last
                            // ')' is stored.
                            int fine = msgRicevuto.LastIndexOf(')');
                            if (fine < 0)
                                return false;
                            string evento = msgRicevuto.Substring(11, fine - 11);
                            Archivio.AddEvento(numeroEvento, evento);
                        }
                        return true;
                    }
                    // Any other tag is not recognised.
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                App.log.WriteLog(GetType().Name, "RiceviMessaggioDownload", "Errore nella ricezione del messaggio con le schede", ex);
                return false;
            }
        }
    }
}
