/*
 * Holds one board's actuator settings and converts them to and from a single DPBI/DVBI frame:
 * timings in seconds, wired formula, unit, line, zone, formula, input operator and stop mode. The
 * frame has two layouts, picked by VersioneNuova from the plant's central type: the old one
 * carries the input operator and a stop digit, while the new one omits the operator and sends 'S'.
 * CreaMessaggiSchedaS444 wraps the setting frame between two fixed frames.
 * CreaMessaggiSchedaDownload sends a DQBI query, and RiceviMessaggioDownload checks the reply
 * header before RiceviMessaggioDownloadScheda writes each field back.
 */
using System.Collections.Generic;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Drawing.Printing;
using System.Security;


namespace S040Configurazione.Classi
{
    [Serializable]
    public class SchedaS444 : Scheda
    {

        private TipoAttuatori  tAttuatori;
        /// <summary>
        /// Timing fields hold seconds; Globals.GetMinSecFromSec splits them for sending and
        /// Globals.GetSecFromMinSec rebuilds them on reading.
        /// </summary>
        private int ritardoEV1;
        private int durataEV1;
        private int ritardoEV2;
        private int durataEV2;
        /// <summary>
        /// Shares its frame slot with ritardoEV1; the actuator letter decides which of the two is
        /// sent and which one a reply fills.
        /// </summary>
        private int tempoEvacuazione;
        private int numFormulaCablata;
        /// <summary>
        /// Sent as three characters padded with '0'; an empty value travels as "000" and reads back
        /// as empty.
        /// </summary>
        private string unita;
        private int numLinea;
        private int numZona;
        private int formula1;
        private TipoOperatore operatoreIngressiHW;
        private ModalitaStop mSTOP;

        #region PROPRIETA'

        public TipoAttuatori  TAttuatori
        {
            get { return tAttuatori; }
            set { tAttuatori = value; }
        }

        public int RitardoEV1
        {
            get { return ritardoEV1; }
            set { ritardoEV1 = value; }
        }

        public int DurataEV1
        {
            get { return durataEV1; }
            set { durataEV1 = value; }
        }

        public int RitardoEV2
        {
            get { return ritardoEV2; }
            set { ritardoEV2 = value; }
        }

        public int DurataEV2
        {
            get { return durataEV2; }
            set { durataEV2 = value; }
        }

        public int TempoEvacuazione
        {
            get { return tempoEvacuazione; }
            set { tempoEvacuazione = value; }
        }

        public int NumFormulaCablata
        {
            get { return numFormulaCablata; }
            set { numFormulaCablata = value; }
        }

        public string Unita
        {
            get { return unita; }
            set { unita = value; }
        }

        public int NumLinea
        {
            get { return numLinea; }
            set { numLinea = value; }
        }

        public int NumZona
        {
            get { return numZona; }
            set { numZona = value; }
        }

        public int Formula1
        {
            get { return formula1; }
            set { formula1 = value; }
        }

        public TipoOperatore OperatoreIngressiHW
        {
            get { return operatoreIngressiHW; }
            set { operatoreIngressiHW = value; }
        }

        public ModalitaStop MSTOP
        {
            get { return mSTOP; }
            set { mSTOP = value; }
        }

        //il cmd DVB della versione del firmware 2.0/S040A2.0 ha un campo in piu' che e' il parametro relativo alla fine della scadenza
        // bisogna verificare la versione del firmware della Caldaie 
        public bool VersioneNuova
        {
            get
            {
                // Plain string comparison with the name of TipoCentrale.S040: that value selects
                // the old layout, and any other string selects the new one.
                if (Globals.Impianto.TipoCentrale != TipoCentrale.S040.ToString())
                {
                    //S040 A2 MPC
                    return true;
                }
                else
                {
                    //S040
                    return false;
                }
            }
        }

        #endregion


        #region METODI


