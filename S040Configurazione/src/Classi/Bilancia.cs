/*
 * Holds a scale's number with its tare and net weights as decimal values; both constructors start
 * the weights at zero, and the parameterless one leaves the number at zero too.
 */
using System;
using System.Xml.Serialization;


namespace S040Configurazione.Classi
{
    [System.Serializable]
    public class Bilancia
    {
        private int _numero;
        private decimal _pesoTara;
        private decimal _pesoNetto;

        public Bilancia()
        {
            _numero = 0;
            _pesoTara = 0;
            _pesoNetto = 0;
        }

        /// <summary>
        /// For example, new Bilancia(3) gives Numero 3 with zero tare and net weight.
        /// </summary>
        public Bilancia(int n)
        {
            _numero = n;
            _pesoTara = 0;
            _pesoNetto = 0;
        }
        public int Numero
        {
            get { return _numero; }
            set { _numero = value; }
        }

        public decimal PesoTara
        {
            get { return _pesoTara; }
            set { _pesoTara = value; }
        }

        public decimal PesoNetto
        {
            get { return _pesoNetto; }
            set { _pesoNetto = value; }
        }

    }
}
