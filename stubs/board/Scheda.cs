// Stand-in della scheda S441, dispositivo che qui non si può avere. Risponde al Pannello su uno
// pseudo-terminale con le trame di shared/protocol.md: stato dei blocchi (99QD), scheda del
// dispositivo (DQBD); applica e stampa i comandi (ID, 7AYD/7AND, $S7, 3ZZ1).
//
// Uso: mono Board.exe <file dispositivi> <pseudo-terminale>
//
// File dei dispositivi: un dispositivo per riga, campi separati da ';':
//     linea;numero;stato;tipo;zona;attivo;titolo
// linea 1 o 2, numero 1-250, stato un carattere (A B C D E F K L M N O), tipo un carattere
// (codice = carattere - '0': '1' MC_D, 'A' = 17 MCZ, 'P' = 32 MIO, 'q' = 65 WSOU ...), zona
// 0-99, attivo '0' (altrimenti "escluso"), titolo fino a 21 caratteri. Righe vuote o che
// iniziano con '#' sono ignorate. I dispositivi non elencati hanno stato O.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SchedaS441
{
    class Dispositivo
    {
        public char Stato = 'O';
        public char Tipo = '0';
        public string Zona = "00";
        public char Attivo = '0';
        public string Titolo = "";
        // canale 0 = LED, 1-4 = uscite
        public bool[] Canali = new bool[5];
    }

    static class Program
    {
        // chiave: linea * 1000 + numero
        private static Dictionary<int, Dispositivo> dispositivi = new Dictionary<int, Dispositivo>();

        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("uso: mono Board.exe <file dispositivi> <pseudo-terminale>");
                return 1;
            }

            LeggiDispositivi(args[0]);
            Console.WriteLine("Scheda S441 (stand-in): " + dispositivi.Count + " dispositivi da " + args[0] + ", in ascolto su " + args[1]);

            // Due FileStream senza buffer (bufferSize 1): ogni risposta esce in una sola write.
            using (FileStream ingresso = new FileStream(args[1], FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1))
            using (FileStream uscita = new FileStream(args[1], FileMode.Open, FileAccess.Write, FileShare.ReadWrite, 1))
            {
                string buffer = string.Empty;
                byte[] dati = new byte[512];
                int letti;
                while ((letti = ingresso.Read(dati, 0, dati.Length)) > 0)
                {
                    for (int i = 0; i < letti; i++) buffer += (char)dati[i];

                    string trama;
                    while ((trama = EstraiTrama(ref buffer)) != null)
                    {
                        string risposta = Elabora(trama);
                        if (risposta == null) continue;
                        byte[] byteRisposta = new byte[risposta.Length];
                        for (int i = 0; i < risposta.Length; i++) byteRisposta[i] = (byte)risposta[i];
                        uscita.Write(byteRisposta, 0, byteRisposta.Length);
                        uscita.Flush();
                        Console.WriteLine("-> " + risposta + "  (" + risposta.Length + " caratteri)");
                    }
                }
            }
            return 0;
        }

        private static void LeggiDispositivi(string percorso)
        {
            int nRiga = 0;
            foreach (string riga in File.ReadAllLines(percorso))
            {
                nRiga++;
                if (riga.Trim().Length == 0 || riga.TrimStart().StartsWith("#")) continue;
                string[] campi = riga.Split(new char[] { ';' }, 7);
                if (campi.Length != 7)
                {
                    throw new FormatException(percorso + ":" + nRiga + ": servono 7 campi linea;numero;stato;tipo;zona;attivo;titolo");
                }
                int linea = int.Parse(campi[0].Trim());
                int numero = int.Parse(campi[1].Trim());
                Dispositivo d = Trova(linea, numero);
                d.Stato = campi[2].Trim()[0];
                d.Tipo = campi[3].Trim()[0];
                d.Zona = int.Parse(campi[4].Trim()).ToString("00");
                d.Attivo = campi[5].Trim()[0];
                d.Titolo = campi[6].Trim();
            }
        }

        // Restituisce il dispositivo, creandolo (stato O) se non c'è.
        private static Dispositivo Trova(int linea, int numero)
        {
            Dispositivo d;
            if (!dispositivi.TryGetValue(linea * 1000 + numero, out d))
            {
                d = new Dispositivo();
                dispositivi[linea * 1000 + numero] = d;
            }
            return d;
        }

        // Toglie dal buffer una trama intera: '(' ... ')' + 2 caratteri di CRC, oppure '$' + 4
        // caratteri + 1 di CRC. Ciò che precede l'inizio di una trama è scartato.
        private static string EstraiTrama(ref string buffer)
        {
            int inizio = buffer.IndexOfAny(new char[] { '(', '$' });
            if (inizio < 0) inizio = buffer.Length;
            if (inizio > 0)
            {
                Console.WriteLine("<- scartato: " + buffer.Substring(0, inizio));
                buffer = buffer.Substring(inizio);
            }
            if (buffer.Length == 0) return null;

            int lunghezza = 6;
            if (buffer[0] == '(')
            {
                int fine = buffer.IndexOf(')');
                if (fine < 0) return null;
                lunghezza = fine + 3;
            }
            if (buffer.Length < lunghezza) return null;

            string trama = buffer.Substring(0, lunghezza);
            buffer = buffer.Substring(lunghezza);
            return trama;
        }

        // CRC di protocol.md. '(': XOR dei caratteri dopo '(' fino all'ultima ')' esclusa, poi
        // nibble basso + 0x30 e nibble alto + 0x30. '$': XOR dei caratteri 1-4, un carattere
        // ((x ^ (x >> 4)) & 0xF) + 0x30.
        private static string Crc(string trama)
        {
            int x = 0;
            if (trama[0] == '$')
            {
                for (int i = 1; i < 5; i++) x ^= trama[i];
                return ((char)(0x30 + ((x ^ (x >> 4)) & 0xF))).ToString();
            }
            int fine = trama.LastIndexOf(')');
            for (int i = 1; i < fine; i++) x ^= trama[i];
            return "" + (char)(0x30 + (x & 0xF)) + (char)(0x30 + ((x >> 4) & 0xF));
        }

        private static string ConCrc(string trama)
        {
            return trama + Crc(trama);
        }

        // Stampa la trama ricevuta, applica il comando e restituisce la risposta (null se nessuna).
        private static string Elabora(string trama)
        {
            int nCrc = (trama[0] == '$') ? 1 : 2;
            string senzaCrc = trama.Substring(0, trama.Length - nCrc);
            string atteso = Crc(senzaCrc);
            bool crcGiusto = trama.Substring(trama.Length - nCrc) == atteso;
            Console.WriteLine("<- " + trama + "  CRC " + (crcGiusto ? "giusto" : "errato (atteso " + atteso + ")"));
            if (!crcGiusto) return null;

            if (senzaCrc.Length < 5)
            {
                Console.WriteLine("   comando sconosciuto");
                return null;
            }
            if (trama[0] == '$')
            {
                if (trama[4] == '7') Console.WriteLine("   reset della scheda " + trama.Substring(1, 3));
                else Console.WriteLine("   comando sconosciuto");
                return null;
            }

            string scheda = senzaCrc.Substring(1, 3);
            string corpo = senzaCrc.Substring(4, senzaCrc.Length - 5);
            int linea, numero, numero2, canale;

            if (corpo.StartsWith("99QD") && corpo.Length == 6 && Cifre(corpo, 4, 1, out linea) && Cifre(corpo, 5, 1, out numero))
            {
                // blocco b: dispositivi b*50+1 .. b*50+50
                StringBuilder stato = new StringBuilder("(" + scheda + "99QD" + linea + numero);
                for (int n = numero * 50 + 1; n <= numero * 50 + 50; n++)
                {
                    Dispositivo d;
                    stato.Append(dispositivi.TryGetValue(linea * 1000 + n, out d) ? d.Stato : 'O');
                }
                return ConCrc(stato + ")");
            }
            if (corpo.StartsWith("DQBD") && corpo.Length == 8 && Cifre(corpo, 4, 1, out linea) && Cifre(corpo, 5, 3, out numero))
            {
                Dispositivo d;
                if (!dispositivi.TryGetValue(linea * 1000 + numero, out d)) d = new Dispositivo();
                // tipo, zona, 5 formule (3 car.), 4 ritardi (2 car.), attivo, titolo 21, riempitivo
                string titolo = d.Titolo.PadRight(21).Substring(0, 21);
                return ConCrc("(" + scheda + "DVBD" + linea + numero.ToString("000") + d.Tipo + d.Zona
                    + new string('0', 15) + new string('0', 8) + d.Attivo + titolo + "0)");
            }
            if (corpo.StartsWith("ID") && corpo.Length == 9 && Cifre(corpo, 2, 1, out linea) && Cifre(corpo, 3, 3, out numero) && Cifre(corpo, 6, 3, out numero2))
            {
                Dispositivo d;
                if (dispositivi.TryGetValue(linea * 1000 + numero, out d))
                {
                    dispositivi.Remove(linea * 1000 + numero);
                    dispositivi[linea * 1000 + numero2] = d;
                    Console.WriteLine("   linea " + linea + ": il dispositivo " + numero.ToString("000") + " ora ha indirizzo " + numero2.ToString("000"));
                }
                else
                {
                    Console.WriteLine("   linea " + linea + ": nessun dispositivo con indirizzo " + numero.ToString("000"));
                }
                return null;
            }
            if ((corpo.StartsWith("7AYD") || corpo.StartsWith("7AND")) && corpo.Length == 9 && Cifre(corpo, 4, 1, out linea)
                && Cifre(corpo, 5, 3, out numero) && Cifre(corpo, 8, 1, out canale) && canale <= 4)
            {
                Dispositivo d = Trova(linea, numero);
                d.Canali[canale] = corpo[2] == 'Y';
                Console.WriteLine("   linea " + linea + " dispositivo " + numero.ToString("000") + ": " + (canale == 0 ? "LED " + (d.Canali[0] ? "acceso" : "spento")
                    : "uscita " + canale + (d.Canali[canale] ? " accesa" : " spenta")) + "; LED " + (d.Canali[0] ? 1 : 0) + ", uscite 1-4: "
                    + (d.Canali[1] ? 1 : 0) + (d.Canali[2] ? 1 : 0) + (d.Canali[3] ? 1 : 0) + (d.Canali[4] ? 1 : 0));
                return null;
            }
            if (corpo == "3ZZ1")
            {
                Console.WriteLine("   default della scheda " + scheda);
                return null;
            }
            Console.WriteLine("   comando sconosciuto");
            return null;
        }

        // Legge 'quante' cifre decimali da 'inizio'.
        private static bool Cifre(string testo, int inizio, int quante, out int valore)
        {
            valore = 0;
            for (int i = inizio; i < inizio + quante; i++)
            {
                if (testo[i] < '0' || testo[i] > '9') return false;
                valore = valore * 10 + (testo[i] - '0');
            }
            return true;
        }
    }
}
