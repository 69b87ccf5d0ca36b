/*
 * Holds one term of a formula: a board name, alarm type, line and zone, optional parenthesis text,
 * and the operator that joins it to the next term, with FineFormula marking the last term. Formula
 * orders terms by Riga and either renders them as readable text through sElementoFormula or packs
 * each into a four-character protocol group, and rebuilds terms from such groups when decoding a
 * reply.
 */
using System;

namespace S040Configurazione.Classi
{
    [Serializable()]
    public class ElementoFormula
    {
        /// <summary>
        /// Position of the term inside its formula; Formula sorts on it, and decoding numbers terms
        /// from 1 in arrival order.
        /// </summary>
        private int riga;
        private string scheda;
        private TipoAllarme tAllarme;
        private int linea;
        private int zona;
        private TipoOperatore tOperatore;
        private string parentesiAperta;
        private string parentesiChiusa;
        private bool fineFormula;

        /// <summary>
        /// Defaults describe a lone final term: FineFormula starts true and both enums start at NA,
        /// so the display text gets no trailing operator until FineFormula is cleared.
        /// </summary>
        public ElementoFormula()
        {
            this.riga = 0;
            this.scheda = "";
            this.tAllarme = TipoAllarme.NA;
            this.linea = 0;
            this.zona = 0;
            this.tOperatore = TipoOperatore.NA;
            this.parentesiAperta = "";
            this.parentesiChiusa = "";
            this.fineFormula = true;
        }

        public int Riga
        {
            get
            {
                return this.riga;
            }
            set
            {
                this.riga = value;
            }
        }

        public string Scheda
        {
            get
            {
                return this.scheda;
            }
            set
            {
                this.scheda = value;
            }
        }

        public TipoAllarme TAllarme
        {
            get
            {
                return this.tAllarme;
            }
            set
            {
                this.tAllarme = value;
            }
        }

        public int Linea
        {
            get
            {
                return this.linea;
            }
            set
            {
                this.linea = value;
            }
        }

        public int Zona
        {
            get
            {
                return this.zona;
            }
            set
            {
                this.zona = value;
            }
        }

        public TipoOperatore TOperatore
        {
            get
            {
                return this.tOperatore;
            }
            set
            {
                this.tOperatore = value;
            }
        }

        public string ParentesiAperta
        {
            get
            {
                return this.parentesiAperta;
            }
            set
            {
                this.parentesiAperta = value;
            }
        }

        public string ParentesiChiusa
        {
            get
            {
                return this.parentesiChiusa;
            }
            set
            {
                this.parentesiChiusa = value;
            }
        }

        public bool FineFormula
        {
            get
            {
                return this.fineFormula;
            }
            set
            {
                this.fineFormula = value;
            }
        }

        public string sElementoFormula
        {
            get
            {
                String s = "";
                s += this.parentesiAperta;
                s += this.Scheda + " " + this.tAllarme.ToString() + " " + "linea " + this.linea + " " + "zona " + this.zona;
                s += this.parentesiChiusa;
                // The operator is appended, padded by spaces, only for a term that is not the
                // last, so the next term's text follows it directly.
                if (!this.fineFormula)
                {
                    s += " " + this.tOperatore.ToString() + " ";
                }
                return s;
            }
        }


    }
}
