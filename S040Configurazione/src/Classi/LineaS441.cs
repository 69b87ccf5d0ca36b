/*
 * Models one line of an S441 board as lists of devices and zones, and turns them into outgoing
 * messages and back. The usual order is to construct the line, call CreaSMZ to fill both lists,
 * then call the Crea* methods, which each add one MessRisp per item to the caller's list. Each
 * reply is then passed to RiceviMessaggioDownload together with the MessRisp that was sent. That
 * method checks the item number and hands the reply to the item at index n-1. Every outgoing
 * prefix is "(", the board name, a four-character command and one character for the line.
 */
using System;
using System.Collections.Generic;

namespace S040Configurazione.Classi
{
    /// <summary>
    /// One line of an S441 board, with up to 250 devices and 99 zones.
    /// </summary>
    [Serializable()]
    public class LineaS441
    {
        /// <summary>
        /// Line number from 1 up, written into every message prefix as a single character.
        /// </summary>
        private int numLinea;
        private bool abilitata;
        private List<Dispositivo> dispositivi;
        private List<ZonaDispositivo> zone;

        public LineaS441()
        {
            // A new line defaults to number 1 and enabled; set NumLinea before building messages
            // for any other line.
            this.numLinea = 1;
            this.abilitata = true;
            // The lists start empty and CreaSMZ fills them.
            this.dispositivi = new List<Dispositivo>(250);
            this.zone = new List<ZonaDispositivo>(99);
        }

        public int NumLinea
        {
            get
            {
                return this.numLinea;
            }
            set
            {
                this.numLinea = value;
            }
        }

        public bool Abilitata
        {
            get
            {
                return this.abilitata;
            }
            set
            {
                this.abilitata = value;
            }
        }

        public List<Dispositivo> Dispositivi
        {
            get
            {
                return this.dispositivi;
            }
            set
            {
                this.dispositivi = value;
            }
        }

        public List<ZonaDispositivo> Zone
        {
            get
            {
                return this.zone;
            }
            set
            {
                this.zone = value;
            }
        }

        /// <summary>
        /// Fills devices 1-250 and zones 1-99 in order, so number n sits at index n-1, which
        /// RiceviMessaggioDownload relies on. Calling it twice appends duplicates.
        /// </summary>
        public void CreaSMZ()
        {
            int i;
            for (i = 1; (i <= 250); i++)
            {
                Dispositivo d = new Dispositivo();
                d.NumDispositivo = i;
                this.dispositivi.Add(d);
            }
            for (i = 1; (i <= 99); i++)
            {
                ZonaDispositivo z = new ZonaDispositivo();
                z.NumZonaDispositivo = i;
                this.zone.Add(z);
            }
        }

        /// <summary>
        /// Linear search that returns the first zone with that number, or null if none matches, for
        /// example before CreaSMZ has run.
        /// </summary>
        public ZonaDispositivo GetZoneFromNum(int numZona)
        {
            foreach (ZonaDispositivo z in this.Zone)
            {
                if ((z.NumZonaDispositivo == numZona))
                {
                    return z;
                }
            }
            return null;
        }

        /// <summary>
        /// Same search for devices. Unlike RiceviMessaggioDownload, it does not rely on a device's
        /// position in the list.
        /// </summary>
        public Dispositivo GetDispositivoFromNum(int numDispositivo)
        {
            foreach (Dispositivo d in this.Dispositivi)
            {
                if ((d.NumDispositivo == numDispositivo))
                {
                    return d;
                }
            }
            return null;
        }

        /// <summary>
        /// DPBD upload messages are built by each device from the shared prefix and added in list
        /// order, so the messages follow the device order.
        /// </summary>
        public void CreaMessaggiUploadDispositivi(string nomeScheda, ref List<MessRisp> messaggi)
        {
            string s = "";
            s = "(" + nomeScheda + "DPBD" + (Char)(48 + this.NumLinea);
            foreach (Dispositivo d in this.dispositivi)
            {
                messaggi.Add(d.CreaMessaggioUpload(s));
            }
        }

