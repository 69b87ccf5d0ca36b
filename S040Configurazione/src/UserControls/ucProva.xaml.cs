/*
 * Grid of Modulo rows where column 1 sets the module type and column 2 picks a formula from
 * ComboBoxItems tagged 0 to 5. Committing a type below Uscita clears the formula cell, and the
 * edit handler cancels later edits of it. The button appends formulas to the same list and rebinds
 * it.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using S040Configurazione.Classi;


namespace S040Configurazione.UserControls
{
    /// <summary>
    /// Logica di interazione per ucProva.xaml
    /// </summary>
    public partial class UcProva : UserControl
    {
        /// <summary>
        /// Column 2's ItemsSource; each Tag is a boxed int one above the previous item's, which
        /// button1_Click relies on.
        /// </summary>
        public List<ComboBoxItem> formule = new List<ComboBoxItem>();
        private List<Modulo> moduli;
        
        public UcProva()
        {
            InitializeComponent();
            DataContext = this;
            // Column 2 must be a DataGridComboBoxColumn, otherwise this cast throws during
            // construction.
            DataGridComboBoxColumn  cboFormule = ((DataGridComboBoxColumn)dgrModuli.Columns[2]);
            ComboBoxItem elemento = new ComboBoxItem();
            elemento.Content="NA";
            elemento.Tag=0;
            formule.Add(elemento);
            elemento = new ComboBoxItem();
            elemento.Content = "AllarmeZona";
            elemento.Tag=1;
            formule.Add(elemento);
            elemento = new ComboBoxItem();
            elemento.Content = "PreallarmeZona";
            elemento.Tag=2;
            formule.Add(elemento);
            elemento = new ComboBoxItem();
            elemento.Content = "AllarmeOvunque";
            elemento.Tag=3;
            formule.Add(elemento);
            elemento = new ComboBoxItem();
            elemento.Content = "PreallarmeOvunque";
            elemento.Tag=4;
            formule.Add(elemento);
            elemento = new ComboBoxItem();
            elemento.Content = "A3Ovunque";
            elemento.Tag=5;
            formule.Add(elemento);
            moduli = new List<Modulo>();
            dgrModuli.ItemsSource = moduli;
            cboFormule.ItemsSource = formule;
        }
        TipoModulo tModulo;
        private void dgrModuli_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e.EditAction == DataGridEditAction.Commit)
            {
                if (e.Column.DisplayIndex == 1)
                { 
                    var comboBox = e.EditingElement as ComboBox;
                    // The combo's item order is taken as the TipoModulo order: selected index n
                    // becomes enum value n.
                    tModulo = (TipoModulo)comboBox.SelectedIndex;
                    DataGridCell cella = Globals.GetCell(dgrModuli, e.Row, 2);
                    ((Modulo)e.Row.Item).TModulo = tModulo;
                    // Types below Uscita take no formula, so any formula shown is cleared.
                    // BeginningEdit also blocks editing that cell.
                    if (tModulo < TipoModulo.Uscita)
                        cella.Content = "";
                }
            }
        }

        private void dgrModuli_BeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            if (e.Column.DisplayIndex == 2)
            {
                if (((Modulo)e.Row.Item).TModulo < TipoModulo.Uscita)
                    e.Cancel = true;
            }
        }

        /// <summary>
        /// Example: with the six initial items the last Tag is 5, so the first click adds "Prova6"
        /// and the next adds "Prova7".
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            ComboBoxItem elemento = new ComboBoxItem();
            ComboBoxItem elementoCorrente= formule[formule.Count-1];
            elemento.Tag = (int)elementoCorrente.Tag +1;
            elemento.Content = "Prova" + elemento.Tag;
            formule.Add(elemento);
            DataGridComboBoxColumn cboFormule = ((DataGridComboBoxColumn)dgrModuli.Columns[2]);
            // Null first: the same list again raises no change, so the new item would not show.
            cboFormule.ItemsSource = null;
            cboFormule.ItemsSource = formule;
        }
    }
}