        /// <summary>
        /// These NA defaults go out as actuator 'E', operator "|---" and stop '1'.
        /// </summary>
        public SchedaS444()
        {
            tAttuatori = TipoAttuatori.NA;
            ritardoEV1 = 0;
            durataEV1 = 0;
            ritardoEV2 = 0;
            durataEV2 = 0;
            tempoEvacuazione = 0;
            numFormulaCablata = 0;
            unita = "";
            numLinea = 0;
            numZona = 0;
            formula1 = 0;
            operatoreIngressiHW = TipoOperatore.NA;
            mSTOP = ModalitaStop.NA;          
        }


        /// <summary>
        /// Appends three messages in order: the fixed 6PIL000 frame expecting itself back, the
        /// setting frame, then the fixed 6PFL000 frame. indice becomes the character after DPBI,
        /// e.g. 2 → '2'.
        /// </summary>
        public void CreaMessaggiSchedaS444(ref List<MessRisp> messaggi, int indice)
        {
            string cmd = "";
            MessRisp m = new MessRisp();
            int minuti = 0;
            int secondi = 0;
            char temp1 = '0', temp2 = '0';

            // EV01 eliminato dalla caldaia ( VERSIONE NUOVA )
            cmd = "(" + NomeScheda + "6PIL000)";
            m.Messaggio = cmd;
            m.Risposta = m.Messaggio;
            messaggi.Add(m);


            //creazione messaggio principale DPB
            cmd = "(" + NomeScheda + "DPBI" + (char)(48 + indice);


            //tipo attuatori
            string  ta;
           
            // Old-layout positions: 8 indice, 9 actuator letter, 10-17 four minute/second pairs,
            // 18 wired formula, 19-21 unit, 22 line, 23-24 zone, 25-28 operator, 29-30 formula1,
            // 31 stop, 32 ')'.
            switch (tAttuatori)
            {
                case TipoAttuatori.NA:
                    ta = "E";
                    break;
                case TipoAttuatori.Elettrovalvole:
                    ta = "E";
                    break;
                case TipoAttuatori.Elettroesplodenti:
                    ta = "S";
                    break;
                default:
                    ta = "E";
                    break;
            }
            // After the letter come either the evacuation time or the EV1 delay, in the same two
            // characters; the letter tells the parser which of the two was sent.
            cmd += ta;

            if (tAttuatori == TipoAttuatori.Elettroesplodenti)
            {
                //ritardo est CAMPO OBBLIGATORIO
                Globals.GetMinSecFromSec(tempoEvacuazione, ref minuti, ref secondi);
                // Each part is one character '0' + value, so 9 gives '9' but 10 gives ':'; the
                // parser subtracts 48 to undo it.
                cmd += (char)(48 + minuti) + ((char)(48 + secondi)).ToString();


            }
            else
            {
                //ritardo EV1
                Globals.GetMinSecFromSec(ritardoEV1, ref minuti, ref secondi);
                cmd += (char)(48 + minuti) + ((char)(48 + secondi)).ToString();
            }

            Globals.GetMinSecFromSec(durataEV1, ref minuti, ref secondi);
            cmd += (char)(48 + minuti) + ((char)(48 + secondi)).ToString();

            //OBSOLETI ma OBBLIGATORI TEMPI EV2
            Globals.GetMinSecFromSec(ritardoEV2, ref minuti, ref secondi);
            cmd += (char)(48 + minuti) + ((char)(48 + secondi)).ToString();

            Globals.GetMinSecFromSec(durataEV2, ref minuti, ref secondi);
            cmd += (char)(48 + minuti) + ((char)(48 + secondi)).ToString();

            //formula cablata
            cmd += (char)(48 + numFormulaCablata);


            //unita
            cmd += unita.PadRight(3, '0');

            //linea
            cmd += (char)(48 + numLinea);

            //numzona
            temp1 = (char)(48 + numZona / 10);
            temp2 = (char)(48 + numZona % 10);
            // Zone as two digits: 7 → "07", 23 → "23".
            cmd += temp1 + temp2.ToString();

            //operatore ingressi
            if (VersioneNuova == false)
            {
                // Old layout only: '|' followed by the operator character three times, which the
                // parser requires to match at 26-28.
                switch (operatoreIngressiHW)
                {
                    case TipoOperatore.NA:
                        cmd += "|---";
                        break;
                    case TipoOperatore.AND:
                        cmd += "|&&&";
                        break;
                    case TipoOperatore.OR:
                        cmd += "||||";
                        break;
                    default:
                        cmd += "|---";
                        break;
                }
            }

            //formula 1
            if (formula1 == 0)
            {
                //accorpamento est
                temp1 = '1';
                temp2 = '0';
            }
            else
            {
                temp1 = (char)(48 + formula1 / 10);
                temp2 = (char)(48 + formula1 % 10);
            }
            // Zero goes out as "10", so after reading back formula1 holds 10; other values are
            // sent as two digits, e.g. 5 → "05".
            cmd += temp1 + temp2.ToString();

            //stop
            if (VersioneNuova == false)
            {
                // NA and Sospesa both go out as '1', so NA reads back as Sospesa.
                switch (mSTOP)
                {
                    case ModalitaStop.NA:
                        cmd += "1";
                        break;
                    case ModalitaStop.Sospesa:
                        cmd += "1";
                        break;
                    case ModalitaStop.Permanente:
                        cmd += "2";
                        break;
                    case ModalitaStop.Reset:
                        cmd += "3";
                        break;
                    default:
                        cmd += "1";
                        break;
                }
            }
            else
            {
                // The new layout puts a fixed 'S' here and, with no operator, ends four characters
                // earlier.
                cmd += 'S';
            }

            cmd += ")";

            //aggiunta messaggio
            m = new MessRisp();
            m.Messaggio = cmd;
            // The expected reply is the same frame with DPB changed to DVB; the new layout also
            // expects four '*' before the closing ')', e.g. "...05S)" comes back as "...05S****)".
            m.Risposta = m.Messaggio.Replace("DPB", "DVB");

            if (VersioneNuova == true)
                m.Risposta = m.Risposta.Insert(m.Risposta.Length - 1, "****");

            messaggi.Add(m);

            // EV02 eliminato dalla caldaia ( VERSIONE NUOVA )
            cmd = "(" + NomeScheda + "6PFL000)";
            m = new MessRisp();
            m.Messaggio = cmd;
            m.Risposta = m.Messaggio;
            messaggi.Add(m);

        }






