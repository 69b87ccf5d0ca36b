/*
 * Builds the ordered list of framed text messages for a board transfer and checks each reply
 * against it. Each frame gets Globals.GetCRC appended. Upload frames are an opening frame, the
 * board list, one frame per formula number and a closing frame; download frames replace the list
 * and formulas with requests. The caller must create the messages first and then pass replies in
 * order. MessaggioDaInviare advances only on a matching reply, and download replies are parsed
 * into the board table and into conf.Formule.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Windows;
using System.Linq;

namespace S040Configurazione.Classi
{
    public class ComunicazioneConfigurazioneOld
    {
        #region Private Members

        /// <summary>
        /// Outgoing frames, each with its CRC suffix; index 0 opens, index 1 carries the board list
        /// or its request, and the last index closes.
        /// </summary>
        private List<string> messaggi;
        /// <summary>
        /// Index of the frame whose reply is awaited; it grows by one on each accepted reply and is
        /// reset to 0 whenever the messages are rebuilt.
        /// </summary>
        private int messaggioDaInviare;
        /// <summary>
        /// Board table shared by both flows, but shaped differently: upload takes it from
        /// conf.CreaElencoSchede, while download fills it as position (from 1) mapped to a
        /// three-character name.
        /// </summary>
        private Hashtable schede;
        #endregion

        #region Properties

        public List<string> Messaggi
        {
            get { return messaggi; }
            set { messaggi = value; }
        }

        public int MessaggioDaInviare
        {
            get { return messaggioDaInviare; }
            set { messaggioDaInviare = value; }
        }

        public Hashtable Schede
        {
            get { return schede; }
            set { schede = value; }
        }


        #endregion

        public ComunicazioneConfigurazioneOld()
        {
            messaggi = new List<string>();
            messaggioDaInviare = 0;
            schede = new Hashtable();
        }

        /// <summary>
        /// Frame layout: "(", board name, "DPK", panel name, then the keys sorted by value, then
        /// "---" fillers up to 7 or 26 entries, then ")". For example, 3 boards in seven-board mode
        /// get 4 fillers. If there are more entries than the limit, no filler is added. The values
        /// must be comparable with each other, or the sort throws.
        /// </summary>
        private string MessaggioSchede(Configurazione conf)
        {
            var ordSchede = from DictionaryEntry voce in schede
                            orderby voce.Value
                            select voce;

            var schedeStr = "(" + conf.NomeScheda + "DPK" + conf.NomeCentrale;
            foreach (var voce in ordSchede)
            {
                schedeStr += voce.Key;
            }
            for (int i = schede.Count; i < (conf.ModSetteSchede ? 7 : 26); i++)
            {
                schedeStr += "---";
            }
            schedeStr += ")";
            return schedeStr;
        }

        /// <summary>
        /// Resets the state and queues the opening frame, the board list, one frame per formula
        /// number and the closing frame. This makes 11 frames for S443 and 83 otherwise. On any
        /// exception it shows and logs the error and returns false, and Messaggi may then hold only
        /// part of the frames.
        /// </summary>
        public bool CreaMessaggiDaInviare(Configurazione conf)
        {
            try
            {
                // Formula numbers run from 10: an S443 board covers 10–17, and every other board
                // type covers 10–89.
                int maxNrFormule = conf.TScheda == TipoScheda.S443 ? 8 : 80;
                // The board table must be replaced before MessaggioSchede and MessaggioFormula
                // read it.
                schede = conf.CreaElencoSchede();
                messaggi.Clear();
                messaggioDaInviare = 0;
                // apertura invio messaggi 
                string msg = "(" + conf.NomeScheda + "6PIF000)";
                msg += Globals.GetCRC(msg);
                messaggi.Add(msg);
                // invio elenco schede
                msg = MessaggioSchede(conf);
                msg += Globals.GetCRC(msg);
                messaggi.Add(msg);
                // ordinamento per n. preciso (x compatibilità con vecchio codice)
                conf.Formule = conf.Formule.OrderBy(f => f.Numero).ToList();
                // CICLO X LE FORMULE
                for (int numeroFormula = 10; numeroFormula < maxNrFormule + 10; numeroFormula++)
                {
                    // cerco numero tra le formule esistenti
                    Formula formulaDaInviare = conf.Formule.Find(f => f.Numero == numeroFormula);
                    // se non esiste creo una formula vuota
                    if (formulaDaInviare == null)
                    {
                        // A number with no formula still gets a frame, so each number in the range
                        // is sent exactly once.
                        msg = Formula.MessaggioFormulaVuoto(conf.NomeScheda, numeroFormula);
                    }
                    else
                    {
                        // Find returns the first match, so if two formulas share a number, only
                        // the first is sent.
                        msg = formulaDaInviare.MessaggioFormula(conf.NomeScheda, schede);
                    }
                    // The CRC is computed over the whole frame text, parentheses included, and
                    // then appended to it.
                    msg += Globals.GetCRC(msg);
                    messaggi.Add(msg);
                }
                // chiusura invio messaggi
                msg = "(" + conf.NomeScheda + "6PFF000)";
                msg += Globals.GetCRC(msg);
                messaggi.Add(msg);

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Errore nella creazione dei messaggi: " + ex, App.App_Name, MessageBoxButton.OK, MessageBoxImage.Hand);
                App.log.WriteLog(GetType().Name, "CreaMessaggiDaInviare", "Errore nella creazione dei messaggi", ex);
                return false;
            }
        }

        /// <summary>
        /// After the CRC check, the reply must equal the awaited frame stripped of its last two
        /// characters. For the board list, DPK is swapped for DVK, and for formula frames DPF is
        /// swapped for DVF. The swapped codes have the same length, so the trim still removes
        /// exactly two characters. The caller must build the messages first and stop once
        /// MessaggioDaInviare reaches Messaggi.Count, because the else branch would read past the
        /// end. A null reply throws.
        /// </summary>
        public bool ControllaMessaggioRicevuto(string msgRicevuto)
        {
            bool ret = false;
            if (Globals.CheckCRC(ref msgRicevuto, msgRicevuto.Length - 2))
            {
                if (messaggioDaInviare == 0)
                {
                    ret = (messaggi[0].Substring(0, messaggi[0].Length - 2) == msgRicevuto);
                }
                else if (messaggioDaInviare == 1)
                {
                    ret = (messaggi[1].Replace("DPK", "DVK").Substring(0, messaggi[1].Length - 2) == msgRicevuto);
                }
                else if (messaggioDaInviare == (messaggi.Count - 1))
                {
                    ret = (messaggi[messaggioDaInviare].Substring(0, messaggi[messaggioDaInviare].Length - 2) == msgRicevuto);
                }
                else
                {
                    ret = (messaggi[messaggioDaInviare].Replace("DPF", "DVF").Substring(0, messaggi[messaggioDaInviare].Length - 2) == msgRicevuto);
                }
                if (ret) messaggioDaInviare++;
            }
            return ret;
        }

        /// <summary>
        /// Uses the same dispatch by index as the upload check. The difference is that the
        /// board-list reply and the formula replies are parsed and stored, not compared with the
        /// sent frames.
        /// </summary>
        public bool ControllaMessaggioRicevutoDownload(Configurazione conf, string msgRicevuto)
        {
            bool ret = false;
            if (Globals.CheckCRC(ref msgRicevuto, msgRicevuto.Length - 2))
            {
                if (messaggioDaInviare == 0) // messaggio apertura download
                {
                    ret = (messaggi[0].Substring(0, messaggi[0].Length - 2) == msgRicevuto);
                }
                else if (messaggioDaInviare == 1)  // messaggio schede
                {
                    ret = MessaggioSchedeDownload(conf, msgRicevuto);
                }
                else if (messaggioDaInviare == (messaggi.Count - 1)) // messagggio chiusura download
                {
                    ret = (messaggi[messaggioDaInviare].Substring(0, messaggi[messaggioDaInviare].Length - 2) == msgRicevuto);
                }
                else
                {
                    ret = MessaggioFormulaDownload(conf, msgRicevuto);
                }
                if (ret) messaggioDaInviare++;
            }
            return ret;
        }

        /// <summary>
        /// Queues the opening frame, a DQK request for the board list, one request per formula
        /// number and the closing frame. Only after that does it empty conf.Formule, so the replies
        /// rebuild it; if building fails, the existing formulas are kept.
        /// </summary>
        public bool CreaMessaggiDaInviareDownload(Configurazione conf)
        {
            try
            {
                messaggi.Clear();
                messaggioDaInviare = 0;
                // apertura invio messaggi 
                string msg = "(" + conf.NomeScheda + "6PIF000)";
                msg += Globals.GetCRC(msg);
                messaggi.Add(msg);
                // richiesta download schede
                msg = "(" + conf.NomeScheda + "DQK)";
                msg += Globals.GetCRC(msg);
                messaggi.Add(msg);


                // preparazione richiesta di download formule
                int maxNrFormule = conf.TScheda == TipoScheda.S443 ? 8 : 80;
                for (int numeroFormula = 0; numeroFormula < maxNrFormule; numeroFormula++)
                {
                    // The loop index is shifted by 10, so requests cover numbers 10–17 for S443
                    // and 10–89 otherwise.
                    msg = Formula.MessaggioRichiestaFormula(conf.NomeScheda, (numeroFormula + 10));
                    msg += Globals.GetCRC(msg);
                    messaggi.Add(msg);
                }
                // chiusura invio messaggi
                msg = "(" + conf.NomeScheda + "6PFF000)";
                msg += Globals.GetCRC(msg);
                messaggi.Add(msg);

                // azzero le formule della configurazione attuale
                conf.Formule.Clear();

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Errore nella creazione dei messaggi: " + ex, App.App_Name, MessageBoxButton.OK, MessageBoxImage.Hand);
                App.log.WriteLog(GetType().Name, "CreaMessaggiDaInviareDownload", "Errore nella creazione dei messaggi", ex);
                return false;
            }
        }

        /// <summary>
        /// Compares the three characters after the opening parenthesis with NomeScheda. A name of
        /// any other length never matches, and a message shorter than four characters throws, which
        /// the callers catch.
        /// </summary>
        public bool SchedaCorretta(Configurazione conf, string messaggio)
        {
            return (conf.NomeScheda == messaggio.Substring(1, 3));
        }

        public bool MessaggioSchedeDownload(Configurazione conf, string messaggio)
        {
            try
            {
                // The table is cleared first, so a rejected reply leaves it empty and not stale.
                schede.Clear();
                if (!SchedaCorretta(conf, messaggio)) return false;
                if (messaggio.Substring(4, 3) != "DVK") return false;

                string nomeScheda;
                int index = 1;
                // Characters 7–9 are skipped. From index 10, three-character names are read until
                // the final character; filler "---" entries count too. For example, 7 names make a
                // 32-character message and give x = 10, 13, …, 28.
                for (int x = 10; x < messaggio.Length - 1; x += 3)
                {
                    nomeScheda = messaggio.Substring(x, 3);
                    schede.Add(index, nomeScheda);
                    index++;
                }

                // Only a full seven- or twenty-six-entry list is accepted.
                if (schede.Count != 26 && schede.Count != 7) return false;

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Errore nella ricezione del messaggio con le schede: " + ex, App.App_Name, MessageBoxButton.OK, MessageBoxImage.Hand);
                App.log.WriteLog(GetType().Name, "MessaggioSchedeDownload", "Errore nella ricezione del messaggio con le schede", ex);
                return false;
            }
        }

        public bool MessaggioFormulaDownload(Configurazione conf, string messaggio)
        {
            try
            {
                if (!SchedaCorretta(conf, messaggio)) return false;
                if (messaggio.Substring(4, 3) != "DVF") return false;
                // The expected number comes from the counter: index 2 means formula 10, and index
                // 81 means formula 89. The reply must carry that number as two digits at
                // characters 7–8.
                int nrFormula = (messaggioDaInviare - 2) + 10;
                string numeroFormula = messaggio.Substring(7, 2);
                if (numeroFormula != nrFormula.ToString("00")) return false;
                Formula formula = new Formula(nrFormula);
                // Parsing relies on the board table that the index-1 reply filled.
                if (!formula.MessaggioFormulaDownload(messaggio, schede)) return false;
                // aggiungo la formula solo se non è vuota
                if (formula.ElementiFormula.Count > 0)
                    conf.Formule.Add(formula);

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Errore nella ricezione del messaggio con la formula n. " + (messaggioDaInviare - 2 + 10) + ": " + ex, App.App_Name, MessageBoxButton.OK, MessageBoxImage.Hand);
                App.log.WriteLog(GetType().Name, "MessaggioFormulaDownload", "Errore nella ricezione del messaggio con la formula n. " + (messaggioDaInviare - 2 + 10), ex);
                return false;
            }
        }

    }
}
