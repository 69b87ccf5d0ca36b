/*
 * Builds the ordered list of protocol messages for an exchange with the plant and its boards, then
 * walks that list as replies arrive. The builders fill messaggi and set messaggioDaInviare, the
 * index of the current message. Full upload, download and archive lists put two polling queries at
 * indices 0 and 1 and the real content from index 2, where the builders leave the index.
 * ControllaMessaggioRicevuto checks each reply's CRC and then advances, restarts or holds the
 * index. It uses VerificaRisposta to match a reply against a fixed expected text or hand it to the
 * plant or board that parses it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace S040Configurazione.Classi
{
    /// <summary>
    /// One exchange: Messaggio is the text sent, and Risposta is either the expected reply, where
    /// each '*' matches any character, or empty, in which case VerificaRisposta passes the reply to
    /// the plant or board code that parses it.
    /// </summary>
    public class MessRisp
    {
        public MessRisp()
        {
            Messaggio = "";
            Risposta = "";
            Command = CommandType.Nessuno;
        }

        public MessRisp(string messaggio)
        {
            Messaggio = messaggio;
            Risposta = "";
            Command = CommandType.Nessuno;
        }

        public string Messaggio { get; set; }
        public string Risposta { get; set; }
        public CommandType Command { get; set; }

        List<byte> messByteReceived;
        List<byte> messByteSend;
    }
    public class ComunicazioneConfigurazione
    {
        /// <summary>
        /// These select what a board adds to a build: bConfigurazione gates the per-type board
        /// messages, bFormule the formula messages, and bLinea1/bLinea2 go to the S441 and S442
        /// builders. Non-polling upload and download builds reset all four to true first.
        /// </summary>
        private bool bConfigurazione;
        private bool bFormule;
        private bool bLinea1;
        private bool bLinea2;
        private List<MessRisp> messaggi;
        /// <summary>
        /// Index of the message whose reply is awaited: builders set 0 or 2,
        /// ControllaMessaggioPolling sets 0 or 1, and an accepted reply adds one.
        /// </summary>
        private int messaggioDaInviare;
        private string nomeScheda;
        private bool polling;
        /// <summary>
        /// Handed to the board handlers for DQK and DQF replies in VerificaRisposta, by ref for
        /// DQK.
        /// </summary>
        private Hashtable schede;
        private SelezioneComunicazione selComunicazione;
        private SensoComunicazione senComunicazione;

        public List<MessRisp> Messaggi
        {
            get { return messaggi; }
            set { messaggi = value; }
        }
        public int MessaggioDaInviare
        {
            get { return messaggioDaInviare; }
            set { messaggioDaInviare = value; }
        }
        public SelezioneComunicazione SelComunicazione
        {
            get { return selComunicazione; }
            set { selComunicazione = value; }
        }
        public string NomeScheda
        {
            get { return nomeScheda;  }
            set { nomeScheda = value; }
        }        
        public bool BConfigurazione
        {
            get { return bConfigurazione; }
            set { bConfigurazione = value; }
        }
        public bool BFormule
        {
            get { return bFormule; }
            set { bFormule = value; }
        }
        public bool BLinea1
        {
            get { return bLinea1; }
            set { bLinea1 = value; }
        }
        public bool BLinea2
        {
            get { return bLinea2; }
            set { bLinea2 = value; }
        }
        public bool Polling
        {
            get { return polling; }
            set { polling = value; }
        }
        public SensoComunicazione SenComunicazione
        {
            get { return senComunicazione; }
            set { senComunicazione = value; }
        }
        public Hashtable Schede
        {
            get { return schede; }
            set { schede = value; }
        }
        public ComunicazioneConfigurazione()
        {
            messaggi = new List<MessRisp>();
            messaggioDaInviare = 0;
            selComunicazione = SelezioneComunicazione.Tutto;
            nomeScheda = "";
            bConfigurazione = true;
            bFormule = true;
            bLinea1 = true;
            bLinea2 = true;
            polling = false;
            senComunicazione = SensoComunicazione.Upload;
            schede = new Hashtable();
        }
        /// <summary>
        /// Appends "$" + plant name + "Q" and then the same with "Y". Every shown caller clears the
        /// list first, so these two sit at indices 0 and 1, the two values
        /// ControllaMessaggioPolling chooses between.
        /// </summary>
        public void CreaMessaggiPolling()
        {
            MessRisp messaggioRisp = new MessRisp();
            messaggioRisp.Messaggio = "$" + Globals.Impianto.NomeCentrale + "Q";
            messaggi.Add(messaggioRisp);
            messaggioRisp = new MessRisp();
            messaggioRisp.Messaggio = "$" + Globals.Impianto.NomeCentrale + "Y";
            messaggi.Add(messaggioRisp);
        }
        /// <summary>
        /// A direction other than Upload or Download leaves the list as it is and returns true.
        /// </summary>
        public bool CreaMessaggiDaInviare(FrameworkElement fe)
        {
            bool risultato=true;
            switch (senComunicazione)
            {
                case SensoComunicazione.Upload:
                    risultato = CreaMessaggiDaInviareUpload(fe);
                    break;
                case SensoComunicazione.Download:
                    risultato = CreaMessaggiDaInviareDownload(fe);
                    break;
            }
            return risultato;
        }
        /// <summary>
        /// Example: nome "N1", tipo "C" and inizio true give "(N16PIC000)"; inizio false gives
        /// "(N16PFC000)". Risposta is the same text, so the reply must echo the marker.
        /// </summary>
        public static MessRisp CreaMsgInizioFine(string nome,string tipoProgrammazione,bool  inizio)
        {
                    MessRisp messaggioRisp = new MessRisp();
                    messaggioRisp.Messaggio += "(" + nome +  "6P" + (inizio ? "I" : "F")+ tipoProgrammazione+ "000)";
                    messaggioRisp.Risposta = messaggioRisp.Messaggio;
                    return messaggioRisp;
        }
        /// <summary>
        /// indice is the 1-based board position, used only by the S441, S442 and S444 builders. An
        /// unlisted board type adds no configuration messages but still gets formula messages when
        /// bFormule is set; S448 and S500 never get them. A board whose TScheda does not match its
        /// class makes the cast throw, which the upload build catches.
        /// </summary>
        public void CreaMessaggiDaInviareUploadScheda(Scheda scheda, int indice)
        {
            
            if (bConfigurazione)
            {
                switch (scheda.TScheda)
                {
                    case TipoScheda.S441:
                        SchedaS441 scheda441 = (SchedaS441)scheda;
                        scheda441.CreaMessaggiScheda441(ref messaggi, bLinea1, bLinea2,indice);
                        break;
                    case TipoScheda.S442:
                        SchedaS442 scheda442 = (SchedaS442)scheda;
                        scheda442.CreaMessaggiScheda442(ref messaggi, bLinea1, bLinea2,indice);
                        break;
                    case TipoScheda.S443:
                        SchedaS443 scheda443 = (SchedaS443)scheda;
                        scheda443.CreaMessaggiScheda(ref messaggi);
                        break;
                    case TipoScheda.S444:
                        SchedaS444 scheda444 = (SchedaS444)scheda;
                        scheda444.CreaMessaggiSchedaS444(ref messaggi,indice);
                        break;
                    case TipoScheda.S448:
                        SchedaS448 scheda448 = (SchedaS448)scheda;
                        scheda448.CreaMessaggiScheda(ref messaggi);
                        break;
                    case TipoScheda.S453:
                        SchedaS453 scheda453 = (SchedaS453)scheda;
                        scheda453.CreaMessaggiScheda(ref messaggi);
                        break;
                    case TipoScheda.S500:
                        SchedaS500 scheda500 = (SchedaS500)scheda;
                        scheda500.CreaMessaggiScheda(ref messaggi);
                        break;
                }
            }
            if (bFormule && scheda.TScheda != TipoScheda.S448 && scheda.TScheda != TipoScheda.S500)
                scheda.CreaMessaggiUploadFormule(ref messaggi);
        }
        /// <summary>
        /// Same flag and type rules as the upload version; here only S441 and S442 receive indice.
        /// </summary>
        public void CreaMessaggiDaInviareDownloadScheda(Scheda scheda, int indice)
        {
            if (bConfigurazione)
            {
                switch (scheda.TScheda)
                {
                    case TipoScheda.S441:
                        SchedaS441 scheda441 = (SchedaS441)scheda;
                        scheda441.CreaMessaggiScheda441Download(ref messaggi, bLinea1, bLinea2, indice);
                        break;
                    case TipoScheda.S442:
                        SchedaS442 scheda442 = (SchedaS442)scheda;
                        scheda442.CreaMessaggiScheda442Download(ref messaggi, bLinea1, bLinea2, indice);
                        break;
                    case TipoScheda.S443:
                        SchedaS443 scheda443 = (SchedaS443)scheda;
                        scheda443.CreaMessaggiSchedaDownload(ref messaggi);
                        break;
                    case TipoScheda.S444:
                        SchedaS444 scheda444 = (SchedaS444)scheda;
                        scheda444.CreaMessaggiSchedaDownload(ref messaggi);
                        break;
                    case TipoScheda.S448:
                        SchedaS448 scheda448 = (SchedaS448)scheda;
                        scheda448.CreaMessaggiSchedaDownload(ref messaggi);
                        break;
                    case TipoScheda.S453:
                        SchedaS453 scheda453 = (SchedaS453)scheda;
                        scheda453.CreaMessaggiSchedaDownload(ref messaggi);
                        break;
                    case TipoScheda.S500:
                        SchedaS500 scheda500 = (SchedaS500)scheda;
                        scheda500.CreaMessaggiSchedaDownload(ref messaggi);
                        break;
                }
            }
            if (bFormule && scheda.TScheda != TipoScheda.S448 && scheda.TScheda != TipoScheda.S500)
                scheda.CreaMessaggiDownloadFormule(ref messaggi);
        }
        /// <summary>
        /// Clears the list, adds the polling pair and archive requests 1 to 249, and starts at
        /// index 2. On an exception it shows the ComConf.ErrCreazione text with the exception, logs
        /// it and returns false, leaving whatever was already added.
        /// </summary>
        public bool CreaMessaggiDaInviareDownloadRegistro(FrameworkElement fe)
        {
            try
            {
                messaggi.Clear();
                messaggioDaInviare = 0;
                CreaMessaggiPolling();
                CreaMessaggiDaInviareDownloadRegistro(250);
                messaggioDaInviare = 2;
                return true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(fe.FindResource("ComConf.ErrCreazione") + ex.ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Error);
                App.log.WriteLog(this.GetType().Name, "CreaMessaggiDaInviare", "Errore nella creazione dei messaggi", ex);
                return false;
            }
        }
        /// <summary>
        /// Appends without clearing, one request per number from 1 to numeroMessaggi - 1: 250 gives
        /// 249 messages, and 1 or less gives none.
        /// </summary>
        public bool CreaMessaggiDaInviareDownloadRegistro(int numeroMessaggi)
        {
            for (int i= 1; i < numeroMessaggi; i ++)
                messaggi.Add(Globals.Impianto.CreaMessaggioDownloadArchivio(i));
            return true;
        }
        /// <summary>
        /// In polling mode the list is just the polling pair, the index stays 0 and the flags are
        /// untouched. Otherwise the layout after the pair is: plant start marker, plant
        /// configuration messages, end marker, then the named board (SoloScheda) or every board
        /// (Tutto). Other selections send plant messages only, and the plant part is added whatever
        /// the flags say.
        /// </summary>
        public bool CreaMessaggiDaInviareUpload(FrameworkElement fe)
        {
            try
            {
                Scheda scheda=null;
                int indice=0;
                messaggi.Clear();
                messaggioDaInviare = 0;
                if (polling)
                {
                    CreaMessaggiPolling();
                }
                else
                {
                    CreaMessaggiPolling();
                    bLinea1 = true;
                    bLinea2 = true;
                    bConfigurazione = true;
                    bFormule = true;
                    // A flag is cleared only when its box is visible and explicitly unchecked; a
                    // null IsChecked counts as checked. A missing or non-CheckBox element throws
                    // into the catch.
                    if (!(((CheckBox)fe.FindName("chkConfigurazione")).IsChecked ?? true) && ((CheckBox)fe.FindName("chkConfigurazione")).IsVisible)
                        bConfigurazione = false;
                    if (!(((CheckBox)fe.FindName("chkFormuleComplesse")).IsChecked ?? true) && ((CheckBox)fe.FindName("chkFormuleComplesse")).IsVisible)
                        bFormule = false;
                    if (!(((CheckBox)fe.FindName("chkLinea1")).IsChecked ?? true) && ((CheckBox)fe.FindName("chkLinea1")).IsVisible)
                        bLinea1 = false;
                    if (!(((CheckBox)fe.FindName("chkLinea2")).IsChecked ?? true) && ((CheckBox)fe.FindName("chkLinea2")).IsVisible)
                        bLinea2 = false;
                    messaggi.Add(CreaMsgInizioFine(Globals.Impianto.NomeCentrale,"C",true));
                    List<MessRisp> messaggiImpianto = Globals.Impianto.CreaMessaggioUploadConfigurazione();
                    foreach (MessRisp mr in messaggiImpianto)
                        messaggi.Add(mr);
                    messaggi.Add(CreaMsgInizioFine(Globals.Impianto.NomeCentrale, "C", false)); 
                    if (selComunicazione == SelezioneComunicazione.SoloScheda)
                    {
                        // The position returned through indice gets the same +1 as the loop below;
                        // an unknown name gives null and no board messages.
                        scheda = Globals.Impianto.GetModuleFromName(nomeScheda, ref indice);
                        if (scheda != null)
                            CreaMessaggiDaInviareUploadScheda(scheda, indice + 1);
                    }
                    if (selComunicazione == SelezioneComunicazione.Tutto)
                    {
                        for (indice = 0; indice < Globals.Impianto.Schede.Count; indice ++ )
                        {
                            CreaMessaggiDaInviareUploadScheda(Globals.Impianto.Schede[indice], indice + 1);
                        }
                    }
                    messaggioDaInviare = 2;
                }
                return true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(fe.FindResource("ComConf.ErrCreazione") + ex.ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Error);
                App.log.WriteLog(this.GetType().Name, "CreaMessaggiDaInviare", "Errore nella creazione dei messaggi", ex);
                return false;
            }
        }
        /// <summary>
        /// Polling mode works as in upload. Otherwise the flags are reset to true without reading
        /// any checkbox. SoloScheda requests that board alone, without the plant configuration;
        /// other selections request the plant configuration, and Tutto adds every board. No start
        /// or end markers are added.
        /// </summary>
        public bool CreaMessaggiDaInviareDownload(FrameworkElement fe)
        {
            try
            {
                Scheda scheda = null;
                int indice = 0;
                messaggi.Clear();
                messaggioDaInviare = 0;
                if (polling)
                {
                    CreaMessaggiPolling();
                }
                else
                {
                    CreaMessaggiPolling();
                    bConfigurazione = true;
                    bFormule = true;
                    bLinea1 = true;
                    bLinea2 = true;
                    if (selComunicazione == SelezioneComunicazione.SoloScheda)
                    {
                        scheda = Globals.Impianto.GetModuleFromName(nomeScheda, ref indice);
                        if (scheda != null)
                            CreaMessaggiDaInviareDownloadScheda(scheda, indice + 1);
                    }
                    else
                    {
                        List<MessRisp> messaggiImpianto = Globals.Impianto.CreaMessaggioDownloadConfigurazione();
                        foreach (MessRisp mr in messaggiImpianto)
                            messaggi.Add(mr);
                    }
                        if (selComunicazione == SelezioneComunicazione.Tutto)
                        {
                            for (indice = 0; indice < Globals.Impianto.Schede.Count; indice++)
                            {
                                CreaMessaggiDaInviareDownloadScheda(Globals.Impianto.Schede[indice], indice + 1);
                            }
                        }
                    messaggioDaInviare = 2;
                }
                return true;
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(fe.FindResource("ComConf.ErrCreazione") + ex.ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Error);
                App.log.WriteLog(this.GetType().Name, "CreaMessaggiDaInviare", "Errore nella creazione dei messaggi", ex);
                return false;
            }
        }
        /// <summary>
        /// Replaces the list object instead of clearing it, so a list taken earlier through
        /// Messaggi keeps its old content; the single message sits at index 0.
        /// </summary>
        public bool CreaMessaggiDaInviareReset(FrameworkElement fe)
        {
            messaggi = new List<MessRisp>();
            messaggi.Add(Globals.Impianto.CreaMessaggioReset());
            messaggioDaInviare = 0;                        
            return true;
        }
        public bool CreaMessaggiDaInviareDataOra(FrameworkElement fe)
        {
            messaggi = new List<MessRisp>();
            messaggi.Add(Globals.Impianto.CreaMessaggioSyncDateTime());
            messaggioDaInviare = 0;
            return true;
        }
        /// <summary>
        /// The nomeScheda parameter hides the field of the same name, so the name passed in is the
        /// one used.
        /// </summary>
        public bool CreaMessaggioDaInviareRele(FrameworkElement fe, string nomeScheda, int numeroRele, bool on_off)
        {
            messaggi = new List<MessRisp>();
            messaggi.Add(Globals.Impianto.CreaMessaggioRele(nomeScheda, numeroRele, on_off));
            messaggioDaInviare = 0;
            return true;
        }
        public bool CreaMessaggioDaInviareSerialNumber(FrameworkElement fe, string nomeScheda)
        {
            messaggi = new List<MessRisp>();
            messaggi.Add(Globals.Impianto.CreaMessaggioSerialNumber(nomeScheda));
            messaggioDaInviare = 0;
            return true;
        }
        // Esamina il messaggio ricevuto e indica se fara' parte della sequenza di invio dei messaggi e quale elemento della lista
        public void ControllaMessaggioPolling(string msgRicevuto)
        {
            // Example: with plant name "N1", the replies "$N10" and "$N1W" both send the sequence
            // back to message 0.
            if ((msgRicevuto == "$" + Globals.Impianto.NomeCentrale + "0") ||
                (msgRicevuto == "$" + Globals.Impianto.NomeCentrale + "W"))
            {
                messaggioDaInviare = 0;
                return;
            }
            
            // The box shows the 32 characters at positions 7 to 38, so position 39 is not shown.
            if (msgRicevuto.Length == 40 && msgRicevuto.Substring(4, 3) == "SEE")
            {
                System.Windows.MessageBox.Show(msgRicevuto.Substring(7, 32), "Serial Number", MessageBoxButton.OK, MessageBoxImage.Information);
                messaggioDaInviare = 1;
                return;
            }
            messaggioDaInviare = 1;
        }

        /// <summary>
        /// When Risposta is empty, the parser is chosen from the message text. Character 1 'a'
        /// means the plant; otherwise characters 1 to 3 name the board and 4 to 6 give the request.
        /// For example, "(B01DQK" gives board "B01" and request "DQK".
        /// </summary>
        public bool VerificaRisposta(string msgRicevuto, MessRisp messaggio)
        {
            int i = 0;
            StringBuilder mRicevutoMascherato = new StringBuilder(msgRicevuto);
            if (messaggio.Risposta != "")
            {
                // Each '*' position in Risposta is copied into the received text, so that
                // character is ignored; e.g. expected "(N*)" accepts "(N5)". A '*' past the end
                // of a shorter reply is skipped, and the lengths then differ.
                while (i > -1)
                {
                    i = messaggio.Risposta.IndexOf('*', i);
                    if (i > -1)
                    {
                        if (i < mRicevutoMascherato.Length)
                            mRicevutoMascherato[i] = '*';
                        i++;
                    }
                }
                // A masked reply containing "DVBI" is accepted for any expected text containing
                // "DPBI", before the exact comparison.
                if (mRicevutoMascherato.ToString().Contains("DVBI") && messaggio.Risposta.Contains("DPBI"))
                    return true;
                else
                    return (mRicevutoMascherato.ToString() == messaggio.Risposta);
            }
            if (messaggio.Messaggio.ToCharArray()[1] == 'a')        // Centrale
                return Globals.Impianto.RiceviMessaggioDownload(messaggio, msgRicevuto);
            
            string nomeScheda = messaggio.Messaggio.Substring(1, 3);
            string tipoRichiesta = messaggio.Messaggio.Substring(4, 3);
            Scheda scheda = Globals.Impianto.GetModuleFromName(nomeScheda);
            // DQK and DQF replies go to the same Scheda handlers whatever the board type, before
            // the type dispatch.
            if (tipoRichiesta == "DQK")     // Dimensione schede
                return scheda.MessaggioSchedeDownload(msgRicevuto,ref schede);
            if (tipoRichiesta == "DQF")     // Formule complesse
                return scheda.MessaggioFormulaDownload(messaggio,msgRicevuto,schede);

            // An unlisted board type falls through to false, so the reply counts as not matching.
            switch (scheda.TScheda)
            {
                case TipoScheda.S441:
                    SchedaS441 scheda441 = (SchedaS441)scheda;
                    return scheda441.RiceviMessaggioDownload(messaggio, msgRicevuto);
                case TipoScheda.S442:
                    SchedaS442 scheda442 = (SchedaS442)scheda;
                    return scheda442.RiceviMessaggioDownload(messaggio, msgRicevuto);
                case TipoScheda.S443:
                    SchedaS443 scheda443 = (SchedaS443)scheda;
                    return scheda443.RiceviMessaggioDownload(messaggio, msgRicevuto);
                case TipoScheda.S444:
                    SchedaS444 scheda444 = (SchedaS444)scheda;
                    return scheda444.RiceviMessaggioDownload(messaggio, msgRicevuto);
                case TipoScheda.S448:
                    SchedaS448 scheda448 = (SchedaS448)scheda;
                    return scheda448.RiceviMessaggioDownload(messaggio, msgRicevuto);
                case TipoScheda.S500:
                    SchedaS500 scheda500 = (SchedaS500)scheda;
                    return scheda500.RiceviMessaggioDownload(messaggio, msgRicevuto);
                case TipoScheda.S453:
                    SchedaS453 scheda453 = (SchedaS453)scheda;
                    return scheda453.RiceviMessaggioDownload(messaggio, msgRicevuto);
            }
            return false;
        }
        /// <summary>
        /// Needs messaggioDaInviare inside the list and, for a board, a message of at least 4
        /// characters.
        /// </summary>
        public bool MessaggioACentrale(ref string scheda)
        {
            if (messaggi[messaggioDaInviare].Messaggio.Substring(1, 1) == "a")
            {
                scheda = "";
                return true;
            }
            else
            {
                scheda = messaggi[messaggioDaInviare].Messaggio.Substring(1, 3);
                return false;
            }
        }
        /// <summary>
        /// In polling mode every reply with a good CRC is accepted. Otherwise, index 0 jumps to 2
        /// and a matching reply advances by one. A non-matching reply to message 2 restarts at 0
        /// and is still accepted, while one to any later message returns false with the index
        /// unchanged.
        /// </summary>
        public bool ControllaMessaggioRicevuto(string msgRicevuto)
        {
            bool risultato = false;
            // Example: a 12-character reply gives 11 with a '$' and 10 without. msgRicevuto goes
            // by ref, so later checks see the text as CheckCRC leaves it. A failed check returns
            // false and leaves the index alone.
            int p = msgRicevuto.IndexOf("$") >= 0 ? msgRicevuto.Length - 1 : msgRicevuto.Length - 2;
            if (Globals.CheckCRC(ref msgRicevuto,p))
            {
                if (polling)
                {
                    ControllaMessaggioPolling(msgRicevuto);  // Controlla che la risposta non sia quella della scheda e/o anomalia di linea
                    risultato = true;
                }
                else
                {
                    if (messaggioDaInviare == 0)
                    {
                        // The index set by the call is replaced by 2 right after, so here it only
                        // matters for the serial-number box.
                        ControllaMessaggioPolling(msgRicevuto);  // Controlla che la risposta non sia quella della scheda e/o anomalia di linea
                        messaggioDaInviare = 2;
                        risultato = true;
                    }
                    else
                    if (VerificaRisposta(msgRicevuto, messaggi[messaggioDaInviare]))
                    {
                        // After the last message is accepted the index equals Messaggi.Count, and
                        // indexing messaggi with it throws ArgumentOutOfRangeException.
                        messaggioDaInviare++;
                        risultato = true;
                    }
                    else
                    {
                        if (messaggioDaInviare == 2)
                        {
                            messaggioDaInviare = 0;
                            risultato = true;
                        }
                        else
                            risultato = false;
                    }

                }
            }
            return risultato;
        }

    }
}