        /// <summary>
        /// Requests the settings with one DQBI query between the section "L" start and end markers;
        /// its Risposta is left empty.
        /// </summary>
        public void CreaMessaggiSchedaDownload(ref List<MessRisp> messaggi)
        {
            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "L", true));
            MessRisp m = new MessRisp();
            m.Messaggio = "(" + NomeScheda + "DQBI)";
            //la scheda ci risponde con lo stesso messaggio
            m.Risposta = "";
            messaggi.Add(m);

            messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(NomeScheda, "L", false));

        }




        /// <summary>
        /// The header checks match the other boards' receivers, but DVBI carries no item digit, so
        /// nothing is compared with the request before RiceviMessaggioDownloadScheda parses the
        /// frame.
        /// </summary>
        public bool RiceviMessaggioDownload(MessRisp ms, string msgRicevuto)
        {
            char[] ric = msgRicevuto.ToCharArray();

            //verifico che inizi con (
            if (ric.Length < 9 || ric[0] != '(')
                return false;

            //verifico che la scheda sia quella corretta
            string schedaRic = ric[1] + ric[2].ToString() + ric[3];
            if (schedaRic != NomeScheda)
                return false;

            //verifico la tipologia del messaggio
            //sequenza di messaggi cha formano la scheda
            //DVBI
            if (msgRicevuto.Substring(4, 4) == "DVBI")
            {

                if (RiceviMessaggioDownloadScheda(msgRicevuto) == false)
                    return false;

            }
            else
            {
                return false;
            }

            return true;
        }




        /// <summary>
        /// Fields are overwritten as each position is read, so a reply rejected at the operator or
        /// at the closing ')' still leaves the earlier fields changed. There is no try/catch here,
        /// so a reply shorter than the indexes read throws IndexOutOfRangeException.
        /// </summary>
        public bool RiceviMessaggioDownloadScheda(string msgRicevuto)
        {
            // 'E' at index 9 selects Elettrovalvole and fills ritardoEV1; any other letter selects
            // Elettroesplodenti and fills tempoEvacuazione, leaving the other timing unchanged.
            char[] ric = msgRicevuto.ToCharArray();


            //E EV1 , S EVACUAZIONE
            if (ric[9] == 'E')
            {
                tAttuatori = TipoAttuatori.Elettrovalvole;
                ritardoEV1 = Globals.GetSecFromMinSec(ric[10] - 48, ric[11] - 48);
            }
            else
            {
                tAttuatori = TipoAttuatori.Elettroesplodenti;
                tempoEvacuazione = Globals.GetSecFromMinSec(ric[10] - 48, ric[11] - 48);

            }


            durataEV1 = Globals.GetSecFromMinSec(ric[12] - 48, ric[13] - 48);

            //TEMPI EV2 OBSOLETI
            ritardoEV2 = Globals.GetSecFromMinSec(ric[14] - 48, ric[15] - 48);
            durataEV2 = Globals.GetSecFromMinSec(ric[16] - 48, ric[17] - 48);

            numFormulaCablata = ric[18] - 48;
            unita = ric[19] + ric[20].ToString() + ric[21];
            // Undoes the '0' padding of an empty unit.
            if (unita == "000")
                unita = "";

            numLinea = ric[22] - 48;

            // '0','7' → 7; '2','3' → 23.
            numZona = ((ric[23] - 48) * 10) + (ric[24] - 48);

            //destinazioni:      conv(3)? ric( 26,27,28)==';' : ric(26,27,28)==' '
            //operatore logico/singole/estese
            if (VersioneNuova)
            {
                // In the new layout formula1 sits at 25-26 and parsing ends here, so the operator,
                // the stop mode and the closing ')' are not read and keep their previous values.
                formula1 = ((ric[25] - 48) * 10) + (ric[26] - 48);

                return true;
            }
            else
            {
                // verifico ingressi hw inclusi
                if (ric[26] == ric[27] && ric[26] == ric[28])
                {
                    // All three operator characters must agree; the '|' at 25 is not checked.
                    switch (ric[26])
                    {
                        case '-':
                            operatoreIngressiHW = TipoOperatore.NA;
                            break;
                        case '|':
                            operatoreIngressiHW = TipoOperatore.OR;
                            break;
                        case '&':
                            operatoreIngressiHW = TipoOperatore.AND;
                            break;
                        default:
                            operatoreIngressiHW = TipoOperatore.NA;
                            break;
                    }
                }
                else
                {
                    return false;
                }

                // Old layout: formula1 at 29-30, stop digit at 31.
                formula1 = ((ric[29] - 48) * 10) + (ric[30] - 48);

                //stop
                switch (ric[31])
                {
                    case '1':
                        mSTOP = ModalitaStop.Sospesa;
                        break;
                    case '2':
                        mSTOP = ModalitaStop.Permanente;
                        break;
                    case '3':
                        mSTOP = ModalitaStop.Reset;
                        break;
                    default:
                        mSTOP = ModalitaStop.NA;
                        break;
                }

            }


            // Only the old layout reaches this check, with ')' at 32.
            if (ric[32] != ')')
                return false;

            return true;

        }

        #endregion



    }




}
