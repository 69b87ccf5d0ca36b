/*
 * Describes one board of the plant with its formulas, and builds or reads the message sequences
 * that upload formulas to it or download them from it. Upload numbers each distinct board name in
 * Globals.Impianto.Schede, sends that table as a DPK message, then one DPF message per formula
 * slot between PIF and PFF markers, each paired with the reply expected back. Download queues a
 * DQK table request and DQF requests and clears the formulas; MessaggioSchedeDownload then fills a
 * number-to-name table from the DVK reply before each DVF reply goes through
 * MessaggioFormulaDownload.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Xml.Serialization;
using System.Windows;

namespace S040Configurazione.Classi
{
    /// <summary>
    /// XmlInclude lets XmlSerializer write and read the listed subclasses where a Scheda is
    /// declared.
    /// </summary>
    [XmlInclude(typeof(SchedaS441))]
    [XmlInclude(typeof(SchedaS442))]
    [XmlInclude(typeof(SchedaS443))]
    [XmlInclude(typeof(SchedaS444))]
    [XmlInclude(typeof(SchedaS448))]
    [XmlInclude(typeof(SchedaS453))]
    [XmlInclude(typeof(SchedaS500))]
    [Serializable()]
    public class Scheda
    {
        private String nomeScheda;
        private List<Formula> formule;
        private TipoScheda tScheda;
        private bool ridondata;
        /// <summary>
        /// When true the DPK table is padded to 7 board slots instead of 26.
        /// </summary>
        private bool modSetteSchede;

        public Scheda()
        {
            this.nomeScheda = "";
            this.formule = new List<Formula>();
            this.tScheda = TipoScheda.NA;
            this.ridondata = false;
            this.modSetteSchede = false;
        }

        public String NomeScheda
        {
            get
            {
                return this.nomeScheda;
            }
            set
            {
                this.nomeScheda = value;
            }
        }

        public TipoScheda TScheda
        {
            get
            {
                return this.tScheda;
            }
            set
            {
                this.tScheda = value;
            }
        }

        public bool Ridondata
        {
            get
            {
                return this.ridondata;
            }
            set
            {
                this.ridondata = value;
            }
        }

        public List<Formula> Formule
        {
            get
            {
                return this.formule;
            }
            set
            {
                this.formule = value;
            }
        }

        public bool ModSetteSchede
        {
            get
            {
                return this.modSetteSchede;
            }
            set
            {
                this.modSetteSchede = value;
            }
        }

        /// <summary>
        /// Limit by board type; the upload and download builders use their own switch, with
        /// different values for S444 and S448, instead of this property.
        /// </summary>
        public int MaxNumeroFormule
        {
            get
            {
                switch (this.tScheda)
                {
                    case TipoScheda.S444: return 10;
                    case TipoScheda.S443: return 18;
                    case TipoScheda.S453: return 18;
                    default: return 90;
                }
            }
        }

        public void OrdinaFormule()
        {
            foreach (Formula f in this.formule)
            {
                f.OrdinaElementi();
            }
        }

        /// <summary>
        /// Numbers boards from 1 in Globals.Impianto.Schede order, giving a repeated name only its
        /// first number, e.g. names A, B, A, C map to 1, 2, 3. MessaggioFormula encodes boards with
        /// this name-to-number table.
        /// </summary>
        public Hashtable CreaElencoSchede()
        {
            Hashtable schede;
            int num;

            schede = new Hashtable();
            num = 1;

            foreach (Scheda s in Globals.Impianto.Schede)
            {
                if ((schede[s.NomeScheda] == null))
                {
                    schede.Add(s.NomeScheda, num);
                    num += 1;
                }
            }
            return schede;
        }

        /// <summary>
        /// Lists names by table number after the plant name, then pads with "---" up to 7 or 26
        /// slots; three boards in seven-board mode get four "---". A table already at or above the
        /// slot count gets no padding.
        /// </summary>
        private String MessaggioSchede(Hashtable schede)
        {
            var schedeOrd = schede.Cast<DictionaryEntry>().OrderBy(x => x.Value);
            String s = "(" + nomeScheda + "DPK" + Globals.Impianto.NomeCentrale;
            foreach (DictionaryEntry de in schedeOrd)
            {
                s += de.Key.ToString();
            }
            int totaleSchede, i;
            for (totaleSchede = this.ModSetteSchede ? 7 : 26, i = schede.Count; i < totaleSchede; i++)
            {
                s += "---";
            }
            s = s + ")";
            return s;
        }

        /// <summary>
        /// Appends the upload sequence to messaggi; Risposta is the reply expected for each
        /// Messaggio, identical for PIF and PFF and with DPK or DPF turned into DVK or DVF. Formula
        /// numbers run from 10 to one below the type's limit, e.g. 10 to 17 for S443 and none for
        /// S448.
        /// </summary>
        public void CreaMessaggiUploadFormule(ref List<MessRisp> messaggi)
        {
            int maxNumeroFormule;
            switch (this.tScheda)
            {
                case TipoScheda.NA: maxNumeroFormule = 90; break;
                case TipoScheda.S441: maxNumeroFormule = 90; break;
                case TipoScheda.S442: maxNumeroFormule = 90; break;
                case TipoScheda.S443: maxNumeroFormule = 18; break;
                case TipoScheda.S444: maxNumeroFormule = 11; break;
                case TipoScheda.S448: maxNumeroFormule = 0; break;
                case TipoScheda.S453: maxNumeroFormule = 18; break;
                default: maxNumeroFormule = 90; break;
            }

            Hashtable schede = CreaElencoSchede();
            //PIF
            String s = "(" + nomeScheda + "6PIF000)";
            MessRisp messrisp = new MessRisp();
            messrisp.Messaggio = s;
            messrisp.Risposta = s;
            messaggi.Add(messrisp);
            //DPK-DVK
            s = MessaggioSchede(schede);
            messrisp = new MessRisp();
            messrisp.Messaggio = s;
            messrisp.Risposta = s.Replace("DPK", "DVK");
            messaggi.Add(messrisp);
            //DPFxx-DVFxx

            formule = formule.OrderBy(f => f.Numero).ToList();
            for (int numeroFormula = 10; numeroFormula < maxNumeroFormule; numeroFormula++)
            {
                Formula form;
                // A slot with no stored formula still gets a message, using the empty encoding.
                form = formule.Find(f => f.Numero == numeroFormula);
                if ((form == null))
                {
                    s = Formula.MessaggioFormulaVuoto(nomeScheda, numeroFormula);
                }
                else
                {
                    s = form.MessaggioFormula(nomeScheda, schede);
                }
                messrisp = new MessRisp();
                messrisp.Messaggio = s;
                messrisp.Risposta = s.Replace("DPF", "DVF");
                messaggi.Add(messrisp);
            }
            //PFF
            s = "(" + nomeScheda + "6PFF000)";
            messrisp = new MessRisp();
            messrisp.Messaggio = s;
            messrisp.Risposta = s;
            messaggi.Add(messrisp);
        }

        /// <summary>
        /// Replies to DQK and DQF are not known in advance, so those entries carry an empty
        /// Risposta. formule is cleared while the messages are built, before any reply arrives, so
        /// the formulas later added by MessaggioFormulaDownload replace the current ones instead of
        /// joining them. Errors are shown, logged and return false.
        /// </summary>
        public bool CreaMessaggiDownloadFormule(ref List<MessRisp> messaggi)
        {
            try
            {
                //PIF
                String s = "(" + nomeScheda + "6PIF000)";
                MessRisp messrisp = new MessRisp();
                messrisp.Messaggio = s;
                messrisp.Risposta = s;
                messaggi.Add(messrisp);
                //DQK
                s = "(" + nomeScheda + "DQK)";
                messrisp = new MessRisp();
                messrisp.Messaggio = s;
                messrisp.Risposta = "";
                messaggi.Add(messrisp);

                int maxNumeroFormule;

                switch (this.tScheda)
                {
                    case TipoScheda.NA: maxNumeroFormule = 90; break;
                    case TipoScheda.S441: maxNumeroFormule = 90; break;
                    case TipoScheda.S442: maxNumeroFormule = 90; break;
                    case TipoScheda.S443: maxNumeroFormule = 18; break;
                    case TipoScheda.S444: maxNumeroFormule = 11; break;
                    case TipoScheda.S448: maxNumeroFormule = 0; break;
                    case TipoScheda.S453: maxNumeroFormule = 18; break;
                    default: maxNumeroFormule = 90; break;
                }
                //DQFxx
                for (int numeroFormula = 10; numeroFormula < maxNumeroFormule; numeroFormula++)
                {
                    s = Formula.MessaggioRichiestaFormula(nomeScheda, numeroFormula);
                    messrisp = new MessRisp();
                    messrisp.Messaggio = s;
                    messrisp.Risposta = "";
                    messaggi.Add(messrisp);
                }
                //PFF
                s = "(" + nomeScheda + "6PFF000)";
                messrisp = new MessRisp();
                messrisp.Messaggio = s;
                messrisp.Risposta = s;
                messaggi.Add(messrisp);

                formule.Clear();

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Errore nella creazione dei messaggi: " + ex, App.App_Name, MessageBoxButton.OK, MessageBoxImage.Error);
                App.log.WriteLog(this.GetType().Name, "CreaMessaggiDaInviareDownload", "Errore nella creazione dei messaggi", ex);
                return false;
            }
        }
           
        /// <summary>
        /// Clears the given table and refills it from a DVK reply as number-to-name entries, the
        /// reverse of CreaElencoSchede and the form Formula.MessaggioFormulaDownload looks names up
        /// in.
        /// </summary>
        public bool MessaggioSchedeDownload(String messaggio, ref Hashtable schede)
        {
            try
            {
                schede.Clear();
                if (!((messaggio.Substring(4, 3) == "DVK")))
                {
                    return false;
                }

                String s;
                int numeroScheda;
                numeroScheda = 1;
                // Names start at index 10, after "(", board name, "DVK" and three characters at 7
                // to 9, and are read three at a time, "---" padding included, up to the final ")".
                for (int x = 10; (x < (messaggio.Length - 1)); x += 3)
                {
                    s = messaggio.Substring(x, 3);
                    schede.Add(numeroScheda, s);
                    numeroScheda += 1;
                }

                // Only a 26- or 7-slot table is accepted; on false the table is left filled with
                // what was read.
                if ((schede.Count != 26) && (schede.Count != 7))
                {
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Errore nella ricezione del messaggio con le schede: " + ex, App.App_Name, MessageBoxButton.OK, MessageBoxImage.Error);
                App.log.WriteLog(this.GetType().Name, "MessaggioSchedeDownload", "Errore nella ricezione del messaggio con le schede", ex);
                return false;
            }
        }

        /// <summary>
        /// ms is the DQF request this reply answers; the two-digit formula number at index 7 must
        /// match it, so a request for 12 rejects a reply for 13. A reply that decodes to no terms,
        /// such as the empty "0000" encoding, adds nothing to formule.
        /// </summary>
        public bool MessaggioFormulaDownload(MessRisp ms, String messaggio, Hashtable schede)
        {
            try
            {
                Formula form;
                int numeroFormula;

                if (!((messaggio.Substring(4, 3) == "DVF")))
                {
                    return false;
                }
                if (!(messaggio.Substring(7, 2) == ms.Messaggio.Substring(7, 2)))
                {
                    return false;
                }
                numeroFormula = Convert.ToInt32(messaggio.Substring(7, 2));

                form = new Formula(numeroFormula);
                if(!form.MessaggioFormulaDownload(messaggio, schede))
                {
                    return false;
                }
                if (form.ElementiFormula.Count > 0)
                {
                    this.formule.Add(form);
                }

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Errore nella ricezione del messaggio con la formula: " + ex, App.App_Name, MessageBoxButton.OK, MessageBoxImage.Error);
                App.log.WriteLog(this.GetType().Name, "MessaggioFormulaDownload", "Errore nella ricezione del messaggio con la formula", ex);
                return false;
            }
        }
    }
}
