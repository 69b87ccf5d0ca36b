/*
 * Represents a numbered formula as a list of ElementoFormula terms and converts it to and from the
 * board protocol's text messages. MessaggioFormula encodes the terms into a "DPF" message through
 * a name-to-number board table, while MessaggioFormulaDownload parses a reply, resolving board
 * numbers through a number-to-name table and appending the decoded terms. The static helpers build
 * the empty-formula message and the "DQF" request for a given formula number. Encoding walks the
 * list in stored order, so OrdinaElementi is what puts it in Riga order beforehand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace S040Configurazione.Classi
{
    [Serializable()]
    public class Formula
    {
        private int numero;
        private List<ElementoFormula> elementiFormula;

        public Formula()
        {
            this.numero = 0;
            this.elementiFormula = new List<ElementoFormula>();
        }

        public Formula(int num)
        {
            this.numero = num;
            this.elementiFormula = new List<ElementoFormula>();
        }


        public int Numero
        {
            get
            {
                return this.numero;
            }
            set
            {
                this.numero = value;
            }
        }

        public List<ElementoFormula> ElementiFormula
        {
            get
            {
                return this.elementiFormula;
            }
            set
            {
                this.elementiFormula = value;
            }
        }

        /// <summary>
        /// Concatenates each term's display text in Riga order without changing the stored list
        /// order.
        /// </summary>
        public String sFormula
        {
            get
            {
                String s = "";
                foreach (ElementoFormula element in this.elementiFormula.OrderBy(e => e.Riga))
                {
                    s += element.sElementoFormula;
                }
                return s;
            }
        }

        /// <summary>
        /// Output is "(" + board + "DPF" + two-digit number, four characters per term, then ")".
        /// Each term's Scheda must be a key of schede holding an int, otherwise the unboxing cast
        /// throws. With no terms the header is skipped and only ")" is returned.
        /// </summary>
        public String MessaggioFormula(String scheda, Hashtable schede)
        {
            try
            {
                String risp;

                risp = "";
                if ((this.elementiFormula.Count > 0))
                {
                    risp = "(" + scheda + "DPF" + this.numero.ToString("00");

                    foreach (ElementoFormula e in this.elementiFormula)
                    {
                        Char c;
                        char pa;
                        char pb;

                        // Board character is '0' plus the board's table number, so board number 1
                        // is sent as '1'.
                        c = (Char)(48 + (int)schede[e.Scheda]);
                        risp += c;
                        c = (Char)(e.Linea - 1);
                        c = (Char)(c | Globals.TipoAllarmeToChar(e.TAllarme));
                        risp += c.ToString();
                        // Zone is offset from '0', so zone 4 is sent as '4'.
                        pa = (Char)(e.Zona + 48);
                        risp += pa;
                        // Flag character starts from '@' (64): 2 or 3 in the low bits mark an open
                        // or closing parenthesis, Globals supplies the operator bits and 32 marks
                        // the last term, e.g. a closing last term with no operator bits gives
                        // 64|3|32 = 99, 'c'.
                        pb = '@';
                        if ((e.ParentesiAperta == "("))
                        {
                            pb = (char)(pb | 2);
                        }
                        if ((e.ParentesiChiusa == ")"))
                        {
                            pb = (char)(pb | 3);
                        }
                        pb = (char)(pb | Globals.TipoOperatoreToChar(e.TOperatore));
                        if ((e.FineFormula))
                        {
                            pb = (char)(pb | 32);
                        }
                        risp += pb;
                    }
                }
                risp += ")";

                return risp;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Encodes a formula with no terms as four '0' characters; the decoder reads the first '0'
        /// as board number 0 and stops with no terms, e.g. board "ABC", number 5 gives
        /// "(ABCDPF050000)".
        /// </summary>
        public static String MessaggioFormulaVuoto(String scheda, int num)
        {
            try
            {
                String risp;

                risp = "";
                risp = "(" + scheda + "DPF" + num.ToString("00") + "0000)";

                return risp;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Request for one formula with the number zero-padded to two digits, so formula 12 gives
        /// "(&lt;board&gt;DQF12)".
        /// </summary>
        public static String MessaggioRichiestaFormula(String scheda, int num)
        {
            try
            {
                String risp;

                risp = "";
                risp = "(" + scheda + "DQF" + num.ToString("00") + ")";

                return risp;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Reads four-character groups from index 9, after "(", a three-character board, the
        /// three-letter code and the two-digit number; the loop bound leaves out the final ")".
        /// Here schede maps board number to name. Returns true at a '0' board character or after
        /// the last group, and false when a number has no name, keeping the groups already added.
        /// </summary>
        public bool MessaggioFormulaDownload(String messaggio, Hashtable schede)
        {
            try
            {
                Char car;
                char pb;
                int numeroScheda;
                String nomeScheda;
                ElementoFormula elem;
                int i;

                i = 1;
                for (int x = 9; (x < (messaggio.Length - 1)); x += 4)
                {
                    elem = new ElementoFormula();

                    numeroScheda = (Convert.ToChar(messaggio.Substring(x, 1)) - 48);
                    if ((numeroScheda == 0))
                    {
                        return true;
                    }
                    nomeScheda = (schede[numeroScheda] ?? "").ToString();
                    if ((nomeScheda == ""))
                    {
                        return false;
                    }
                    elem.Riga = i;
                    elem.Scheda = nomeScheda;
                    car = Convert.ToChar(messaggio.Substring((x + 1), 1));
                    // Low three bits give the one-based line and mask 112 isolates the alarm bits.
                    elem.Linea = ((car & 7) + 1);
                    elem.TAllarme = Globals.CharToTipoAllarme((char)(car & 112));
                    elem.Zona = (Convert.ToChar(messaggio.Substring((x + 2), 1)) - 48);
                    pb = Convert.ToChar(messaggio.Substring((x + 3), 1));
                    // Low two bits equal to 2 mean an open parenthesis, equal to 3 a closing one.
                    if (((pb & 3) == 2))
                    {
                        elem.ParentesiAperta = "(";
                    }
                    if (((pb & 3) == 3))
                    {
                        elem.ParentesiChiusa = ")";
                    }
                    elem.TOperatore = Globals.CharToTipoOperatore((char)(pb & 16));
                    // Bit 32 marks the last term, whose operator is forced to NA whatever bit 16
                    // held.
                    if (((pb & 32) == 32))
                    {
                        elem.TOperatore = TipoOperatore.NA;
                        elem.FineFormula = true;
                    }
                    else
                    {
                        elem.FineFormula = false;
                    }

                    this.elementiFormula.Add(elem);
                    i += 1;
                }

                return true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Replaces the list with a new sorted one, so code holding the old list reference keeps
        /// the old order.
        /// </summary>
        public void OrdinaElementi()
        {
            this.elementiFormula = this.elementiFormula.OrderBy(el => el.Riga).ToList();
        }

    }
}
