using System;
using System.Collections.Generic;

namespace S040Configurazione.Classi
{
    /// <summary>
    /// Registro eventi della centrale, riempito dalle risposte "6MQT" dello scarico archivio
    /// </summary>
    public static class Archivio
    {
        /// <summary>
        /// Un record del registro eventi
        /// </summary>
        public class ItemArchivio
        {
            public int Numero { get; set; }
            public DateTime DataEvento { get; set; }
            public string DescrizioneEvento { get; set; }
        }

        private static readonly List<ItemArchivio> itemCollection = new List<ItemArchivio>();

        /// <summary>
        /// Gli eventi ricevuti, nell'ordine di arrivo
        /// </summary>
        public static List<ItemArchivio> ItemCollection
        {
            get { return itemCollection; }
        }

        /// <summary>
        /// Memorizza un evento; se il numero e' gia' presente (registro scaricato di nuovo) il
        /// vecchio record viene sostituito. DataEvento e' l'ora di ricezione.
        /// </summary>
        public static void AddEvento(int numero, string descrizione)
        {
            itemCollection.RemoveAll(i => i.Numero == numero);
            itemCollection.Add(new ItemArchivio { Numero = numero, DataEvento = DateTime.Now, DescrizioneEvento = descrizione });
        }
    }
}
