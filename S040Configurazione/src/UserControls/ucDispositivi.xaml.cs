/*
 * Shows the devices of one line of an S441 board in a DataGrid, limits which cells can be edited
 * according to each device's model, keeps zone membership in step with the zone column, saves by
 * serializing the whole plant to XML and prints the list to a PDF table with iTextSharp. The
 * fields linea, schedaS441 and parent must be set before apriScheda or any edit runs, since every
 * handler reads them. Two flags carry state between handlers: unsaved is raised by edits and
 * cleared by SaveDispositivi, which CanClose and ControllaSalvataggio check, while aggiornaDS is
 * raised by a model change in CellEditEnding and consumed by CurrentCellChanged, which then
 * rebinds the grid. SelezionaFormula's channel count per model drives the edit locks, the resets
 * after a model change and the channel choices offered in each row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.IO;
using S040Configurazione.Forms;
using System.Drawing;
using S040Configurazione.Classi;
using System.Diagnostics;
using iTextSharp.text;
using iTextSharp.text.pdf;

namespace S040Configurazione.UserControls
{
    /// <summary>
    /// Logica di interazione per ucDispositivi.xaml
    /// </summary>
    public partial class ucDispositivi : UserControl, ITabbedMDI
    {
        /// <summary>
        /// Set true by dgrDispositivi_CellEditEnding only when a committed model differs from the
        /// stored one, and reset to false at the start of every edit end, so only the latest edit
        /// counts; dgrDispositivi_CurrentCellChanged rebinds the grid when it is true and then
        /// clears it.
        /// </summary>
        bool aggiornaDS = false;
        /// <summary>
        /// The line whose Dispositivi list is bound to the grid; device lookups by number and zone
        /// lookups during edits and printing all go through it.
        /// </summary>
        public LineaS441 linea;
        /// <summary>
        /// Raised when an edit begins or ends and cleared only in SaveDispositivi; while it is
        /// true, closing the tab goes through ControllaSalvataggio.
        /// </summary>
        private bool unsaved = false;
        /// <summary>
        /// Main window; its AggiornaZone is called after every cell edit end so other views see
        /// zone changes.
        /// </summary>
        public wndMain parent;
        /// <summary>
        /// Board that owns this line; supplies the zone list, the complex formulae, the name used
        /// in titles and the target of a new formula.
        /// </summary>
        public SchedaS441 schedaS441;

        public event delClosed CloseInitiated;

        /// <summary>
        /// Fixed key for this tab, so the same value comes back for every instance.
        /// </summary>
        public string UniqueTabName
        {
            get { return "tbDispositivi"; }
        }

        public string Title
        {
            // Tab caption read from the application resources, so it follows the loaded language.
            get { return this.FindResource("Dispositivi").ToString(); }
           
        }

        public string ImageSource
        {
            get { return ""; }
        }

        /// <summary>
        /// Returns true at once when nothing changed; otherwise the save prompt decides, and false
        /// keeps the tab open.
        /// </summary>
        public bool CanClose(bool confermato)
        {
            // La tab è chiudibile se non ci sono modifiche o se l'utente decide di salvare o non salvare le modifiche
            return (!unsaved || ControllaSalvataggio(confermato));
        }

        public void RefreshControl()
        {
            // A full reload: titles are truncated again, the grid is rebound and every combo
            // column gets fresh lists.
            apriScheda();
        }

        /// <summary>
        /// Each value is used both as an index into dgrDispositivi.Columns and as the DisplayIndex
        /// compared in the edit handlers, so the order here must match the column order of the
        /// grid; a column shown in another position would be matched to another entry.
        /// </summary>
        private enum Colonne
        {
            NumDispositivo,
            Abilitato,
            Titolazione,
            Modello,
            Zona,
            RitardoAttivazioneCh1,
            RitardoAttivazioneCh2,
            RitardoAttivazioneCh3,
            RitardoAttivazioneCh4,
            NumCanaleFormulaCablata1,
            NumFormulaCablata1,
            NumCanaleFormulaCablata2,
            NumFormulaCablata2,
            NumCanaleFormulaCablata3,
            NumFormulaCablata3,
            NumCanaleFormulaCablata4,
            NumFormulaCablata4,
            NumCanaleFormulaCablata5,
            NumFormulaCablata5,
        }

        public void Stampa()
        {
            // Any failure, including in the dialog, is only logged and nothing is shown to the
            // user.
            try
            {
                System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
                // The suggested name is the localized "Dispositivi" label, a dash and the current
                // time in day-month-year-hourminutesecond form, so two prints in different seconds
                // get different default names.
                Globals.Stampa(ref sfd, this.FindResource("Dispositivi") + "-" + DateTime.Now.ToString("dd-MM-yyyy-HHmmss") + ".pdf");
                Process pdfreader = new Process();

                // If the dialog is not confirmed no file is written and nothing is opened.
                if (sfd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    try
                    {
                        // StampaDispositivi logs its own exceptions and returns false; only then
                        // is the error box shown, otherwise the new file is started as a process
                        // so it opens for viewing.
                        if (StampaDispositivi(sfd.FileName))
                        {
                            pdfreader.EnableRaisingEvents = false;
                            pdfreader.StartInfo.FileName = sfd.FileName;
                            pdfreader.Start();
                        }
                        else
                        {
                            System.Windows.MessageBox.Show(this.FindResource("ErroreStampa").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                    catch (Exception e)
                    {
                        App.log.WriteLog(this.GetType().Name, "Stampa", "Errore nella stampa dei dispositivi", e);
                    }
                }
            }
            catch (Exception e)
            {
                App.log.WriteLog(this.GetType().Name, "Stampa", "Errore", e);
            }

        }

        /// <summary>
        /// With confermato true the pending cell edit is committed and the plant saved without
        /// asking, which clears unsaved so the prompt below is skipped and the method returns true.
        /// Otherwise, with changes, Yes returns the save result, Cancel returns false, and No
        /// returns true without writing the file.
        /// </summary>
        public bool ControllaSalvataggio(bool confermato)
        {
            if (confermato)
            {
                // Commits the cell still in edit so its value reaches the bound Dispositivo before
                // serialization.
                dgrDispositivi.CommitEdit();
                SaveDispositivi();
            }

            // Se ci sono delle modifiche
            if (unsaved)
            {
                // Viene chiesto se procedere al salvataggio dei dati
                switch (MessageBox.Show(this.FindResource("MsgSalva").ToString(), App.App_Name, MessageBoxButton.YesNoCancel, MessageBoxImage.Question))
                {
                    // Se l'utente annulla l'operazione
                    case MessageBoxResult.Cancel:
                        return false;
                    // Se l'utente sceglie di salvare le modifiche
                    case MessageBoxResult.Yes:
                        return SaveDispositivi();
                    // In tutti gli altri casi
                    default:
                        break;
                }
            }
            return true;
        }

        public bool SaveDispositivi()
        {
            // The flag is cleared before the write, whatever SerializeToXml then returns.
            this.unsaved = false;

            // Serializes the whole Globals.Impianto, not just this line, and returns its success
            // flag.
            return Globals.SerializeToXml(Globals.Impianto);
        }

        /// <summary>
        /// Resource keys are numbered by the position of the value in the enum declaration, not by
        /// its numeric value: for the third declared value the key is "TDispositivo2". A value not
        /// declared in the enum gives an empty string. apriScheda builds the model combo with the
        /// same numbering, so the two must stay in step.
        /// </summary>
        private string GetDispositivoTipo(TipoDispositivo t)
        {
            int i = 0;
            foreach (int td in Enum.GetValues(typeof(TipoDispositivo)))
            {
                if (td == ((int)t))
                {
                    return this.FindResource("TDispositivo" + i.ToString()).ToString();
                }
                i++;
            }
            return string.Empty;
        }

        /// <summary>
        /// Cuts every device title to at most 21 characters in the first two lines of the board,
        /// whichever line is shown, so data loaded from file fits the 21-character limit set on the
        /// editor; a 25-character title keeps its first 21 characters.
        /// </summary>
        private void CheckTitolazioni()
        {
            foreach (Dispositivo d in schedaS441.Linee[0].Dispositivi)
            {
                if (d.Titolazione.Length > 21)
                {
                    d.Titolazione = d.Titolazione.Substring(0, 21);
                }
            }
            foreach (Dispositivo d in schedaS441.Linee[1].Dispositivi)
            {
                if (d.Titolazione.Length > 21)
                {
                    d.Titolazione = d.Titolazione.Substring(0, 21);
                }
            }
        }

        /// <summary>
        /// Order matters: titles are truncated first, then the channel and formula lists are built,
        /// the grid is rebound, and each combo column receives its list. Any exception is only
        /// logged, which can leave some columns with their old lists.
        /// </summary>
        public void apriScheda()
        {
            try
            {
                CheckTitolazioni();
                //aggiorno la lista degli ingressi presenti in scheda
                List<ComboBoxItem> cbiCanali = Globals.GetCanaliIngressoDispositivo(this);

                //aggiorno la lista delle formule presenti in scheda
                List<ComboBoxItem> cbiFormule = Globals.GetFormulae(TipoScheda.S441, this);
                // The simple-formula list is handed to GetComplexFormulae and the returned list is
                // what every formula column uses.
                cbiFormule = Globals.GetComplexFormulae(schedaS441, cbiFormule, this);

                // Setting null first makes the grid drop its current view and re-read the
                // collection even when the same list instance is assigned again.
                dgrDispositivi.ItemsSource = null;
                dgrDispositivi.ItemsSource = linea.Dispositivi;

                List<ComboBoxItem> cbiMod = new List<ComboBoxItem>();
                
                //aggiorno la lista dei tipi di dispositivo
                DataGridComboBoxColumn dgcSource = (DataGridComboBoxColumn)dgrDispositivi.Columns[(int)Colonne.Modello];
                ComboBoxItem cbi = new ComboBoxItem();
                int j = 0;
                foreach (int i in Enum.GetValues(typeof(TipoDispositivo)))
                {
                    cbi = new ComboBoxItem();
                    cbi.Content = this.FindResource("TDispositivo" + j.ToString()).ToString();
                    cbi.Tag = (TipoDispositivo)i;
                    cbiMod.Add(cbi);
                    j++;
                }

                dgcSource.ItemsSource = cbiMod;

                dgcSource = (DataGridComboBoxColumn)dgrDispositivi.Columns[(int)Colonne.Zona];
                // Zones offered are those of this line only, taken from the board by line number.
                dgcSource.ItemsSource = Globals.GetZones(schedaS441, linea.NumLinea, false);

                dgcSource = (DataGridComboBoxColumn)dgrDispositivi.Columns[(int)Colonne.NumCanaleFormulaCablata1];
                // The same channel list object and the same formula list object are shared by all
                // five channel and formula column pairs.
                dgcSource.ItemsSource = cbiCanali;

                dgcSource = (DataGridComboBoxColumn)dgrDispositivi.Columns[(int)Colonne.NumFormulaCablata1];
                dgcSource.ItemsSource = cbiFormule;

                dgcSource = (DataGridComboBoxColumn)dgrDispositivi.Columns[(int)Colonne.NumCanaleFormulaCablata2];
                dgcSource.ItemsSource = cbiCanali;

                dgcSource = (DataGridComboBoxColumn)dgrDispositivi.Columns[(int)Colonne.NumFormulaCablata2];
                dgcSource.ItemsSource = cbiFormule;

                dgcSource = (DataGridComboBoxColumn)dgrDispositivi.Columns[(int)Colonne.NumCanaleFormulaCablata3];
                dgcSource.ItemsSource = cbiCanali;

                dgcSource = (DataGridComboBoxColumn)dgrDispositivi.Columns[(int)Colonne.NumFormulaCablata3];
                dgcSource.ItemsSource = cbiFormule;

                dgcSource = (DataGridComboBoxColumn)dgrDispositivi.Columns[(int)Colonne.NumCanaleFormulaCablata4];
                dgcSource.ItemsSource = cbiCanali;

                dgcSource = (DataGridComboBoxColumn)dgrDispositivi.Columns[(int)Colonne.NumFormulaCablata4];
                dgcSource.ItemsSource = cbiFormule;

                dgcSource = (DataGridComboBoxColumn)dgrDispositivi.Columns[(int)Colonne.NumCanaleFormulaCablata5];
                dgcSource.ItemsSource = cbiCanali;

                dgcSource = (DataGridComboBoxColumn)dgrDispositivi.Columns[(int)Colonne.NumFormulaCablata5];
                dgcSource.ItemsSource = cbiFormule;
            }
            catch (Exception e)
            {
                App.log.WriteLog(this.GetType().Name, "apriScheda", "Errore nel caricamento dei dispositivi", e);
            }
        }

        public ucDispositivi()
        {
            // The editing style is attached after InitializeComponent because the columns only
            // exist once the XAML has been loaded.
            InitializeComponent();
            Style sMax = new Style(typeof(TextBox));
            // Limits typing in the title column to 21 characters, matching CheckTitolazioni.
            sMax.Setters.Add(new Setter(TextBox.MaxLengthProperty, 21));
            ((DataGridTextColumn)dgrDispositivi.Columns[(int)Colonne.Titolazione]).EditingElementStyle = sMax;
        }

        /// <summary>
        /// Looks the device up in linea by number and writes every change both to it and to the row
        /// item. Only committed edits of the model or zone columns change data; every edit end,
        /// even a cancelled one, refreshes the zones in the main window and marks the tab unsaved.
        /// </summary>
        private void dgrDispositivi_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Vengono salvati i dati modificati
            try
            {
                Dispositivo d = linea.GetDispositivoFromNum(((Dispositivo)e.Row.Item).NumDispositivo);
                int zonaOld = 0;
                aggiornaDS = false;
                if (e.EditAction == DataGridEditAction.Commit)
                {
                    #region modello d. int
                    if (e.Column.DisplayIndex == (int)Colonne.Modello)
                    {
                        ComboBox comboBox = (ComboBox)e.EditingElement;
                        if (comboBox.SelectedValue != null)
                        {
                            // An empty SelectedValue is read as "0" before conversion, so it maps
                            // to the enum value 0; aggiornaDS is raised only when the converted
                            // model differs from the stored one.
                            if (d.TDispositivo != (TipoDispositivo)Convert.ToInt32(comboBox.SelectedValue.ToString() != "" ? comboBox.SelectedValue : "0"))
                            {
                                aggiornaDS = true;
                            }
                            
                            d.TDispositivo = ((TipoDispositivo)(Convert.ToInt32(comboBox.SelectedValue.ToString() != "" ? comboBox.SelectedValue : "0")));
                            ((Dispositivo)e.Row.Item).TDispositivo = d.TDispositivo;
                        }
                        // A device without a model cannot belong to a zone, so its zone cell is
                        // blanked and its zone number set to 0.
                        if (((Dispositivo)e.Row.Item).TDispositivo == TipoDispositivo.NA)
                        {
                            // Cell content is written directly so the shown text matches the reset
                            // value immediately, without waiting for a rebind.
                            DataGridCell c = Globals.GetCell(dgrDispositivi, e.Row, (int)Colonne.Zona);
                            c.Content = "";
                            ((Dispositivo)e.Row.Item).NumZona = d.NumZona = 0;
                        }

                        ((Dispositivo)e.Row.Item).Abilitato = d.Abilitato = ((Dispositivo)e.Row.Item).TDispositivo != TipoDispositivo.NA;
                        // A model with no channels (SelezionaFormula returns 0) or NA loses every
                        // channel, formula and delay: channels show "---", formulas "NA", delays
                        // "0", and all are stored as 0.
                        if (SelezionaFormula(((Dispositivo)e.Row.Item).TDispositivo) == 0 || ((Dispositivo)e.Row.Item).TDispositivo == TipoDispositivo.NA)
                        {
                            DataGridCell c = Globals.GetCell(dgrDispositivi, e.Row, (int)Colonne.NumCanaleFormulaCablata1);
                            c.Content = "---";
                            ((Dispositivo)e.Row.Item).CanaleFormula1 = d.CanaleFormula1 = 0;

                            c = Globals.GetCell(dgrDispositivi, e.Row, (int)Colonne.NumFormulaCablata1);
                            c.Content = "NA";
                            ((Dispositivo)e.Row.Item).Formula1 = d.Formula1 = 0;

                            c = Globals.GetCell(dgrDispositivi, e.Row, (int)Colonne.NumCanaleFormulaCablata2);
                            c.Content = "---";
                            ((Dispositivo)e.Row.Item).CanaleFormula2 = d.CanaleFormula2 = 0;

                            c = Globals.GetCell(dgrDispositivi, e.Row, (int)Colonne.NumFormulaCablata2);
                            c.Content = "NA";
                            ((Dispositivo)e.Row.Item).Formula2 = d.Formula2 = 0;

                            c = Globals.GetCell(dgrDispositivi, e.Row, (int)Colonne.NumCanaleFormulaCablata3);
                            c.Content = "---";
                            ((Dispositivo)e.Row.Item).CanaleFormula3 = d.CanaleFormula3 = 0;

                            c = Globals.GetCell(dgrDispositivi, e.Row, (int)Colonne.NumFormulaCablata3);
                            c.Content = "NA";
                            ((Dispositivo)e.Row.Item).Formula3 = d.Formula3 = 0;

                            c = Globals.GetCell(dgrDispositivi, e.Row, (int)Colonne.NumCanaleFormulaCablata4);
                            c.Content = "---";
                            ((Dispositivo)e.Row.Item).CanaleFormula4 = d.CanaleFormula4 = 0;

                            c = Globals.GetCell(dgrDispositivi, e.Row, (int)Colonne.NumFormulaCablata4);
                            c.Content = "NA";
                            ((Dispositivo)e.Row.Item).Formula4 = d.Formula4 = 0;

                            c = Globals.GetCell(dgrDispositivi, e.Row, (int)Colonne.NumCanaleFormulaCablata4);
                            c.Content = "---";
                            ((Dispositivo)e.Row.Item).CanaleFormula4 = d.CanaleFormula4 = 0;

                            c = Globals.GetCell(dgrDispositivi, e.Row, (int)Colonne.NumFormulaCablata5);
                            c.Content = "NA";
                            ((Dispositivo)e.Row.Item).Formula5 = d.Formula5 = 0;

                            c = Globals.GetCell(dgrDispositivi, e.Row, (int)Colonne.NumCanaleFormulaCablata5);
                            c.Content = "---";
                            ((Dispositivo)e.Row.Item).CanaleFormula5 = d.CanaleFormula5 = 0;

                            c = Globals.GetCell(dgrDispositivi, e.Row, (int)Colonne.RitardoAttivazioneCh1);
                            c.Content = "0";
                            ((Dispositivo)e.Row.Item).RitardoAttivazioneCh1 = d.RitardoAttivazioneCh1 = 0;

                            c = Globals.GetCell(dgrDispositivi, e.Row, (int)Colonne.RitardoAttivazioneCh2);
                            c.Content = "0";
                            ((Dispositivo)e.Row.Item).RitardoAttivazioneCh2 = d.RitardoAttivazioneCh2 = 0;

                            c = Globals.GetCell(dgrDispositivi, e.Row, (int)Colonne.RitardoAttivazioneCh3);
                            c.Content = "0";
                            ((Dispositivo)e.Row.Item).RitardoAttivazioneCh3 = d.RitardoAttivazioneCh3 = 0;

                            c = Globals.GetCell(dgrDispositivi, e.Row, (int)Colonne.RitardoAttivazioneCh4);
                            c.Content = "0";
                            ((Dispositivo)e.Row.Item).RitardoAttivazioneCh4 = d.RitardoAttivazioneCh4 = 0;
                        }
                        else
                        {
                            // The channel list for the chosen model's channel count is given to
                            // this row's combo only, when its channel cell is edited
                            // (dgrDispositivi_PreparingCellForEdit); the columns keep the whole
                            // list for the other rows.
                            // After a valid model change every channel selection is reset to
                            // channel 1. The formulas and delays are left as they were.
                            DataGridCell c = Globals.GetCell(dgrDispositivi, e.Row, (int)Colonne.NumCanaleFormulaCablata1);
                            c.Content = "CH 1";
                            ((Dispositivo)e.Row.Item).CanaleFormula1 = d.CanaleFormula1 = 1;

                            c = Globals.GetCell(dgrDispositivi, e.Row, (int)Colonne.NumCanaleFormulaCablata2);
                            c.Content = "CH 1";
                            ((Dispositivo)e.Row.Item).CanaleFormula2 = d.CanaleFormula2 = 1;

                            c = Globals.GetCell(dgrDispositivi, e.Row, (int)Colonne.NumCanaleFormulaCablata3);
                            c.Content = "CH 1";
                            ((Dispositivo)e.Row.Item).CanaleFormula3 = d.CanaleFormula3 = 1;

                            c = Globals.GetCell(dgrDispositivi, e.Row, (int)Colonne.NumCanaleFormulaCablata4);
                            c.Content = "CH 1";
                            ((Dispositivo)e.Row.Item).CanaleFormula4 = d.CanaleFormula4 = 1;

                            c = Globals.GetCell(dgrDispositivi, e.Row, (int)Colonne.NumCanaleFormulaCablata5);
                            c.Content = "CH 1";
                            ((Dispositivo)e.Row.Item).CanaleFormula5 = d.CanaleFormula5 = 1;
                        }   
                    }
                    #endregion

                    #region zona int
                    // Moves the device number from its old zone's list to the new zone's list.
                    // With zonaOld 0 there was no previous zone, so nothing is removed; choosing
                    // the same zone again removes nothing, and the Contains check stops a
                    // duplicate. Example: device 5 moved from zone 2 to zone 3 is removed from
                    // zone 2's list and added to zone 3's.
                    if (e.Column.DisplayIndex == (int)Colonne.Zona)
                    {
                        ComboBox comboBox = (ComboBox)e.EditingElement;
                        if (comboBox.SelectedValue != null)
                        {
                            zonaOld = d.NumZona;
                            ((Dispositivo)e.Row.Item).NumZona = d.NumZona = (Convert.ToInt32(comboBox.SelectedValue.ToString() != "" ? comboBox.SelectedValue : "0"));
                            ZonaDispositivo zdOld = linea.GetZoneFromNum(zonaOld);
                            ZonaDispositivo zdNew = linea.GetZoneFromNum(((Dispositivo)e.Row.Item).NumZona);
                            if (zonaOld != 0)
                            {
                                if (zonaOld != Convert.ToInt32(comboBox.SelectedValue.ToString() != "" ? comboBox.SelectedValue : "0"))
                                {
                                    if (zdOld.Dispositivi.Contains(((Dispositivo)e.Row.Item).NumDispositivo))
                                    {
                                        zdOld.Dispositivi.Remove(((Dispositivo)e.Row.Item).NumDispositivo);
                                    }
                                }
                            }
                            if (!zdNew.Dispositivi.Contains(((Dispositivo)e.Row.Item).NumDispositivo))
                            {
                                zdNew.Dispositivi.Add(((Dispositivo)e.Row.Item).NumDispositivo);
                            }
                        }
                    }
                    #endregion
                }
                // Runs after every edit end, committed or cancelled, before the flag is raised.
                parent.AggiornaZone();
                this.unsaved = true;
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "dgrModuli_CellEditEnding", "Errore nel salvataggio dei moduli", ex);
            }
        }

        /// <summary>
        /// Returns how many input channels a model has: 4, 3, 2 or 1, and 0 for any model not
        /// listed, including NA. Example: M13 gives 3, so its cells stay editable and its channel
        /// combo is built for 3 channels; a model in the default branch gives 0 and all its
        /// channel, formula and delay cells are locked.
        /// </summary>
        private int SelezionaFormula(TipoDispositivo mod)
        {
            switch (mod)
            {
                case TipoDispositivo.M04:
                case TipoDispositivo.MIO_04:
                    return 4;
                case TipoDispositivo.M03:
                case TipoDispositivo.M13:
                case TipoDispositivo.MIO_13:
                    return 3;
                case TipoDispositivo.M02:
                case TipoDispositivo.M22:
                case TipoDispositivo.M12:
                case TipoDispositivo.MIO_22:
                case TipoDispositivo.MOUT240_2:
                    return 2;
                case TipoDispositivo.M01:
                case TipoDispositivo.M31:
                case TipoDispositivo.M21:
                case TipoDispositivo.M11:
                case TipoDispositivo.MIO_31:
                case TipoDispositivo.MOUT240:
                    return 1;
                case TipoDispositivo.MOUT:
                case TipoDispositivo.SF:
                case TipoDispositivo.WSOU:
                case TipoDispositivo.WSOUIS:
                case TipoDispositivo.WSST:
                case TipoDispositivo.WSSTIS:
                case TipoDispositivo.WSTR:
                case TipoDispositivo.WSTRIS:
                case TipoDispositivo.BSOU:
                case TipoDispositivo.BSOUIS:
                case TipoDispositivo.BSST:
                case TipoDispositivo.BSSTIS:
                case TipoDispositivo.BSTR:
                case TipoDispositivo.BSTRIS:
                    return 1;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Cancels edits of the channel, formula and delay cells for models with no channels, and
        /// edits of the zone cell for NA devices. The tab is marked unsaved as soon as an edit
        /// begins, including one cancelled here.
        /// </summary>
        private void dgrDispositivi_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            try
            {
                if (e.Column.DisplayIndex == (int)Colonne.NumCanaleFormulaCablata5 ||
                    e.Column.DisplayIndex == (int)Colonne.NumFormulaCablata5 ||
                    e.Column.DisplayIndex == (int)Colonne.NumCanaleFormulaCablata4 ||
                    e.Column.DisplayIndex == (int)Colonne.NumFormulaCablata4 ||
                    e.Column.DisplayIndex == (int)Colonne.NumCanaleFormulaCablata3 ||
                    e.Column.DisplayIndex == (int)Colonne.NumFormulaCablata3 ||
                    e.Column.DisplayIndex == (int)Colonne.NumCanaleFormulaCablata2 ||
                    e.Column.DisplayIndex == (int)Colonne.NumFormulaCablata2 ||
                    e.Column.DisplayIndex == (int)Colonne.NumCanaleFormulaCablata1 ||
                    e.Column.DisplayIndex == (int)Colonne.NumFormulaCablata1 ||
                    e.Column.DisplayIndex == (int)Colonne.RitardoAttivazioneCh1 ||
                    e.Column.DisplayIndex == (int)Colonne.RitardoAttivazioneCh2 ||
                    e.Column.DisplayIndex == (int)Colonne.RitardoAttivazioneCh3 ||
                    e.Column.DisplayIndex == (int)Colonne.RitardoAttivazioneCh4)
                {
                    if (SelezionaFormula(((Dispositivo)e.Row.Item).TDispositivo) == 0)
                    {
                        e.Cancel = true;
                    }
                }
                if (e.Column.DisplayIndex == (int)Colonne.Zona && ((Dispositivo)e.Row.Item).TDispositivo == TipoDispositivo.NA)
                {
                    e.Cancel = true;
                }

                this.unsaved = true;
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "dgrDispositivi_BeginningEdit", "Errore", ex);
            }
        }

        private void dgrDispositivi_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            try
            {
                // A channel combo offers only the channels of its own row's model. The current
                // value is set again after ItemsSource so it is looked up in the narrowed list.
                if (e.Column.DisplayIndex == (int)Colonne.NumCanaleFormulaCablata1 ||
                    e.Column.DisplayIndex == (int)Colonne.NumCanaleFormulaCablata2 ||
                    e.Column.DisplayIndex == (int)Colonne.NumCanaleFormulaCablata3 ||
                    e.Column.DisplayIndex == (int)Colonne.NumCanaleFormulaCablata4 ||
                    e.Column.DisplayIndex == (int)Colonne.NumCanaleFormulaCablata5)
                {
                    ComboBox comboBox = (ComboBox)e.EditingElement;
                    object canale = comboBox.SelectedValue;
                    // Models with 0 channels never reach this point, because BeginningEdit cancels
                    // their edit, so the count passed is between 1 and 4.
                    comboBox.ItemsSource = Globals.GetCanaliIngressoDispositivo(SelezionaFormula(((Dispositivo)e.Row.Item).TDispositivo), this);
                    comboBox.SelectedValue = canale;
                }
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "dgrDispositivi_PreparingCellForEdit", "Errore", ex);
            }
        }

        /// <summary>
        /// The window is shown only when NuovaFormula returns true; after it closes, RefreshControl
        /// rebuilds the formula lists so the new formula can be chosen.
        /// </summary>
        private void btnNuovaFormula_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                wndFormula wnd = new wndFormula();
                wnd.Title = this.FindResource("ucScheda.NuovaFormula") + " " + schedaS441.NomeScheda;
                wnd.ucFormula.scheda = schedaS441;
                if (wnd.ucFormula.NuovaFormula())
                {
                    wnd.ShowDialog();
                    this.RefreshControl();
                }
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "btnNuovaFormula_Click", "Errore nella creazione della nuova formula", ex);
            }
        }

        private void dgrDispositivi_CurrentCellChanged(object sender, EventArgs e)
        {
            // ATTENZIONE!!
            // Gestione del bug dopo aver selezionato un'altra cella il datagrid inserisce una riga
            // Il datagrid neseun dati, riceve i dati dalla datasource, la datasource arriva dada liste di serie 2000 devices
            // probabile overflow inserimento di una riga
            // il metodo risolve il problema rileggendo ed eseguendo il commit del datagrid
            try
            {
                // Acts only after a model change and when a current column exists; the commit and
                // cancel close any pending edit before the grid is rebound to the same list.
                if (dgrDispositivi.CurrentCell.Column != null && aggiornaDS)
                {
                    dgrDispositivi.CommitEdit();
                    dgrDispositivi.CancelEdit();
                    dgrDispositivi.ItemsSource = null;
                    dgrDispositivi.ItemsSource = linea.Dispositivi;
                    aggiornaDS = false;
                }
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "dgrDispositivi_CurrentCellChanged", "Errore nell'aggiornamento dei dispositivi", ex);
            }
        }

        /// <summary>
        /// Writes an A4 landscape PDF with margins from Globals and a pdfPage page event carrying
        /// the title. The table has one header row and one row per device of this line; with no
        /// devices no table is added. Returns true when the file is written, and false after
        /// closing the document and stream and logging on any exception.
        /// </summary>
        private bool StampaDispositivi(string path)
        {
            Document doc = null;
            FileStream fs = null;
            try
            {
                string titoloLinea = "";
                if (linea.NumLinea == 1)
                {
                    titoloLinea = " - " + this.FindResource("Ucc.Linea1");
                }
                else
                {
                    titoloLinea = " - " + this.FindResource("Ucc.Linea2");
                }
                string titolo = this.FindResource("Dispositivi") + " " + this.FindResource("Scheda") + " " + schedaS441.NomeScheda + titoloLinea;

                doc = new Document(PageSize.A4.Rotate(), Globals.MLeft, Globals.MRight, Globals.MTopTab, Globals.MBottom);
                pdfPage pp = new pdfPage(titolo, this, true);
                fs = new FileStream(path, FileMode.Create);
                PdfWriter writer = PdfWriter.GetInstance(doc, fs);
                writer.PageEvent = pp;
                doc.Open();

                iTextSharp.text.Font f = FontFactory.GetFont("Helvetica", 8);
                iTextSharp.text.Font f2 = FontFactory.GetFont("Helvetica", 8, iTextSharp.text.Font.BOLD);
                #region Schede
                if (linea.Dispositivi.Count > 0)
                {
                    //larghezze delle colonne della tabella dei dispositivi
                    int[] widths = new int[] { 2, 3, 4, 11, 2, 3, 3, 3, 3, 3, 3, 3, 3, 3 };
                    // Cells are added one by one and wrap every 14 cells, so each header row and
                    // each device row must add exactly 14 cells in column order.
                    iTextSharp.text.Table tabella = new iTextSharp.text.Table(14);

                    //andiamo a fissare le caratteristiche della tabella dei dispositivi
                    tabella.Width = 100;
                    tabella.Spacing = 1f;
                    tabella.Padding = 1f;
                    tabella.BorderColor = iTextSharp.text.BaseColor.Black;
                    tabella.SetWidths(widths);

                    //allineamento di default delle celle = a sinistra
                    tabella.DefaultHorizontalAlignment = Element.ALIGN_LEFT;

                    //allineamento verticale di default delle celle = centrato
                    tabella.DefaultVerticalAlignment = Element.ALIGN_MIDDLE;

                    Cell cell = new Cell(new Phrase("Num.", f2));
                    tabella.AddCell(cell);

                    cell = new Cell(new Phrase(this.FindResource("Abilitato").ToString(), f2));
                    tabella.AddCell(cell);

                    cell = new Cell(new Phrase(this.FindResource("Titolazione").ToString(), f2));
                    tabella.AddCell(cell);

                    cell = new Cell(new Phrase(this.FindResource("ModelloDispositivo").ToString(), f2));
                    tabella.AddCell(cell);

                    cell = new Cell(new Phrase(this.FindResource("NumZona").ToString(), f2));
                    tabella.AddCell(cell);

                    cell = new Cell(new Phrase(this.FindResource("RitardoAttivazioneCh1").ToString(), f2));
                    tabella.AddCell(cell);

                    cell = new Cell(new Phrase(this.FindResource("RitardoAttivazioneCh2").ToString(), f2));
                    tabella.AddCell(cell);

                    cell = new Cell(new Phrase(this.FindResource("RitardoAttivazioneCh3").ToString(), f2));
                    tabella.AddCell(cell);

                    cell = new Cell(new Phrase(this.FindResource("RitardoAttivazioneCh4").ToString(), f2));
                    tabella.AddCell(cell);

                    cell = new Cell(new Phrase("Formula 1", f2));
                    tabella.AddCell(cell);

                    cell = new Cell(new Phrase("Formula 2", f2));
                    tabella.AddCell(cell);

                    cell = new Cell(new Phrase("Formula 3", f2));
                    tabella.AddCell(cell);

                    cell = new Cell(new Phrase("Formula 4", f2));
                    tabella.AddCell(cell);

                    cell = new Cell(new Phrase("Formula 5", f2));
                    tabella.AddCell(cell);

                    // The zone cell shows the zone's title, or a blank when the device has no zone
                    // (NumZona 0).
                    foreach (Dispositivo d in linea.Dispositivi)
                    {
                        cell = new Cell(new Phrase(d.NumDispositivo.ToString(), f));
                        tabella.AddCell(cell);

                        cell = new Cell(new Phrase(d.Abilitato ? "X" : " ", f));
                        tabella.AddCell(cell);

                        cell = new Cell(new Phrase(d.Titolazione, f));
                        tabella.AddCell(cell);

                        cell = new Cell(new Phrase(this.GetDispositivoTipo(d.TDispositivo), f));
                        tabella.AddCell(cell);

                        cell = new Cell(new Phrase(d.NumZona == 0 ? " " : linea.GetZoneFromNum(d.NumZona).sTitolazione, f));
                        tabella.AddCell(cell);

                        cell = new Cell(new Phrase(d.RitardoAttivazioneCh1.ToString(), f));
                        tabella.AddCell(cell);

                        cell = new Cell(new Phrase(d.RitardoAttivazioneCh2.ToString(), f));
                        tabella.AddCell(cell);

                        cell = new Cell(new Phrase(d.RitardoAttivazioneCh3.ToString(), f));
                        tabella.AddCell(cell);

                        cell = new Cell(new Phrase(d.RitardoAttivazioneCh4.ToString(), f));
                        tabella.AddCell(cell);

                        tabella.AddCell(this.AddCellFormula(d.Formula1, f));

                        tabella.AddCell(this.AddCellFormula(d.Formula2, f));

                        tabella.AddCell(this.AddCellFormula(d.Formula3, f));

                        tabella.AddCell(this.AddCellFormula(d.Formula4, f));

                        tabella.AddCell(this.AddCellFormula(d.Formula5, f));
                    }
                    doc.Add(tabella);
                }
                #endregion
                // The document is closed before the stream, so iTextSharp finishes writing into
                // the still-open stream.
                doc.Close();
                fs.Close();
                return true;
            }
            catch (Exception ex)
            {
                if (doc != null && doc.IsOpen()) doc.Close();
                if (fs != null) fs.Close();
                App.log.WriteLog(this.GetType().Name, "StampaDispositivi", "Errore nella stampa dei dispositivi", ex);
                return false;
            }
        }

        /// <summary>
        /// Formula 0 gives a blank cell. Numbers of 10 and above are shown as the complex-formula
        /// label followed by the number, so 12 prints as that label and "12". Lower numbers print
        /// the number, a dash and the resource "FormCablata" plus the number, so 3 uses
        /// "FormCablata3".
        /// </summary>
        private Cell AddCellFormula(int formula, iTextSharp.text.Font f)
        {
            if (formula == 0)
            {
                return new Cell(new Phrase(" ", f));
            }
            else if (formula >= 10)
            {
                return new Cell(new Phrase(this.FindResource("FormulaComplessa1") + " " + formula, f));                
            }
            else
            {                
                return new Cell(new Phrase(formula + " - " + this.FindResource("FormCablata" + formula), f));                
            }
        }

        private void dgrDispositivi_CopyingRowClipboardContent(object sender, DataGridRowClipboardEventArgs e)
        {
        }
    }
}
