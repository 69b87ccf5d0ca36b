/*
 * Holds a serializable configuration: the central and module names, a description, a file name and
 * path, a seven-module flag, a module type and a list of formulas. CreaElencoSchede walks every
 * element of every formula and gives each distinct module value a 1-based index in the order it is
 * first met. OrdinaFormule asks each formula to sort its own elements.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace S040Configurazione.Classi
{
    [Serializable()]
    public class Configurazione
    {
        private string descrizione;
        private List<Formula> formule;
        private bool modSetteSchede;
        private string nomeCentrale;
        private string nomeFile;
        private string nomeScheda;
        private string percorsoFile;
        private TipoScheda tScheda;

        public Configurazione()
        {
            nomeCentrale = "";
            nomeScheda = "";
            descrizione = "";
            nomeFile = "";
            percorsoFile = "";
            formule = new List<Formula>();
            modSetteSchede = false;
            // The module type starts at S442 until a caller sets it.
            tScheda = TipoScheda.S442;
        }

        public TipoScheda TScheda
        {
            get { return tScheda; }
            set { tScheda = value; }
        }

        public string NomeCentrale
        {
            get { return nomeCentrale; }
            set { nomeCentrale = value; }
        }

        public string NomeScheda
        {
            get { return nomeScheda; }
            set { nomeScheda = value; }
        }

        public string Descrizione
        {
            get { return descrizione; }
            set { descrizione = value; }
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

        public List<Formula> Formule
        {
            get { return formule; }
            set { formule = value; }
        }

        public bool ModSetteSchede
        {
            get { return modSetteSchede; }
            set { modSetteSchede = value; }
        }

        /// <summary>
        /// Costruisce la lista delle schede presenti in questa formula
        /// </summary>
        public Hashtable CreaElencoSchede()
        {
            // Keys are the Scheda values taken from the formula elements, and values are
            // consecutive ints starting at 1; an empty formula list gives an empty table.
            var elenco = new Hashtable();

            //Aggiunge tutte le schede nella hashtable
            int indice = 1;
            foreach (Formula formula in formule)
            {
                foreach (ElementoFormula elementoFormula in formula.ElementiFormula)
                {
                    // The Hashtable indexer yields null for a missing key, so values already seen
                    // are skipped; Add would throw on a duplicate key. Example: elements with
                    // modules A, B, A give A→1, B→2.
                    if (elenco[elementoFormula.Scheda] == null)
                    {
                        elenco.Add(elementoFormula.Scheda, indice);
                        indice++;
                    }
                }
            }

            return elenco;
        }

        public void OrdinaFormule()
        {
            // Sorting is delegated to each Formula; the order of the formulas themselves is
            // unchanged.
            foreach (Formula formula in formule)
                formula.OrdinaElementi();
        }
    }
}
