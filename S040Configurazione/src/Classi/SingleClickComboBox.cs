/*
 * Opens the drop-down of a DataGrid combo box column as soon as a left mouse click starts editing
 * a cell, so one click both enters edit mode and shows the choices.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;

namespace S040Configurazione.Classi
{
    public class SingleClickComboBox : DataGridComboBoxColumn
    {
        protected override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
        {
            var res = base.PrepareCellForEdit(editingElement, editingEventArgs);

            // Edits started from the keyboard or by another button leave the drop-down closed.
            if (editingEventArgs is MouseButtonEventArgs && ((MouseButtonEventArgs)editingEventArgs).ChangedButton == MouseButton.Left)
            {
                var comboBox = editingElement as ComboBox;
                if (comboBox != null)
                {
                    comboBox.IsDropDownOpen = true;
                }
            }
            return res;
        }
    }
}