        /// <summary>
        /// Same pattern for zones with command DPBZ, one message per zone in list order.
        /// </summary>
        public void CreaMessaggiUploadZone(string nomeScheda, ref List<MessRisp> messaggi)
        {
            string s = "";
            s = "(" + nomeScheda + "DPBZ" + (Char)(48 + this.NumLinea);
            foreach (ZonaDispositivo z in this.zone)
            {
                messaggi.Add(z.CreaMessaggioUpload(s));
            }
        }

        /// <summary>
        /// Request (DQBD) messages for each device. Replies are matched back to them in
        /// RiceviMessaggioDownload.
        /// </summary>
        public void CreaMessaggiDownloadDispositivi(string nomeScheda, ref List<MessRisp> messaggi)
        {
            string s = "";
            s = "(" + nomeScheda + "DQBD" + (Char)(48 + this.NumLinea);
            foreach (Dispositivo d in this.dispositivi)
            {
                messaggi.Add(d.CreaMessaggioDownload(s));
            }
        }

        /// <summary>
        /// Request (DQBZ) messages for each zone, built the same way as the device requests.
        /// </summary>
        public void CreaMessaggiDownloadZone(string nomeScheda, ref List<MessRisp> messaggi)
        {
            string s = "";
            s = "(" + nomeScheda + "DQBZ" + (Char)(48 + this.NumLinea);
            foreach (ZonaDispositivo z in this.zone)
            {
                messaggi.Add(z.CreaMessaggioDownload(s));
            }
        }

        /// <summary>
        /// Routes a device or zone reply to its item. Any parse or index error returns false,
        /// including on lists that CreaSMZ has not filled yet.
        /// </summary>
        public bool RiceviMessaggioDownload(MessRisp ms, String msgRicevuto)
        {
            try
            {
                Char[] chMsgRicevuto, chMessaggioInviato;
                bool risp;
                int numRicevuto, numInviato;

                chMsgRicevuto = msgRicevuto.ToCharArray();
                // The sent message is read at the same positions as the reply, so both must carry
                // the item number at index 9 onward.
                chMessaggioInviato = ms.Messaggio.ToCharArray();

                risp = true;
                // Index 7 holds 'D' or 'Z', after "(", the three-character board name and three
                // command characters. Index 8 is the line.
                switch (chMsgRicevuto[7])
                {
                    case 'D':
                        // Three decimal digits at 9-11: "123" gives 1*100 + 2*10 + 3 = 123.
                        numRicevuto = ((((chMsgRicevuto[9] - 48) * 100) + ((chMsgRicevuto[10] - 48) * 10)) + (chMsgRicevuto[11] - 48));
                        numInviato = ((((chMessaggioInviato[9] - 48) * 100) + ((chMessaggioInviato[10] - 48) * 10)) + (chMessaggioInviato[11] - 48));
                        // The reply must be for the device that was requested; a mismatch rejects
                        // it.
                        if ((numInviato == numRicevuto))
                        {
                            // The device at index n-1 is assumed to be number n, as laid out by
                            // CreaSMZ; a received number of 0 gives index -1 and ends in the
                            // catch. The line is passed along to the device's own decoder.
                            risp = this.dispositivi[(numRicevuto - 1)].RiceviMessaggioDownload(msgRicevuto, this);
                        }
                        else
                        {
                            risp = false;
                        }
                        break;
                    case 'Z':
                        // Zones use two digits at 9-10: "07" gives 7.
                        numRicevuto = (((chMsgRicevuto[9] - 48) * 10) + (chMsgRicevuto[10] - 48));
                        numInviato = (((chMessaggioInviato[9] - 48) * 10) + (chMessaggioInviato[10] - 48));
                        if ((numInviato == numRicevuto))
                        {
                            // Zone n is taken from index n-1; a zone number above the list size
                            // throws and the method returns false.
                            risp = this.zone[(numRicevuto - 1)].RiceviMessaggioDownload(msgRicevuto);
                        }
                        else
                        {
                            risp = false;
                        }
                        break;
                    // Any character at index 7 other than 'D' or 'Z' rejects the reply without
                    // touching the lists.
                    default:
                        risp = false;
                        break;
                }

                return risp;
            }
            catch (Exception)
            {
                return false; 
            }
        }


            
    }
}
