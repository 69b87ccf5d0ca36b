/*
 * Edits one formula of a scheda: a list of rows, each with an optional open and close parenthesis,
 * a unit, an alarm type, a line, a zone and an operator, shown in dgrElementiFormula. The caller
 * sets scheda (and formula, when editing) and then calls NuovaFormula or ModificaFormula, which
 * fill the number combo, bind the grid to formula.ElementiFormula and set the column sources. Grid
 * events keep line and zone consistent with the chosen unit and raise the unsaved flag. Saving
 * runs ControllaFormula and then SalvaFormula, which checks the number, marks the last row and
 * writes the whole Impianto to XML.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using S040Configurazione.Classi;
using S040Configurazione.Forms;

namespace S040Configurazione.UserControls
{
    public partial class ucFormule : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Grid column positions. They are used both to index dgrElementiFormula.Columns and to
        /// compare with DisplayIndex, so they must match the grid's column order, and the casts in
        /// ImpostaDatagrid need combo box columns at positions 2, 3, 4 and 5.
        /// </summary>
        enum Colonne : int
        {
            Riga = 0,
            ParentesiAperta = 1,
            Scheda = 2,
            TAllarme = 3,
            Linea = 4,
            Zona = 5,
            ParentesiChiusa = 6,
            TOperatore = 7
        }

        /// <summary>
        /// The formula being edited. The caller must set it before ModificaFormula, while
        /// NuovaFormula replaces it with a new empty one.
        /// </summary>
        public Formula formula;
        /// <summary>
        /// True from NuovaFormula until the first successful save; it decides whether SalvaFormula
        /// adds formula to scheda.Formule.
        /// </summary>
        private bool nuovaFormula;
        public Scheda scheda;
        /// <summary>
        /// Set by NuovaFormula and by every grid edit, cleared only by a successful save;
        /// ControllaSalvataggio asks the user only while it is set.
        /// </summary>
        private bool unsaved;
        public Formula vecchiaFormula;
        /// <summary>
        /// Snapshot that btnChiudi_Click puts back into the scheda field; taken as a deep copy in
        /// ModificaFormula and replaced by the saved scheda in SalvaFormula.
        /// </summary>
        private Scheda vecchiaScheda;
        private Impianto vecchioImpianto;

        public ucFormule()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must run after scheda is set: the unit and alarm type lists depend on it. Line and zone
        /// get the full lists here and are narrowed per row in
        /// dgrElementiFormula_PreparingCellForEdit.
        /// </summary>
        void ImpostaDatagrid()
        {

            //Unità di misura per la formula
            DataGridComboBoxColumn col = (DataGridComboBoxColumn)dgrElementiFormula.Columns[(int)(Colonne.Scheda)];
            col.ItemsSource = Globals.GetUnitsForFormula(scheda);

            //Linee per la formula
            col = (DataGridComboBoxColumn)dgrElementiFormula.Columns[(int)(Colonne.Linea)];
            col.ItemsSource = Globals.GetLines();

            //Zone per la formula
            col = (DataGridComboBoxColumn)dgrElementiFormula.Columns[(int)(Colonne.Zona)];
            col.ItemsSource = Globals.GetZones();

            //Tipi di allarme per la seconda colonna
            col = (DataGridComboBoxColumn)dgrElementiFormula.Columns[(int)(Colonne.TAllarme)];
            col.ItemsSource = Globals.GetTipoAllarmeForFormula(scheda, this);
        }

        /// <summary>
        /// Carica una scheda per l'inserimento di una nuova formula
        /// esegue la scrittura della pagina
        /// </summary>
        public bool NuovaFormula()
        {
            // The scheda's MaxNumeroFormule is the upper bound for the proposed number.
            return NuovaFormula(scheda.MaxNumeroFormule);
        }

        /// <summary>
        /// Fills the number combo with numeroFormula first, then every free number from 10 up to
        /// MaxNumeroFormule. For example, with formulas 10 and 11, a maximum of 13 and
        /// numeroFormula 12, the items are 12 and 13. Items are appended and never cleared here.
        /// </summary>
        void BuildListFormulas(int numeroFormula)
        {
            cmbNumeroFormula.Items.Add(numeroFormula);

            for (int i = 10; i <= scheda.MaxNumeroFormule; i++)
            {
                // Skips numbers already used by another formula and the one already added at the
                // top.
                if (scheda.Formule.FindAll(p => p.Numero == i).Count <= 0 && i != numeroFormula)
                {
                    cmbNumeroFormula.Items.Add(i);
                }
            }
        }

        /// <summary>
        /// Creates an empty formula and proposes the number after the highest one in use. If that
        /// number is above the maximum, it shows a message and returns false without binding
        /// anything.
        /// </summary>
        bool NuovaFormula(int maxNFormule)
        {
            try
            {
                nuovaFormula = true;
                formula = new Formula();

                int nf = GetNumFormula();
                // For example, with a maximum of 20 and formula 20 already present, nf is 21 and
                // the new formula is refused. Free numbers below the highest are not considered
                // here, although BuildListFormulas would offer them.
                if (nf > maxNFormule)
                {
                    MessageBox.Show(this.FindResource("MsgSalvaFormula").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return false;
                }
                else
                {
                    BuildListFormulas(nf);
                    cmbNumeroFormula.Text = nf.ToString();
                    dgrElementiFormula.ItemsSource = formula.ElementiFormula;
                    this.ImpostaDatagrid();
                    // Marked unsaved at once, so closing an untouched new formula still prompts.
                    unsaved = true;

                    return true;
                }
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "NuovaFormula", "Errore nella creazione della formula", ex);
                return false;
            }
        }

        /// <summary>
        /// Carica la pagina per la modifica della formula
        /// esegue la scrittura della pagina
        /// </summary>
        public void ModificaFormula()
        {
            try
            {
                // The formula's own number goes first, so it stays selectable even though
                // scheda.Formule already uses it.
                BuildListFormulas(formula.Numero);
                //Non è una nuova formula
                nuovaFormula = false;

                //Carica i dati nei controlli
                cmbNumeroFormula.Text = formula.Numero.ToString();

                dgrElementiFormula.ItemsSource = formula.ElementiFormula;
                this.ImpostaDatagrid();

                // Copy taken after loading; closing without saving puts it back into the scheda
                // field.
                vecchiaScheda = ObjectCopier.Clone(scheda);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this.FindResource("ucFormule.errCaricamento").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Hand);
                App.log.WriteLog(this.GetType().Name, "ModificaFormula", "Errore nel caricamento della formula", ex);
            }
        }

        public int GetNumFormula()
        {
            // Returns one more than the highest number in scheda.Formule, or 10 when it is empty.
            // For example, numbers 10 and 12 give 13.
            int n = 10;
            // Trova il più alto numero di formula isnerito, hanno un numero successivo
            if (scheda.Formule.Count > 0)
            {
                n = scheda.Formule.Select(a => a.Numero).Max() + 1;
            }
            return n;
        }

        #region Eventi generati dai controlli
        private void btnSalva_Click(object sender, RoutedEventArgs e)
        {
            // Because of the short-circuit, SalvaFormula runs only when the checks pass. The
            // Parent cast requires the control to sit directly inside a wndFormula.
            if (ControllaFormula() == true && SalvaFormula() == true)
            {
                ((wndFormula)this.Parent).Close();
            }
        }

        /// <summary>
        /// Returns true when the caller may go on: nothing unsaved, the user answers No, or the
        /// user answers Yes and both the check and the save succeed. Cancel, or a failed check or
        /// save, returns false.
        /// </summary>
        public bool ControllaSalvataggio()
        {
            // Se nn ho dati da salvare ritorno positivo
            if (unsaved)
            {
                switch (MessageBox.Show(this.FindResource("ucFormule.avvSalva").ToString(), App.App_Name, MessageBoxButton.YesNoCancel, MessageBoxImage.Question))
                {
                    case MessageBoxResult.Cancel:
                        return false;
                    case MessageBoxResult.Yes:
                        return ControllaFormula() && SalvaFormula();
                    default:
                        // Reached on No: the changes are dropped and closing goes ahead.
                        return true;
                }
            }
            return true;
        }

        private void btnChiudi_Click(object sender, RoutedEventArgs e)
        {
            //Se non ci sono modifiche torno alla lista
            if (ControllaSalvataggio())
            {
                // Restores the snapshot into the field before the window closes.
                scheda = vecchiaScheda;
                ((wndFormula)this.Parent).Close();
            }
        }

        /// <summary>
        /// Numbers the row just added by the grid, which the code takes to be the last element of
        /// ElementiFormula, as the highest Riga plus 1. For example, with rows 1, 2 and 3, the new
        /// row gets 4. Past 16 rows it is left unnumbered.
        /// </summary>
        private void dgrElementiFormula_InitializingNewItem(object sender, System.Windows.Controls.InitializingNewItemEventArgs e)
        {
            // Inizializza se possibile il numero della riga

            //Se c'è già il massimo numero di righe lascio stare
            if (formula.ElementiFormula.Count > 16)
                return;

            int riga = 1;
            if (formula.ElementiFormula.Count > 0)
            {
                riga = formula.ElementiFormula.Select(a => a.Riga).Max() + 1;
            }

            // The max above also reads this new row's current Riga, so the row's starting value
            // takes part in the result.
            formula.ElementiFormula[formula.ElementiFormula.Count - 1].Riga = riga;
            unsaved = true;
        }

        /// <summary>
        /// When a line or zone cell opens, it narrows the combo to the lines of the row's unit, or
        /// to the zones of that unit's line. The unit is found by name in Globals.Impianto, and the
        /// row's current value is preselected.
        /// </summary>
        private void dgrElementiFormula_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            try
            {
                if (e.Column.DisplayIndex == (int)(Colonne.Linea))
                {
                    ComboBox ComboBoxLinea = (ComboBox)e.EditingElement;
                    ElementoFormula ef = (ElementoFormula)(e.Row.Item);
                    // This local shadows the field: it is the module named in the row, not the
                    // scheda that owns the formula.
                    Scheda scheda = Globals.Impianto.GetModuleFromName(ef.Scheda);
                    ComboBoxItem cbi = null;

                    if (scheda != null)
                    {
                        List<ComboBoxItem> lstC = Globals.GetLines(scheda);
                        // Content holds the line number as a boxed int, as the cast requires. cbi
                        // stays null when the current value is not in the list, which clears the
                        // selection.
                        cbi = lstC.Find(p => (int)p.Content == ef.Linea);
                        ComboBoxLinea.ItemsSource = lstC;
                    }
                    // When no module is found, the column's full list stays and nothing is
                    // selected.
                    ComboBoxLinea.SelectedItem = cbi;
                }
                if (e.Column.DisplayIndex == (int)(Colonne.Zona))
                {
                    ComboBox ComboBoxZona = (ComboBox)e.EditingElement;
                    ElementoFormula ef = (ElementoFormula)(e.Row.Item);
                    Scheda scheda = Globals.Impianto.GetModuleFromName(ef.Scheda);
                    ComboBoxItem cbi = null;

                    if (scheda != null)
                    {
                        // numeroInCombo puts each zone's number, not its title, in the item's Content,
                        // as the (int) cast below needs.
                        List<ComboBoxItem> lstC = Globals.GetZones(scheda, ef.Linea, numeroInCombo: true);
                        cbi = lstC.Find(p => (int)p.Content == ef.Zona);
                        ComboBoxZona.ItemsSource = lstC;
                    }
                    ComboBoxZona.SelectedItem = cbi;
                }
                // Opening any cell for edit counts as a change, even if the value is left as it
                // was.
                unsaved = true;
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "dgrElementiFormula_PreparingCellForEdit", "Errore", ex);
            }
        }

        /// <summary>
        /// On commit, it writes the combo text back to the row. A new unit resets line and zone to
        /// 0, and a new line resets zone to 0, since a zone belongs to a line and a line to a unit.
        /// Both the cell content and the item are set so the display matches the data.
        /// </summary>
        private void dgrElementiFormula_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            try
            {
                if (e.EditAction == DataGridEditAction.Commit && e.Column.DisplayIndex == (int)(Colonne.Scheda))
                {
                    ComboBox cb = (ComboBox)e.EditingElement;
                    ((ElementoFormula)e.Row.Item).Scheda = cb.Text;
                    DataGridCell cell1 = Globals.GetCell(dgrElementiFormula, e.Row, (int)(Colonne.Linea));
                    DataGridCell cell2 = Globals.GetCell(dgrElementiFormula, e.Row, (int)(Colonne.Zona));
                    // Globals.GetCell must return the cell for this row, or this line throws and
                    // the reset is logged instead.
                    cell1.Content = "0";
                    ((ElementoFormula)e.Row.Item).Linea = 0;
                    cell2.Content = "0";
                    ((ElementoFormula)e.Row.Item).Zona = 0;
                }

                if (e.EditAction == DataGridEditAction.Commit && e.Column.DisplayIndex == (int)(Colonne.Linea))
                {
                    ComboBox cb = (ComboBox)e.EditingElement;
                    //l'input può essere valorizzato o null in corrispondenza di divisioni tra le linee
                    ((ElementoFormula)e.Row.Item).Linea = Convert.ToInt32((cb.Text != "" ? cb.Text : "0"));
                    DataGridCell cell = Globals.GetCell(dgrElementiFormula, e.Row, (int)(Colonne.Zona));
                    cell.Content = "0";
                    ((ElementoFormula)e.Row.Item).Zona = 0;
                }
                if (e.EditAction == DataGridEditAction.Commit && e.Column.DisplayIndex == (int)(Colonne.Zona))
                {
                    ComboBox cb = (ComboBox)e.EditingElement;
                    //l'input può essere valorizzato o null in corrispondenza di divisioni tra le zone
                    ((ElementoFormula)e.Row.Item).Zona = Convert.ToInt32((cb.Text != "" ? cb.Text : "0"));
                }
                unsaved = true;
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "dgrElementiFormula_CellEditEnding", "Errore", ex);
            }
        }

        /// <summary>
        /// Cancels every edit once there are more than 16 rows. It allows a line only after a unit
        /// is chosen and a zone only after a line, so together with the resets in CellEditEnding,
        /// values are entered in the order unit, line, zone.
        /// </summary>
        private void dgrElementiFormula_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            try
            {
                // More than 16 means 17 or more rows.
                if (formula.ElementiFormula.Count > 16)
                {
                    e.Cancel = true;
                    return;
                }

                if (e.Column.DisplayIndex == (int)(Colonne.Linea) && ((ElementoFormula)e.Row.Item).Scheda == "")
                {
                    e.Cancel = true;
                }

                if (e.Column.DisplayIndex == (int)(Colonne.Zona))
                {
                    if (((ElementoFormula)e.Row.Item).Scheda == "" || ((ElementoFormula)e.Row.Item).Linea == 0)
                    {
                        e.Cancel = true;
                    }
                }
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "dgrElementiFormula_BeginningEdit", "Errore", ex);
            }
        }
        #endregion

        /// <summary>
        /// Checks rules in order, stopping at the first failure with a warning: every row has a
        /// line, a zone (except units starting with "l") and an alarm type, parentheses balance,
        /// only the last row lacks an operator, and there are at most 16 rows. An empty list passes
        /// every check.
        /// </summary>
        bool ControllaFormula()
        {
            try
            {
                if (formula.ElementiFormula.Any(ef => ef.Linea == 0))
                {
                    MessageBox.Show(this.FindResource("ucFormule.avvLinea").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
                if (formula.ElementiFormula.Any(ef => ef.Zona == 0 && !ef.Scheda.StartsWith("l")))  //nn è necessaria la zona selezioni se l'unità di misura è lux
                {
                    MessageBox.Show(this.FindResource("ucFormule.avvZona").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
                if (formula.ElementiFormula.Any(ef => ef.TAllarme == TipoAllarme.NA))
                {
                    MessageBox.Show(this.FindResource("ucFormule.avvTipoAllarme").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }

                // Controllo apertura chiusura parentesi
                // La parentesi è aperta se in almeno una riga viene scelto il valore "("

                int pAperte = 0;
                // Tracks nesting depth row by row. A row holding both "(" and ")" counts the open
                // first, so it nets zero.
                bool pOk = true;
                foreach (ElementoFormula ef in formula.ElementiFormula)
                {
                    if (ef.ParentesiAperta == "(")
                        pAperte++;

                    if (ef.ParentesiChiusa == ")")
                    {
                        pAperte--;
                        // A close before its open fails at once. For example, "(", ")", ")" gives
                        // depths 1, 0, -1.
                        if (pAperte < 0)
                        { pOk = false; break; }
                    }

                }
                // Unclosed opens also fail. For example, "(", "(", ")" ends at depth 1.
                if (pAperte != 0) pOk = false;

                if (pOk == false)
                {
                    MessageBox.Show(this.FindResource("ucFormule.avvParentesi").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }

                // Ultimo elemento non può avare il campo Operatore valorizzato
                // Array partono da 0
                if (formula.ElementiFormula.Count > 0)
                {
                    ElementoFormula ultimoElemento = formula.ElementiFormula[formula.ElementiFormula.Count - 1];
                    // The last row must have no operator (NA), since nothing follows it.
                    if (ultimoElemento.TOperatore != TipoOperatore.NA)
                    {
                        MessageBox.Show(this.FindResource("ucFormule.avvOperatore").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        return false;
                    }
                    // Tutti gli altri sono obbligatori
                    for (int i = 0; i < formula.ElementiFormula.Count - 1; i++)
                    {
                        // Every row before the last needs an operator to join it to the next one.
                        if (formula.ElementiFormula[i].TOperatore == TipoOperatore.NA)
                        {
                            MessageBox.Show(this.FindResource("ucFormule.avvOperatore2").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                            return false;
                        }
                    }
                }

                // Max 16 righe
                if (formula.ElementiFormula.Count > 16)
                {
                    MessageBox.Show(this.FindResource("ucFormule.avvRighe").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "ControllaFormula", "Errore nel controllo dei dati della formula", ex);
                return false;
            }
        }

        public bool SalvaFormula()
        {
            try
            {
                // Order matters: the number is checked, then copied into formula, then the end row
                // is marked, and only then is the formula added and the file written. If the
                // number is taken, nothing is saved and false is returned.
                if (ControllaOggetto() == true)
                {
                    if (CompilaOggetto() == true)
                    {
                        ImpostaFineFormula();

                        // Only a new formula is added, once: from here on it is in the list, so a
                        // later save does not add it again. An edited one is changed in place
                        // through the grid binding.
                        if (nuovaFormula)
                            scheda.Formule.Add(formula);
                        // Cleared so a second save of the same control does not add the formula
                        // twice.
                        nuovaFormula = false;

                        unsaved = false;

                        // Definisce i nuovi valori di riferimeto dell'oggetto
                        vecchiaScheda = scheda;

                        // Serializes the whole Impianto, not just this scheda.
                        Globals.SerializeToXml(Globals.Impianto);

                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "SalvaFormula", "Errore nel salvataggio della formula", ex);
                return false;
            }
        }

        public bool CompilaOggetto()
        {
            // Copies the chosen number into the formula and always returns true.
            formula.Numero = Convert.ToInt32(cmbNumeroFormula.SelectedValue);
            return true;
        }

        public bool ControllaOggetto()
        {
            try
            {
                // Counts formulas that use the chosen number, ignoring any whose number equals the
                // current formula's, so keeping its own number passes. For example, when editing
                // 12 and choosing an existing 11, the count is 1 and the save is refused.
                int nuovoNumero = Convert.ToInt32(cmbNumeroFormula.SelectedValue);

                // Se sto cercando di salvare la nuova formula con lo stesso numero di una formula esistente mando un errore
                int i = scheda.Formule.Where(f => f.Numero == nuovoNumero && f.Numero != formula.Numero).Count();
                
                if (i > 0)
                {
                    MessageBox.Show(this.FindResource("ucFormule.avvNumeroEsistente").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    cmbNumeroFormula.Focus();
                    return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "ControllaOggetto", "Errore nel controllo dei dati della formula", ex);
                return false;
            }
        }

        /// <summary>
        /// Questo metodo viene utilizzato per l'impostazione della proprietà FineFormula che indica quale sia la fine della formula	
        /// </summary>
        public void ImpostaFineFormula()
        {
            try
            {
                // Clears the flag on every row and then sets it on the last one only; an empty
                // list leaves no row marked.
                foreach (ElementoFormula ef in formula.ElementiFormula)
                {
                    ef.FineFormula = false;
                }
                int i = formula.ElementiFormula.Count;
                if (i > 0)
                    formula.ElementiFormula[i - 1].FineFormula = true;
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "ImpostaFineFormula", "Errore", ex);
            }
        }
    }
}
