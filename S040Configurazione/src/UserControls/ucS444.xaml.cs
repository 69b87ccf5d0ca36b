/*
 * Provides the editor tab for an S444 card. apriScheda copies the fields of `scheda` into combo
 * boxes and text boxes and keeps a snapshot in `vecchiaScheda`. The edit handlers set `unsaved`,
 * and `Salva` writes the controls back into the same `scheda` object. `Chiudi` either reverts to
 * the snapshot or saves, depending on the user's answer. The formula controls form a chain:
 * formula number, then unit, then line, then zone, and each selection enables or clears the next
 * combo. `Stampa` saves first, then writes the card to a PDF with iTextSharp and launches the
 * saved file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using S040Configurazione.Classi;
using S040Configurazione.Forms;
using iTextSharp.text.pdf;
using iTextSharp.text;
using Paragraph = iTextSharp.text.Paragraph;
using S040Configurazione.UserControls;
using S040Configurazione.UserControls.Scheda_4x2;

namespace S040Configurazione.UserControls
{
    public partial class ucS444 : UserControl, ITabbedMDI
    {
        #region Attributi dell'interfaccia

        /// <summary>
        /// The key is a constant, so every instance of this control reports the same tab name.
        /// </summary>
        public string UniqueTabName
        {
            get
            {
                return "tbS444";
            }
        }

        public string Title
        {
            get
            {
                // Reads `scheda.NomeScheda`, so `scheda` must be assigned before the title is
                // requested; while it is null this getter throws a NullReferenceException.
                return "444 " + scheda.NomeScheda;
            }
        }

        public string ImageSource
        {
            get
            {
                return @"";
            }
        }
        #endregion

        /// <summary>
        /// Only builds the XAML. `scheda` stays null and the controls stay empty until a card is
        /// assigned and apriScheda runs.
        /// </summary>
        public ucS444()
        {
            InitializeComponent();
        }

        #region Metodi dell'interfaccia

        /// <summary>
        /// Controlla se sono state effettuate modifiche da salvare
        /// </summary>
        /// <param name="confermato">Se true ignora la richiesta di salvare e salva</param>
        public bool CanClose(bool confermato)
        {
            // With nothing unsaved, the tab closes at once with no prompt. Otherwise the decision
            // goes to ControllaSalvataggio, which saves silently when `confermato` is true and
            // asks the user when it is false.
            return !unsaved || ControllaSalvataggio(confermato);
        }

        public void RefreshControl()
        {
            //Non usato
        }

        public void Stampa()
        {
            try
            {
                // Saves first so the PDF shows what is on screen. If any of the five numeric boxes
                // fails the check, or Salva fails, annulla is true and no file is asked for.
                btnSalva_Click(btnSalva, null);
                if (annulla)
                    return;

                System.Windows.Forms.SaveFileDialog saveFileDlg = new System.Windows.Forms.SaveFileDialog();
                // Globals.Stampa prepares the dialog with a suggested name made of the prefix and
                // the current time formatted day-month-year-hourminutesecond, so two prints in the
                // same second propose the same name.
                Globals.Stampa(ref saveFileDlg, "S444-" + DateTime.Now.ToString("dd-MM-yyyy-HHmmss") + ".pdf");
                // The process object is created before the dialog but is started only when the PDF
                // was written successfully; its file name is the saved PDF path.
                System.Diagnostics.Process p = new System.Diagnostics.Process();
                if (saveFileDlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // The inner try keeps a failure in writing or launching the file apart from a
                    // failure in saving or the dialog. Both are only logged; the user sees a
                    // message only when StampaScheda returns false.
                    try
                    {
                        if (StampaScheda(saveFileDlg.FileName))
                        {
                            p.EnableRaisingEvents = false;
                            p.StartInfo.FileName = saveFileDlg.FileName;
                            p.Start();
                        }
                        else
                        {
                            MessageBox.Show(this.FindResource("ErroreStampa").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    catch (Exception ex)
                    {
                        App.log.WriteLog(this.GetType().Name, "Stampa", "Errore nell'apertura della stampa", ex);
                    }
                }
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "Stampa", "Errore nella stampa", ex);
            }
        }

        public event delClosed CloseInitiated;

        #endregion

        /// <summary>
        /// scheda is the working card that Salva writes into directly. vecchiaScheda is the copy
        /// taken in apriScheda, or the card itself after Salva, and Chiudi puts it back.
        /// </summary>
        public SchedaS444 scheda;
        public SchedaS444 vecchiaScheda;
        /// <summary>
        /// Set to true by every edit handler and cleared by apriScheda and Salva. CanClose and
        /// ControllaSalvataggio read it to decide whether to prompt.
        /// </summary>
        private bool unsaved;
        /// <summary>
        /// Set by btnSalva_Click: true when the numeric check or Salva failed. Stampa
        /// reads it to stop before asking for a file.
        /// </summary>
        private bool annulla;
        
        /// <summary>
        /// Apre la scheda nell'usercontrol
        /// </summary>
        public void apriScheda()
        {
            try
            {
                // The copy is retaken on every call, including the reloads done by Chiudi and
                // btnNuovaFormula_Click. Chiudi therefore reverts only to the state at the last
                // reload or save.
                vecchiaScheda = ObjectCopier.Clone<SchedaS444>(scheda);
                //Tipo di attuatore
                List<ComboBoxItem> items = new List<ComboBoxItem>();
                // This first item is replaced inside each loop; only the variable is reused for
                // both the actuator and the stop lists.
                ComboBoxItem item = new ComboBoxItem();
                // Builds two entries tagged with TipoAttuatori values 1 and 2, labelled from the
                // resources TAttuatore1 and TAttuatore2. A card value outside these finds no match
                // in the loop below and leaves the combo with no selection.
                for (int ii = 1; ii < 3; ii++)
                {
                    item = new ComboBoxItem();
                    item.Content = this.FindResource("TAttuatore" + ii).ToString();
                    item.Tag = (TipoAttuatori)ii;
                    items.Add(item);
                }
                cmbTipoAttuatore.ItemsSource = items;

                // NA is not in the list, so it falls back to the first entry.
                if (scheda.TAttuatori == TipoAttuatori.NA)
                {
                    cmbTipoAttuatore.SelectedIndex = 0;
                }
                else
                {
                    //Evito di fare il cast da int a ComboBoxItem
                    foreach (ComboBoxItem i in cmbTipoAttuatore.Items)
                    {
                        if ((TipoAttuatori)i.Tag == scheda.TAttuatori)
                        {
                            cmbTipoAttuatore.SelectedItem = i;
                            break;
                        }
                    }
                }

                //Numero formula
                cmbNumFormula.ItemsSource = Globals.GetFormulae(TipoScheda.S444, this);
                // A value of 0 selects the first entry. Salva stores that entry back as 0, because
                // it keeps a formula number only for SelectedIndex greater than 0.
                if (scheda.NumFormulaCablata == 0)
                {
                    cmbNumFormula.SelectedIndex = 0;
                }
                else
                {
                    Globals.SelComboValue(cmbNumFormula, scheda.NumFormulaCablata);
                }
                //Scheda formula
                cmbSchedaFormula.ItemsSource = Globals.GetUnitsForFormula(null);
                // This runs after the formula number selection, whose SelectionChanged handler has
                // already enabled or cleared this combo, so this check decides the final state.
                if (scheda.Unita == "")
                {
                    cmbSchedaFormula.IsEnabled = false;
                }
                else
                {
                    Globals.SelComboValue(cmbSchedaFormula, scheda.Unita);
                }
                //Livello
                if (scheda.NumFormulaCablata == 0)
                {
                    cmbLineaFormula.IsEnabled = false;
                }
                else
                {
                    if (cmbSchedaFormula.SelectedItem != null)
                    {
                        Scheda s = Globals.Impianto.GetModuleFromName(((ComboBoxItem)(cmbSchedaFormula.SelectedItem)).Tag.ToString());
                        cmbLineaFormula.ItemsSource = Globals.GetLines(s);
                        Globals.SelComboValue(cmbLineaFormula, scheda.NumLinea);
                        cmbLineaFormula.IsEnabled = true;
                    }

                }
                //Zona
                if (scheda.NumLinea == 0)
                {
                    cmbZonaFormula.IsEnabled = false;
                }
                else
                {
                    Scheda s = Globals.Impianto.GetModuleFromName(((ComboBoxItem)(cmbSchedaFormula.SelectedItem)).Tag.ToString());
                    cmbZonaFormula.ItemsSource = Globals.GetZones(s, (int)((ComboBoxItem)(cmbLineaFormula.SelectedItem)).Tag, true);
                    Globals.SelComboValue(cmbZonaFormula, scheda.NumZona);
                    cmbZonaFormula.IsEnabled = true;
                }
                //Formula
                cmbFormComplessa.ItemsSource = Globals.GetComplexFormulae(scheda, new List<ComboBoxItem>(), this);
                Globals.SelComboValue(cmbFormComplessa, scheda.Formula1);
                //OP.Ingr.HW
                cmbFormulaHardware.SelectedItem = scheda.OperatoreIngressiHW;
                //Modalità di stop
                List<ComboBoxItem> itemsStop = new List<ComboBoxItem>();
                // Three stop modes, tagged with ModalitaStop values 1 to 3 and labelled from the
                // resources MSTOP1 to MSTOP3. StampaScheda uses the same resource keys.
                for (int ii = 1; ii < 4; ii++)
                {
                    item = new ComboBoxItem();
                    item.Content = this.FindResource("MSTOP" + ii).ToString();
                    item.Tag = (ModalitaStop)ii;
                    itemsStop.Add(item);
                }
                cmbStop.ItemsSource = itemsStop;

                if (scheda.MSTOP == ModalitaStop.NA)
                {
                    cmbStop.SelectedIndex = 0;
                }
                else
                {
                    //Evito di fare il cast da int a ComboBoxItem
                    foreach (ComboBoxItem i in cmbStop.Items)
                    {
                        if ((ModalitaStop)i.Tag == scheda.MSTOP)
                        {
                            cmbStop.SelectedItem = i;
                            break;
                        }
                    }
                }

                // The five timing boxes are filled only when an actuator type was matched;
                // otherwise they keep whatever text they had before. Each assignment raises
                // txt_TextChanged.
                if (cmbTipoAttuatore.SelectedItem != null)
                {
                    txtTempoEvacuazione.Text = scheda.TempoEvacuazione.ToString();
                    txtRitardoEV1.Text = scheda.RitardoEV1.ToString();
                    txtDurataEV1.Text = scheda.DurataEV1.ToString();
                    txtRitardoEV2.Text = scheda.RitardoEV2.ToString();
                    txtDurataEV2.Text = scheda.DurataEV2.ToString();
                }
                // Filling the controls above fires the SelectionChanged and TextChanged handlers,
                // which all set `unsaved`. This reset must stay after them so that a freshly
                // loaded card does not count as modified.
                unsaved = false;

                // New-version cards lock the hardware operator and stop mode. Salva still reads
                // their current selections and writes them back.
                if (scheda.VersioneNuova)
                {
                    cmbFormulaHardware.IsEnabled = false;
                    cmbStop.IsEnabled = false;
                }
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "apriScheda", "Errore nell'apertura della scheda", ex);
                MessageBox.Show(this.FindResource("Errore") + ": " + ex, App.App_Name, MessageBoxButton.OK);
            }
        }

        #region Metodi dell'interfaccia utente

        private void cmbTipoAttuatore_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The handler can run with no selection, for example while the items are being
                // replaced, so the visibility is changed only when an item is selected.
                if (cmbTipoAttuatore.SelectedItem != null)
                {
                    // The evacuation time panel is shown only for Elettroesplodenti. Its box is still
                    // validated and saved when hidden.
                    if ((TipoAttuatori)((ComboBoxItem)cmbTipoAttuatore.SelectedItem).Tag == TipoAttuatori.Elettroesplodenti)
                    {
                        pnlElettroesplodenti.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        pnlElettroesplodenti.Visibility = Visibility.Hidden;
                    }
                }
                // This is set even when apriScheda changes the selection during loading;
                // apriScheda clears it again at the end.
                unsaved = true;
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "cmbTipoAttuatore_SelectionChanged", "Errore nella selezione del tipo di attuatore", ex);
                MessageBox.Show(this.FindResource("Errore") + ": " + ex, App.App_Name, MessageBoxButton.OK);
            }
        }

        private void btnSalva_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // All five boxes must pass, including the evacuation time box while its panel is
                // hidden.
                if (txtDurataEV1.IsNumeric() && txtDurataEV2.IsNumeric() && txtRitardoEV1.IsNumeric() && txtRitardoEV2.IsNumeric() && txtTempoEvacuazione.IsNumeric())
                {
                    // `annulla` becomes false only when every box passed the check and Salva
                    // returned true.
                    annulla = !Salva();
                }
                else
                {
                    MessageBox.Show(this.FindResource("ucS444.ControllareDati").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Warning);
                    annulla = true;
                }
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "btnSalva_Click", "Errore nel salvataggio", ex);
            }
        }

        private void btnAnnulla_Click(object sender, RoutedEventArgs e)
        {
            Chiudi(false);
        }

        #endregion

        #region Metodi privati

        /// <summary>
        /// Chiude la scheda corrente annullando le modifiche
        /// </summary>
        /// <param name="wnd">Indica se è richiamato dal rispettivo metodo della finestra. Se true si chiude, in caso contrario torna indietro.</param>
        public bool Chiudi(bool wnd)
        {
            // Yes saves and reloads the saved card. No returns true, so `scheda` is replaced by
            // the snapshot and the unsaved control edits are discarded. Cancel returns false and
            // leaves the card and the controls untouched.
            if (ControllaSalvataggio(false))
            {
                // After a Salva, `vecchiaScheda` points to the same object as `scheda`, so this
                // line only reloads the saved state.
                scheda = vecchiaScheda;
                apriScheda();
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Controlla se ci sono modifiche da salvare e chiede se salvare
        /// </summary>
        /// <param name="confermato">Se true ignora la richiesta di salvare e salva</param>
        public bool ControllaSalvataggio(bool confermato)
        {
            try
            {
                // With nothing unsaved, the method returns true without asking anything.
                if (unsaved)
                {
                    // A confirmed close saves without a prompt, and the close proceeds only if
                    // Salva succeeds.
                    if (confermato)
                    {
                        return Salva();
                    }

                    // Cancel returns false and keeps the tab open. No returns true without saving,
                    // so the caller can discard the changes. Yes returns true only if Salva
                    // succeeds.
                    switch (System.Windows.MessageBox.Show(this.FindResource("ucS444.avvSalva").ToString(), App.App_Name, MessageBoxButton.YesNoCancel, MessageBoxImage.Question))
                    {
                        case MessageBoxResult.Cancel:
                            return false;
                        case MessageBoxResult.No:
                            return true;
                        case MessageBoxResult.Yes:
                            return Salva();
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "ControllaSalvataggio", "Errore nel controllo del salvataggio", ex);
                MessageBox.Show(this.FindResource("Errore") + ": " + ex, App.App_Name, MessageBoxButton.OK);
                return false;
            }
        }

        /// <summary>
        /// Salva la scheda
        /// </summary>
        public bool Salva()
        {
            try
            {
                // With no SelectedValuePath set, WPF's SelectedValue is the ComboBoxItem itself,
                // so the cast works. If nothing is selected, the `.Tag` access throws, and the
                // catch makes Salva return false.
                scheda.TAttuatori = (TipoAttuatori)((ComboBoxItem)cmbTipoAttuatore.SelectedValue).Tag;

                // An empty box is stored as 0. Text that is not an integer, such as "1.5", or a
                // value out of Int32 range makes Convert throw. Salva then returns false, but
                // fields already assigned on `scheda` keep their new values, because the card is
                // edited in place.
                scheda.RitardoEV1 = Convert.ToInt32(txtRitardoEV1.Text == "" ? "0" : txtRitardoEV1.Text);
                scheda.DurataEV1 = Convert.ToInt32(txtDurataEV1.Text == "" ? "0" : txtDurataEV1.Text);
                scheda.RitardoEV2 = Convert.ToInt32(txtRitardoEV2.Text == "" ? "0" : txtRitardoEV2.Text);
                scheda.DurataEV2 = Convert.ToInt32(txtDurataEV2.Text == "" ? "0" : txtDurataEV2.Text);
                scheda.TempoEvacuazione = Convert.ToInt32(txtTempoEvacuazione.Text == "" ? "0" : txtTempoEvacuazione.Text);

                // Index 0 is the "no formula" entry, so only later entries store their Tag as the
                // formula number.
                if (cmbNumFormula.SelectedIndex > 0)
                {
                    scheda.NumFormulaCablata = (int)((ComboBoxItem)(cmbNumFormula.SelectedValue)).Tag;
                }
                else
                {
                    scheda.NumFormulaCablata = 0;
                }

                // A disabled combo stores an empty unit, or 0 for the line and zone, even if it
                // still shows a selection. Disabling the unit therefore clears the whole chain on
                // save.
                if (cmbSchedaFormula.IsEnabled && cmbSchedaFormula.SelectedValue != null)
                    scheda.Unita = ((ComboBoxItem)(cmbSchedaFormula.SelectedItem)).Tag.ToString();
                else
                {
                    scheda.Unita = "";
                }

                if (cmbLineaFormula.IsEnabled && cmbLineaFormula.SelectedValue != null)
                    scheda.NumLinea = (int)((ComboBoxItem)(cmbLineaFormula.SelectedValue)).Tag;
                else
                {
                    scheda.NumLinea = 0;
                }

                if (cmbZonaFormula.IsEnabled && cmbZonaFormula.SelectedValue != null)
                    scheda.NumZona = (int)((ComboBoxItem)(cmbZonaFormula.SelectedValue)).Tag;
                else
                {
                    scheda.NumZona = 0;
                }

                if (cmbFormComplessa.SelectedValue != null)
                    scheda.Formula1 = (int)((ComboBoxItem)cmbFormComplessa.SelectedValue).Tag;
                else
                {
                    scheda.Formula1 = 0;
                }

                // The cast unboxes SelectedItem directly. It fails if nothing is selected, and the
                // catch then makes Salva return false.
                scheda.OperatoreIngressiHW = (TipoOperatore)cmbFormulaHardware.SelectedItem;
                scheda.MSTOP = (ModalitaStop)((ComboBoxItem)cmbStop.SelectedValue).Tag;

                unsaved = false;
                // What is saved is what Chiudi keeps.
                vecchiaScheda = scheda;

                return true;
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "Salva", "Errore nel salvataggio", ex);
                MessageBox.Show(this.FindResource("Errore") + ": " + ex, App.App_Name, MessageBoxButton.OK);
                return false;
            }
        }

        /// <summary>
        /// Abilita o disabilita una comboBox di destinazione secondo la selezione di una combobox di partenza
        /// </summary>
        /// <param name="cmbSource"></param>
        /// <param name="cmbDest"></param>
        private void AbilitaDisabilitaCombo(ComboBox cmbSource, ComboBox cmbDest)
        {
            try
            {
                // Index -1 means no selection. The destination is then cleared as well, which
                // raises its own SelectionChanged. For example, clearing the unit disables the
                // line combo, and the line handler then disables the zone combo.
                if (cmbSource.SelectedIndex == -1)
                {
                    cmbDest.IsEnabled = false;
                    cmbDest.SelectedIndex = -1;
                }
                else
                {
                    cmbDest.IsEnabled = true;

                }
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "AbilitaDisabilitaCombo", "Errore", ex);
                MessageBox.Show(this.FindResource("Errore") + ": " + ex, App.App_Name, MessageBoxButton.OK);
            }
        }

        private void cmbNumFormula_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Index 0 is the "no formula" entry, so it disables and clears the whole unit,
                // line and zone chain at once.
                if (cmbNumFormula.SelectedIndex == 0)
                {
                    cmbSchedaFormula.IsEnabled = false;
                    cmbSchedaFormula.SelectedIndex = -1;
                    cmbLineaFormula.IsEnabled = false;
                    cmbLineaFormula.SelectedIndex = -1;
                    cmbZonaFormula.IsEnabled = false;
                    cmbZonaFormula.SelectedIndex = -1;
                }
                else
                {
                    cmbSchedaFormula.IsEnabled = true;
                }
                unsaved = true;
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "cmbNumFormula_SelectionChanged", "Errore", ex);
                MessageBox.Show(this.FindResource("Errore") + ": " + ex, App.App_Name, MessageBoxButton.OK);
            }
        }

        private void cmbSchedaFormula_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                AbilitaDisabilitaCombo(cmbSchedaFormula, cmbLineaFormula);
                if (cmbSchedaFormula.SelectedIndex > -1)
                {
                    cmbLineaFormula.ItemsSource = null;
                    // Resetting the source first replaces the line list. Replacing it drops any
                    // line selection, and cmbLineaFormula_SelectionChanged then disables and
                    // clears the zone combo. The module is looked up by the unit item's Content
                    // here, while apriScheda uses its Tag.
                    cmbLineaFormula.ItemsSource = Globals.GetLines(Globals.Impianto.GetModuleFromName(((ComboBoxItem)(cmbSchedaFormula.SelectedItem)).Content.ToString()));
                }
                unsaved = true;
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "cmbSchedaFormula_SelectionChanged", "Errore", ex);
                MessageBox.Show(this.FindResource("Errore") + ": " + ex, App.App_Name, MessageBoxButton.OK);
            }
        }

        private void cmbLineaFormula_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                AbilitaDisabilitaCombo(cmbLineaFormula, cmbZonaFormula);
                if (cmbLineaFormula.SelectedIndex > -1)
                {
                    cmbZonaFormula.ItemsSource = null;
                    // The zone list comes from the module of the selected unit and the line number
                    // in the selected line item's Tag. The third argument matches the one passed
                    // in apriScheda.
                    cmbZonaFormula.ItemsSource = Globals.GetZones(Globals.Impianto.GetModuleFromName(((ComboBoxItem)(cmbSchedaFormula.SelectedItem)).Content.ToString())
                                                                                                  , (int)((ComboBoxItem)(cmbLineaFormula.SelectedItem)).Tag, true);
                }
                unsaved = true;
            }
            catch (Exception ex)
            {
                // Unlike the other handlers, this one only logs the error and shows no message.
                App.log.WriteLog(this.GetType().Name, "cmbLineaFormula_SelectionChanged", "Errore", ex);
            }
        }

        private void btnNuovaFormula_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The formula dialog edits the same card object. It is shown only if NuovaFormula
                // returns true.
                wndFormula w = new wndFormula();
                w.Title = this.FindResource("ucScheda.NuovaFormula") + " " + scheda.NomeScheda;
                w.ucFormula.scheda = this.scheda;
                if (w.ucFormula.NuovaFormula())
                {
                    w.ShowDialog();
                }

                // The reload runs whether or not the dialog was shown. It overwrites any edits in
                // the controls not yet saved into `scheda`, clears `unsaved`, and retakes the
                // snapshot.
                apriScheda();
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "btnNuovaFormula_Click", "Errore nella creazione della nuova formula", ex);
                MessageBox.Show(this.FindResource("Errore") + ": " + ex, App.App_Name, MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Writes the card to an A4 PDF at `path` and returns true on success. On any exception it
        /// closes what is open, logs the error and returns false, and Stampa then shows
        /// ErroreStampa.
        /// </summary>
        private bool StampaScheda(string path)
        {
            Document document = null;
            FileStream fs = null;
            try
            {
                string sPageHeaderString = "";


                document = new Document(PageSize.A4, Globals.MLeft, Globals.MRight, Globals.MTop, Globals.MBottom);
                // The pdfPage instance is attached as the writer's page event, with an empty
                // header string.
                pdfPage page = new pdfPage(sPageHeaderString, this, true);
                // FileMode.Create overwrites an existing file at `path`.
                fs = new FileStream(path, FileMode.Create);
                PdfWriter writer = PdfWriter.GetInstance(document, fs);
                writer.PageEvent = page;
                document.Open();

                iTextSharp.text.Font fontNormal = FontFactory.GetFont(FontFactory.HELVETICA, 8, iTextSharp.text.Font.NORMAL);
                iTextSharp.text.Font font = FontFactory.GetFont(FontFactory.HELVETICA, 8, iTextSharp.text.Font.BOLD);

                Paragraph p = new Paragraph(string.Concat(this.FindResource("Scheda").ToString()," 444 ", scheda.NomeScheda));
                document.Add(p);

                // This writes back to the card, not just to the printout: an NA type becomes
                // Elettrovalvole. Every type other than Elettrovalvole prints the evacuation time
                // instead of the valve times.
                if (scheda.TAttuatori == TipoAttuatori.NA)
                {
                    scheda.TAttuatori = TipoAttuatori.Elettrovalvole;
                }

                p = new Paragraph(this.FindResource("ucS444.TipoAttuatore") + " " + this.FindResource("TAttuatore" + (int)scheda.TAttuatori));
                document.Add(p);

                if (scheda.TAttuatori == TipoAttuatori.Elettrovalvole)
                {
                    p = new Paragraph();
                    p.Add(new Paragraph(this.FindResource("ucS444.RitardoEV1") + " " + scheda.RitardoEV1));
                    p.Add(new Paragraph(this.FindResource("ucS444.DurataEV1") + " " + scheda.DurataEV1));
                    p.Add(new Paragraph(this.FindResource("ucS444.RitardoEV2") + " " + scheda.RitardoEV2));
                    p.Add(new Paragraph(this.FindResource("ucS444.DurataEV2") + " " + scheda.DurataEV2));
                    document.Add(p);
                }
                else
                {
                    p = new Paragraph(this.FindResource("ucS444.TempoEvacuazione") + " " + scheda.TempoEvacuazione);
                    document.Add(p);
                }
                p = new Paragraph();
                // A nonzero formula number is printed together with its resource text. For
                // example, 3 prints "Num. Formula: 3 - " followed by the resource
                // "FormCablata4443".
                if (scheda.NumFormulaCablata != 0)
                {
                    p.Add(new Paragraph("Num. Formula: " + scheda.NumFormulaCablata + " - " + this.FindResource("FormCablata444" + scheda.NumFormulaCablata).ToString()));
                }
                else
                {
                    p.Add(new Paragraph("Num. Formula: "));
                }
                p.Add(new Paragraph(this.FindResource("Unita").ToString() + ": " + scheda.Unita));
                p.Add(new Paragraph(this.FindResource("NumLinea").ToString() + ": " + scheda.NumLinea));

                string zona = "";
                if (scheda.Unita.Length > 0)
                {
                    Scheda s = Globals.Impianto.GetModuleFromName(scheda.Unita);
                    if (s.TScheda == TipoScheda.S442)
                    {
                        zona = ((SchedaS442)s).Linee[scheda.NumLinea - 1].GetZoneFromNum(scheda.NumZona).sTitolazione;
                    }
                    else
                    {
                        zona = scheda.NumZona.ToString();
                    }
                }
                p.Add(new Paragraph(this.FindResource("NumZona").ToString() + ": " + zona));

                // A nonzero Formula1 prints its number followed by the fixed FormulaComplessa
                // label; 0 prints the label alone.
                if (scheda.Formula1 != 0)
                {
                    p.Add(new Paragraph(this.FindResource("FormulaComplessa1").ToString() + ": " + scheda.Formula1 + " - " + this.FindResource("FormulaComplessa").ToString() ));
                }
                else
                {
                    p.Add(new Paragraph(this.FindResource("FormulaComplessa1").ToString() + ": "));
                }

                // The operator is printed through the enum's ToString, which gives its member name
                // rather than a resource text.
                p.Add(new Paragraph(this.FindResource("ucS444.FormulaHardware").ToString() + ": " + scheda.OperatoreIngressiHW));

                // The stop mode is printed with the same MSTOP1 to MSTOP3 resources that label
                // cmbStop.
                p.Add(new Paragraph(this.FindResource("ucS444.ModStop").ToString() + ": " + this.FindResource("MSTOP" + (int)scheda.MSTOP).ToString())); 
                document.Add(p);

                // The document is closed before its stream so that iTextSharp can finish writing
                // the file.
                document.Close();
                fs.Close();

                return true;
            }
            catch (Exception ex)
            {
                // Only an open document is closed. Any partly written file is left at `path`.
                if (document != null && document.IsOpen()) document.Close();
                if (fs != null) fs.Close();
                App.log.WriteLog(this.GetType().Name, "StampaScheda", "Errore nella stampa", ex);
                return false;
            }
        }

        private void txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            // This handler is shared by text boxes, and the cast assumes the sender is a TextBox.
            TextBox txtBox = (TextBox)sender;
            // Only the five timing boxes receive numeric feedback through SetTextBoxProperties.
            // Any other box wired to this handler only marks the card as modified.
            switch (txtBox.Name)
            {
                case "txtTempoEvacuazione":
                case "txtRitardoEV1":
                case "txtDurataEV1":
                case "txtRitardoEV2":
                case "txtDurataEV2":
                Globals.SetTextBoxProperties(txtBox,txtBox.IsNumeric(), this.FindResource("ValoreNumerico").ToString(), this);
                    break;
            }
            // This also runs when apriScheda fills the boxes; that method resets the flag
            // afterwards.
            unsaved = true;
        }
        #endregion
    }
}
