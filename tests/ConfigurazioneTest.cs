/*
 * Exercises the configurator's save, upload, download, event-log, polling and serial-settings
 * logic without any WPF screen. ImpiantoDiProva builds a sample plant that is placed in the shared
 * static Globals.Impianto. Upload and Download then build the message lists from it, Risposta
 * makes up the panel's reply to each request, and Sessione hands those replies to
 * ControllaMessaggioRicevuto one at a time. A round trip passes when the XML that
 * Globals.SerializeToXml writes for the source plant and for the rebuilt plant is the same.
 * Because Globals.Impianto is static, each test sets it before building messages.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using S040Configurazione.Classi;
using Xunit;

namespace Tests
{
    /// <summary>
    /// I lavori del configuratore la cui logica gira sotto Mono: salvare e aprire un impianto, upload
    /// e download con la centrale, registro eventi, polling, impostazioni seriali. Le schermate WPF
    /// non girano qui: ucComunicazioneCentrale passa ogni trama ricevuta a ControllaMessaggioRicevuto,
    /// e i test fanno lo stesso.
    /// </summary>
    public class ConfigurazioneTest : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test gets its own temp file. Xml and
        /// the save test both write to it, and Dispose deletes it.
        /// </summary>
        readonly string file = Path.GetTempFileName();

        public void Dispose()
        {
            File.Delete(file);
        }

        /// <summary>
        /// Builds one formula term with FineFormula false; F later marks only the last term as the
        /// end.
        /// </summary>
        static ElementoFormula E(string scheda, TipoAllarme allarme, int linea, int zona, string aperta, string chiusa, TipoOperatore operatore)
        {
            return new ElementoFormula { Scheda = scheda, TAllarme = allarme, Linea = linea, Zona = zona, ParentesiAperta = aperta, ParentesiChiusa = chiusa, TOperatore = operatore, FineFormula = false };
        }

        /// <summary>Una formula come la compone ucFormule: righe da 1, l'ultimo termine chiude e non ha operatore.</summary>
        static Formula F(int numero, params ElementoFormula[] termini)
        {
            // Rows are numbered from 1 in argument order, so three terms get Riga 1, 2 and 3.
            for (int i = 0; i < termini.Length; i++)
                termini[i].Riga = i + 1;
            termini.Last().FineFormula = true;
            // The closing term's operator is reset to NA even when the caller passed AND or OR, as
            // in the single-term formulas 89 and 17 below.
            termini.Last().TOperatore = TipoOperatore.NA;
            return new Formula(numero) { ElementiFormula = termini.ToList() };
        }

        /// <summary>
        /// Un impianto con una scheda di ogni tipo, ogni record con valori diversi. I titoli sono già
        /// lunghi quanto il campo della trama (21 caratteri) e nessuna zona è NA (la trama la rimanda
        /// come NonUtilizzata): sono i valori che la centrale restituisce.
        /// </summary>
        static Impianto ImpiantoDiProva(string tipoCentrale)
        {
            // Header fields depend on the panel type. S040 gets the attended flag and the T1/T2
            // delays. Other types get siren exclusion, the panel count, the second siren delay and
            // the serial flags, and only they set ModSetteSchede.
            bool s040 = tipoCentrale == "S040";
            var imp = new Impianto { TipoCentrale = tipoCentrale, Teletrasmissione = false, ModSetteSchede = !s040, RitardoRele = 125, RitardoSirena1 = 61 };
            if (s040)
            {
                imp.Presidiata = true;
                imp.RitardoT1 = 30;
                imp.RitardoT2 = 599;
            }
            else
            {
                imp.EsclusioneSirene = true;
                imp.NumeroPannelli = 3;
                imp.RitardoSirena2 = 599;
                imp.SerialePrint = true;
                imp.SerialeRem = true;
            }
            // Zones pick their type from this array by zone number modulo 4; for example, zone 5
            // gets DoppioConsenso and zone 7 gets NonUtilizzata.
            TipoZona[] tipiZona = { TipoZona.SingoloConsenso, TipoZona.DoppioConsenso, TipoZona.Tecnologica, TipoZona.NonUtilizzata };

            var s441 = new SchedaS441 { TScheda = TipoScheda.S441, NomeScheda = "mba", LedDispositiviAccesi = false };
            // CreaLinee must run before the loops below, which walk the lines, devices and zones
            // it creates.
            s441.CreaLinee();
            // Disabling the second line puts a disabled line into the data the round trip must
            // preserve.
            s441.Linee[1].Abilitata = false;
            foreach (LineaS441 l in s441.Linee)
            {
                foreach (Dispositivo d in l.Dispositivi)
                {
                    // Every field is a different function of the device number, so a record that
                    // lands in the wrong slot changes the XML. For example, device 5 gets WSOU (5
                    // % 4 = 1), zone 5, channel 0, formula 5 and delay 5, and it is disabled
                    // because 5 is odd.
                    int n = d.NumDispositivo;
                    d.TDispositivo = new[] { TipoDispositivo.MC_D, TipoDispositivo.WSOU, TipoDispositivo.MINP, TipoDispositivo.T110 }[n % 4];
                    d.NumZona = n % 100;
                    d.CanaleFormula1 = n % 5;
                    d.Formula1 = n % 90;
                    d.CanaleFormula5 = 4;
                    d.Formula5 = 89;
                    d.RitardoAttivazioneCh1 = n;
                    d.RitardoAttivazioneCh4 = 599;
                    d.Abilitato = n % 2 == 0;
                    // Padding makes the saved title match the one read back. "Dispositivo 1.5" is
                    // 15 characters and gets six trailing spaces, as the record checked in the
                    // upload test shows.
                    d.Titolazione = ("Dispositivo " + l.NumLinea + "." + n).PadRight(21);
                    // Zone 0 means no zone. Any other zone number also lists the device in that
                    // zone, and the Zone list is indexed from zero, so zone 5 is Zone[4].
                    if (d.NumZona > 0)
                        l.Zone[d.NumZona - 1].Dispositivi.Add(n);
                }
                foreach (ZonaDispositivo z in l.Zone)
                {
                    z.TZona = tipiZona[z.NumZonaDispositivo % 4];
                    // Device zones are enabled only when their number is a multiple of 3.
                    z.Abilitata = z.NumZonaDispositivo % 3 == 0;
                }
            }

            var s442 = new SchedaS442 { TScheda = TipoScheda.S442, NomeScheda = "jba", LedSensoriAccesi = false };
            s442.CreaLinee();
            s442.Linee[0].Abilitata = false;
            foreach (LineaS442 l in s442.Linee)
            {
                foreach (Sensore s in l.Sensori)
                {
                    int n = s.NumSensore;
                    // il modello segue il tipo, come nella scheda
                    s.TSensore = (TipoSensore)(n % 6);
                    s.MSensore = new[] { ModelloSensore.NA, ModelloSensore.R102, ModelloSensore.Sconosciuto, ModelloSensore.R104, ModelloSensore.Sconosciuto, ModelloSensore.BaseIndirizzata }[n % 6];
                    // Sensor zones run from 0 to 49, and odd sensors are enabled, the opposite
                    // parity to the devices.
                    s.NumZona = n % 50;
                    s.Abilitato = n % 2 == 1;
                    s.Titolazione = ("Sensore " + l.NumLinea + "." + n).PadRight(21);
                    if (s.NumZona > 0)
                        l.Zone[s.NumZona - 1].Sensori.Add(n);
                }
                foreach (Modulo m in l.Moduli)
                {
                    int n = m.NumModulo;
                    m.TModulo = (TipoModulo)(n % 7);
                    m.MModulo = new[] { ModelloModulo.NA, ModelloModulo.R010I, ModelloModulo.Sconosciuto, ModelloModulo.Sconosciuto, ModelloModulo.R010U, ModelloModulo.R010IU, ModelloModulo.Sconosciuto }[n % 7];
                    // Module zones count down from 99, so module 1 is in zone 98; the activation
                    // delay is six times the number.
                    m.NumZona = 99 - n;
                    m.Formula1 = n;
                    m.Formula5 = 10;
                    m.RitardoAttivazione = n * 6;
                    m.Abilitato = n % 3 == 0;
                    m.Titolazione = ("Modulo " + l.NumLinea + "." + n).PadRight(21);
                    if (m.NumZona > 0)
                        l.Zone[m.NumZona - 1].Moduli.Add(n);
                }
                foreach (Zona z in l.Zone)
                {
                    // Sensor-card zones take their type from zone number % 4 and are enabled when
                    // the number is even.
                    z.TZona = tipiZona[z.NumZona % 4];
                    z.Abilitata = z.NumZona % 2 == 0;
                }
            }

            var s443 = new SchedaS443 { TScheda = TipoScheda.S443, NomeScheda = "kba" };
            // CreaRele fills Relee before the loop sets each relay's fields from its number.
            s443.CreaRele();
            foreach (Rele r in s443.Relee)
            {
                int n = r.NumRele;
                r.TempoT1 = n * 70;
                r.DurataT2 = 599;
                r.DurataT3 = n;
                r.ContatoreCT = n * 11;
                r.NumFormulaCablata = n;
                r.Formula1 = 10 + n;
                // Even relays name the unit mba and odd ones leave it empty, so both an assigned
                // and an empty unit go through the trip; the zone is twelve times the relay
                // number.
                r.Unita = n % 2 == 0 ? "mba" : "";
                r.NumLinea = n % 3;
                r.NumZona = n * 12;
            }

            // The S444 holds card-wide fields instead of per-channel lists, and its unit, line and
            // zone point at another card.
            var s444 = new SchedaS444 { TScheda = TipoScheda.S444, NomeScheda = "lba", DurataEV1 = 90, RitardoEV2 = 5, DurataEV2 = 599, NumFormulaCablata = 2, Unita = "jba", NumLinea = 1, NumZona = 42, Formula1 = 12 };
            // Actuator type and the fields that go with it differ by panel type, as they do in the
            // header.
            if (s040)
            {
                s444.TAttuatori = TipoAttuatori.Elettroesplodenti;
                s444.TempoEvacuazione = 45;
                s444.OperatoreIngressiHW = TipoOperatore.AND;
                s444.MSTOP = ModalitaStop.Permanente;
            }
            else
            {
                s444.TAttuatori = TipoAttuatori.Elettrovalvole;
                s444.RitardoEV1 = 30;
            }

            var s448 = new SchedaS448 { TScheda = TipoScheda.S448, NomeScheda = "iba" };
            s448.CreaLinee();
            foreach (LineaS448 l in s448.Linee)
            {
                l.TLinea = (TipoLinea)(1 + l.NumLinea % 4);
                l.Abilitata = l.NumLinea % 2 == 0;
                l.Titolazione = ("Linea " + l.NumLinea).PadRight(21);
            }

            var s453 = new SchedaS453 { TScheda = TipoScheda.S453, NomeScheda = "oba" };
            s453.CreaOutput();
            foreach (OutCtr o in s453.Uscite)
            {
                int n = o.NumOutput;
                o.TempoT1 = n;
                o.DurataT2 = n * 60;
                o.DurataT3 = 599;
                o.ContatoreCT = 99 - n;
                o.NumFormulaCablata = 9 - n;
                o.Formula1 = n * 10;
                // Odd outputs name this same card as their unit, and even outputs leave the unit
                // empty.
                o.Unita = n % 2 == 1 ? "oba" : "";
                o.NumLinea = n;
                o.NumZona = n * 3;
                o.Abilitata = n % 2 == 0;
            }

            var s500 = new SchedaS500 { TScheda = TipoScheda.S500, NomeScheda = "nba" };
            s500.CreaCanali();
            foreach (CanaleS500 c in s500.Canali)
            {
                int n = c.NumCanale;
                // Only channel 3 is disabled. Channel 2, for example, gets warm-up 220, pre-alarm
                // 2.5 and alarm 22, so a fractional threshold goes through the trip.
                c.Abilitato = n != 3;
                c.RitardoWarmup = n * 100 + 20;
                c.SogliaPreallarme = n + 0.5;
                c.SogliaAllarme = 20 + n;
                c.Titolazione = ("Canale " + n).PadRight(21);
            }

            // Formula 10 exists on three cards (mba, jba, lba), so formulas must be told apart by
            // card as well as by number. Terms cite other cards and also zone 0.
            s441.Formule.Add(F(10, E("mba", TipoAllarme.Allarme, 1, 3, "(", "", TipoOperatore.AND), E("jba", TipoAllarme.Guasto, 2, 17, "", ")", TipoOperatore.OR), E("iba", TipoAllarme.Preallarme, 8, 0, "", "", TipoOperatore.AND)));
            s441.Formule.Add(F(89, E("oba", TipoAllarme.AllarmeTecnologico, 4, 75, "", "", TipoOperatore.AND)));
            s442.Formule.Add(F(10, E("nba", TipoAllarme.Allarme, 5, 1, "", "", TipoOperatore.OR), E("kba", TipoAllarme.Preallarme, 1, 9, "", "", TipoOperatore.AND)));
            s442.Formule.Add(F(55, E("lba", TipoAllarme.Guasto, 1, 0, "(", "", TipoOperatore.OR), E("mba", TipoAllarme.Allarme, 2, 75, "", ")", TipoOperatore.AND)));
            s443.Formule.Add(F(17, E("jba", TipoAllarme.Allarme, 2, 33, "", "", TipoOperatore.AND)));
            s444.Formule.Add(F(10, E("mba", TipoAllarme.Preallarme, 1, 4, "", "", TipoOperatore.OR), E("mba", TipoAllarme.Allarme, 2, 4, "", "", TipoOperatore.AND)));
            s453.Formule.Add(F(12, E("iba", TipoAllarme.Guasto, 7, 0, "", "", TipoOperatore.AND)));

            // The order of this list fixes each card's position, which Upload and Download pass as
            // i + 1.
            imp.Schede.AddRange(new Scheda[] { s441, s442, s443, s444, s448, s453, s500 });
            return imp;
        }

        /// <summary>
        /// La lista di un upload di tutto l'impianto, come la compone CreaMessaggiDaInviareUpload con
        /// ogni casella spuntata: quel metodo nomina la schermata WPF nella firma, e Mono non lo carica.
        /// </summary>
        static ComunicazioneConfigurazione Upload()
        {
            var com = new ComunicazioneConfigurazione();
            // CreaMessaggiPolling fills entries 0 and 1, which is why sessions start at index 2
            // and the checks skip two entries.
            com.CreaMessaggiPolling();
            // The header block is wrapped between an opening frame and a closing frame, and each
            // card then adds its own blocks.
            com.Messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(Globals.Impianto.NomeCentrale, "C", true));
            com.Messaggi.AddRange(Globals.Impianto.CreaMessaggioUploadConfigurazione());
            com.Messaggi.Add(ComunicazioneConfigurazione.CreaMsgInizioFine(Globals.Impianto.NomeCentrale, "C", false));
            for (int i = 0; i < Globals.Impianto.Schede.Count; i++)
                com.CreaMessaggiDaInviareUploadScheda(Globals.Impianto.Schede[i], i + 1);
            return com;
        }

        /// <summary>La lista di un download "Tutto", come la compone CreaMessaggiDaInviareDownload (anche lui con la schermata nella firma).</summary>
        static ComunicazioneConfigurazione Download()
        {
            var com = new ComunicazioneConfigurazione();
            com.CreaMessaggiPolling();
            // The header download is added without the wrapping frames that the upload uses.
            com.Messaggi.AddRange(Globals.Impianto.CreaMessaggioDownloadConfigurazione());
            for (int i = 0; i < Globals.Impianto.Schede.Count; i++)
                com.CreaMessaggiDaInviareDownloadScheda(Globals.Impianto.Schede[i], i + 1);
            return com;
        }

        /// <summary>
        /// La risposta della centrale, con il suo CRC: l'eco atteso ('*' = carattere libero), oppure,
        /// per una richiesta DQ, il record che l'upload le ha scritto, con DP -> DV.
        /// </summary>
        static string Risposta(MessRisp richiesta, List<MessRisp> caricati)
        {
            string r = richiesta.Risposta;
            // An empty Risposta marks a read (DQ) request, so the reply is looked up among the
            // uploaded records instead of being an echo.
            if (r == "")
            {
                // Turns the request into the prefix of the record that the upload wrote: the card
                // name is kept, DQ becomes DP, and the key after it is kept. For example,
                // "(mbaDQBD1005)" gives "(mbaDPBD1005".
                string record = "(" + richiesta.Messaggio.Substring(1, 3) + "DP" + richiesta.Messaggio.Substring(6).TrimEnd(')');
                if (richiesta.Messaggio[1] == 'a')
                    record = record.Substring(0, 7);    // a DQBI come a DQBY la centrale manda l'intestazione che ha
                // First throws when no uploaded record matches, so an unexpected request fails the
                // test.
                r = caricati.First(m => m.Messaggio.StartsWith(record)).Risposta;
                // The stored echo becomes a data reply by replacing characters 4 and 5 with DV.
                r = r.Substring(0, 4) + "DV" + r.Substring(6);
            }
            // Wildcard positions in an expected echo are filled with '0' before the CRC is
            // computed and appended.
            r = r.Replace('*', '0');
            return r + Globals.GetCRC(r);
        }

        /// <summary>Una sessione dall'indice 2, come la conduce ucComunicazioneCentrale: ogni risposta va a ControllaMessaggioRicevuto e deve far passare alla trama seguente.</summary>
        static void Sessione(ComunicazioneConfigurazione com, List<MessRisp> caricati)
        {
            // The loop has no increment; it only advances through ControllaMessaggioRicevuto. The
            // assertion stops the loop, naming the failing frame, if the index does not move by
            // exactly one.
            for (com.MessaggioDaInviare = 2; com.MessaggioDaInviare < com.Messaggi.Count;)
            {
                int i = com.MessaggioDaInviare;
                Assert.True(com.ControllaMessaggioRicevuto(Risposta(com.Messaggi[i], caricati)) && com.MessaggioDaInviare == i + 1, com.Messaggi[i].Messaggio);
            }
        }

        string Xml(Impianto impianto)
        {
            // Saving writes to PercorsoFile, so the same temp file is overwritten for each plant
            // and its text is returned for comparison.
            impianto.PercorsoFile = file;
            Assert.True(Globals.SerializeToXml(impianto));
            return File.ReadAllText(file);
        }

        [Fact]
        public void UnImpiantoSalvatoSiRiapreUguale()
        {
            Impianto a = ImpiantoDiProva("DF40");
            a.Descrizione = "Capannone 2";
            a.NomeFile = "capannone.xml";
            a.ModBilancie = true;
            // The header fields and a scale with decimal weights are added on top of the sample
            // plant, so they are also saved and reloaded.
            a.Bilancie.Add(new Bilancia(1) { PesoTara = 12.5m, PesoNetto = 100.25m });
            a.PercorsoFile = file;
            Assert.True(Globals.SerializeToXml(a));

            Impianto b = Globals.DeserializeFromXml(file);
            // Comparing the serialized text of both plants means any field lost while loading
            // shows up as a difference.
            Assert.Equal(Xml(a), Xml(b));
        }

        [Theory]
        [InlineData("DF40")]
        [InlineData("S040")]
        public void UnUploadRiscaricatoInUnImpiantoVuotoLoRiporta(string tipoCentrale)
        {
            Impianto a = ImpiantoDiProva(tipoCentrale);
            Globals.Impianto = a;
            ComunicazioneConfigurazione upload = Upload();

            // le trame di ../shared/protocol.md: apertura e chiusura di ogni blocco con eco, i record DP
            string[] trame = upload.Messaggi.Skip(2).Select(m => m.Messaggio).ToArray();
            // Each frame names the header or one of the seven cards. It is either a block open or
            // close frame ending in 000, or a data record of kind B, K or F.
            Assert.All(trame, t => Assert.Matches(@"^\((aaa|mba|jba|kba|lba|iba|oba|nba)(6P[IF].000|DP[BKF].+)\)$", t));
            Assert.Equal("aaa6PIC aaa6PFC mba6PID mba6PFD mba6PIZ mba6PFZ mba6PIF mba6PFF jba6PIS jba6PFS jba6PIM jba6PFM jba6PIZ jba6PFZ jba6PIF jba6PFF "
                + "kba6PIR kba6PFR kba6PIF kba6PFF lba6PIL lba6PFL lba6PIF lba6PFF iba6PIL iba6PFL oba6PIO oba6PFO oba6PIF oba6PFF nba6PIC nba6PFC",
                string.Join(" ", trame.Where(t => t.Substring(4, 2) == "6P").Select(t => t.Substring(1, 6) + t[7])));
            // The header record's layout differs between the two panel types.
            Assert.Equal(tipoCentrale == "S040"
                ? "(aaaDPBYaaambajbakbalbaibaobanba" + string.Concat(Enumerable.Repeat("---", 19)) + "10125110N9k1000)"
                : "(aaaDPBIaaambajbakbalbaibaobanba1132051019591101)", trame[1]);
            // One device record and the card table record are checked in full against the sample
            // values set above.
            Assert.Contains("(mbaDPBD1005q05005000000000489" + "0500009k" + "1" + "Dispositivo 1.5      " + "0)", trame);
            Assert.Contains("(mbaDPKaaambajbakbalbaibaobanba" + string.Concat(Enumerable.Repeat("---", 19)) + ")", trame);

            // Answering each upload frame with its expected echo must walk through the whole list.
            Sessione(upload, upload.Messaggi);

            // il download in un impianto vuoto: prima l'intestazione porta le schede, poi si scaricano
            // anche quelle, con le formule lette (DQF) secondo la tabella delle schede (DQK)
            Impianto b = new Impianto { TipoCentrale = tipoCentrale };
            Globals.Impianto = b;
            Sessione(Download(), upload.Messaggi);
            // Download is built again after the first session because its card loop only covers
            // the cards already in Globals.Impianto when the list is made, and those cards are
            // created by the first session.
            Sessione(Download(), upload.Messaggi);
            Assert.Equal(Xml(a), Xml(b));
        }

        [Fact]
        public void IRecordDelRegistroEventiVannoInArchivio()
        {
            Globals.Impianto = new Impianto();
            // Archivio.ItemCollection is static, so it is emptied before the events are counted.
            Archivio.ItemCollection.Clear();
            var com = new ComunicazioneConfigurazione();
            com.CreaMessaggiPolling();
            // come CreaMessaggiDaInviareDownloadRegistro(int): Mono non sa risolvere quell'overload accanto a quello con la schermata WPF
            for (int n = 1; n < 4; n++)
                com.Messaggi.Add(Globals.Impianto.CreaMessaggioDownloadArchivio(n));
            Assert.Equal(new[] { "(aaa6MQT001)", "(aaa6MQT002)", "(aaa6MQT003)" }, com.Messaggi.Skip(2).Select(m => m.Messaggio));

            // il record 3 è vuoto: accettato, ma non è un evento
            com.MessaggioDaInviare = 2;
            foreach (string r in new[] { "(aaa6MQT001Allarme linea 1 zona 3)", "(aaa6MQT002Reset)", "(aaa6MQT003)" })
                Assert.True(com.ControllaMessaggioRicevuto(r + Globals.GetCRC(r)));
            // Three accepted replies move the index from 2 to 5, past the end of the list.
            Assert.Equal(5, com.MessaggioDaInviare);
            // Only the two records with text become events, each numbered by its record number.
            Assert.Equal(new[] { "1 Allarme linea 1 zona 3", "2 Reset" }, Archivio.ItemCollection.Select(e => e.Numero + " " + e.DescrizioneEvento));
        }

        [Theory]
        [InlineData("$aaa0", "$aaaQ")]
        [InlineData("$aaaW", "$aaaQ")]
        [InlineData("$aaaY", "$aaaY")]
        [InlineData("(aaa4r700)", "$aaaY")]
        public void IlPollingSegueLaRispostaDellaCentrale(string risposta, string prossimo)
        {
            Globals.Impianto = new Impianto();
            var com = new ComunicazioneConfigurazione { Polling = true };
            com.CreaMessaggiPolling();
            // Entries 0 and 1 are the two polling frames; the reply decides which of them the
            // index lands on.
            com.MessaggioDaInviare = prossimo == "$aaaQ" ? 1 : 0;
            Assert.True(com.ControllaMessaggioRicevuto(risposta + Globals.GetCRC(risposta)));
            Assert.Equal(prossimo, com.Messaggi[com.MessaggioDaInviare].Messaggio);
        }

        [Fact]
        public void UnaRispostaConCrcORecordSbagliatoERifiutata()
        {
            Globals.Impianto = ImpiantoDiProva("DF40");
            // The uploaded list stands in for the panel's memory in Risposta, and com is a
            // complete download list.
            List<MessRisp> caricati = Upload().Messaggi;
            ComunicazioneConfigurazione com = Download();

            // il record chiesto passa, quello di un altro numero no: schede, linee e formule guardano il numero
            void Prova(string richiesta, string altroRecord)
            {
                // The index is pointed at the request. A reply for another record is refused and
                // leaves the index in place, while the right reply moves it on by one.
                int i = com.MessaggioDaInviare = com.Messaggi.FindIndex(m => m.Messaggio == richiesta);
                Assert.False(com.ControllaMessaggioRicevuto(Risposta(new MessRisp(altroRecord), caricati)));
                Assert.Equal(i, com.MessaggioDaInviare);
                Assert.True(com.ControllaMessaggioRicevuto(Risposta(com.Messaggi[i], caricati)));
                Assert.Equal(i + 1, com.MessaggioDaInviare);
            }
            Prova("(mbaDQBD2005)", "(mbaDQBD2006)");
            Prova("(jbaDQBZ107)", "(jbaDQBZ108)");
            Prova("(kbaDQBR3)", "(kbaDQBR4)");
            // le formule si leggono con la tabella delle schede della risposta a DQK
            com.MessaggioDaInviare = com.Messaggi.FindIndex(m => m.Messaggio == "(jbaDQK)");
            Assert.True(com.ControllaMessaggioRicevuto(Risposta(com.Messaggi[com.MessaggioDaInviare], caricati)));
            // Formula 55 is on jba, and a reply carrying jba's formula 10 is refused.
            Prova("(jbaDQF55)", "(jbaDQF10)");

            // un CRC guasto: CheckCRC lo rifiuta, e la trama resta da ricevere
            int j = com.MessaggioDaInviare = com.Messaggi.FindIndex(m => m.Messaggio == "(mbaDQBD1007)");
            string giusta = Risposta(com.Messaggi[j], caricati);
            // Flipping the lowest bit of the last CRC character keeps the frame the same length
            // but breaks its check.
            string guasta = giusta.Remove(giusta.Length - 1) + (char)(giusta[giusta.Length - 1] ^ 1);
            Assert.False(com.ControllaMessaggioRicevuto(guasta));
            Assert.Equal(j, com.MessaggioDaInviare);
            string poll = "$aaaW";
            // A five-character poll frame gets the same one-bit change in its single CRC character
            // and is checked directly.
            poll += (char)(Globals.GetCRC(poll)[0] ^ 1);
            Assert.False(Globals.CheckCRC(ref poll, 5));

            // una risposta corta, come un'anomalia, a un record con eco mascherato ('*'): un rifiuto
            ComunicazioneConfigurazione up = Upload();
            // This picks the first upload entry whose expected echo ends in a wildcard.
            int k = up.MessaggioDaInviare = up.Messaggi.FindIndex(m => m.Risposta.EndsWith("*)"));
            string anomalia = "(aaa4r700)";
            Assert.False(up.ControllaMessaggioRicevuto(anomalia + Globals.GetCRC(anomalia)));
            Assert.Equal(k, up.MessaggioDaInviare);

            // un rifiuto alla prima trama vera fa ricominciare dal polling
            com.MessaggioDaInviare = 2;
            string altra = "(aaa6PIC000)";
            // ControllaMessaggioRicevuto still returns true here, but it sends the index back to 0
            // instead of moving on.
            Assert.True(com.ControllaMessaggioRicevuto(altra + Globals.GetCRC(altra)));
            Assert.Equal(0, com.MessaggioDaInviare);
        }

        [Fact]
        public void IlVecchioUploadDelleFormuleMandaQuelleCheIlDownloadChiede()
        {
            var conf = new Configurazione { TScheda = TipoScheda.S443, NomeCentrale = "aaa", NomeScheda = "kba" };
            var upload = new ComunicazioneConfigurazioneOld();
            var download = new ComunicazioneConfigurazioneOld();
            // Both lists must be built successfully before their formula numbers are compared.
            Assert.True(upload.CreaMessaggiDaInviare(conf) && download.CreaMessaggiDaInviareDownload(conf));
            // formule da 10 in su, una trama per numero tra apertura, schede e chiusura
            string Numeri(ComunicazioneConfigurazioneOld com) => string.Join(" ", com.Messaggi.Skip(2).Take(com.Messaggi.Count - 3).Select(m => m.Substring(7, 2)));
            // Enumerable.Range(10, 8) yields 10 to 17, the two-digit numbers read at characters 7
            // and 8 of each frame.
            Assert.Equal(string.Join(" ", Enumerable.Range(10, 8)), Numeri(download));
            Assert.Equal(Numeri(download), Numeri(upload));
        }

        [Fact]
        public void LeImpostazioniSerialiSalvateSiRileggonoUguali()
        {
            // Globals le scrive in ConfigDirectory + "\\spConfig.xml" (sotto Linux un nome con le barre rovesce)
            string cartella = Globals.ConfigDirectory, salvate = cartella + "\\spConfig.xml";
            // The existing settings file, if any, is kept as bytes and restored in finally;
            // otherwise the new file is deleted. The folder is removed only when it is left empty.
            byte[] prima = File.Exists(salvate) ? File.ReadAllBytes(salvate) : null;
            try
            {
                var sp = new MySerialPort { PortName = "/dev/ttyUSB0", BaudRate = 19200, DataBits = 7, Par = Parity.Even, SBits = StopBits.Two };
                Globals.SerializeToXml(sp);
                // With no argument, DeserializeFromXml reads the same settings file that
                // SerializeToXml wrote.
                MySerialPort letta = Globals.DeserializeFromXml();
                Assert.Equal(new object[] { "/dev/ttyUSB0", 19200, 7, Parity.Even, StopBits.Two }, new object[] { letta.PortName, letta.BaudRate, letta.DataBits, letta.Par, letta.SBits });
            }
            finally
            {
                if (prima != null)
                    File.WriteAllBytes(salvate, prima);
                else
                    File.Delete(salvate);
                if (!Directory.EnumerateFileSystemEntries(cartella).Any())
                    Directory.Delete(cartella);
            }
        }
    }
}
