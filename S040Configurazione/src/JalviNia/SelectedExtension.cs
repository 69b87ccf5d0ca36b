using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;

namespace JalviNia
{
    /// <summary>
    /// Handler signature carrying the container and the selection info for item type T.
    /// </summary>
    public delegate void SetSelectedEventHandler<T>(ItemsControl container, SetSelectedInfo<T> info);

    /// <summary>
    /// Informazioni di selezione passate a SetSelectedEventHandler
    /// </summary>
    public class SetSelectedInfo<T>
    {
    }

    public static class SelectedExtension
    {
        /// <summary>
        /// Espande la catena di nodi (dalla radice) e seleziona l'ultimo
        /// </summary>
        public static void SetSelectedItem(this TreeView treeView, List<TreeViewItem> catenaNodi)
        {
            for (int i = 0; i < catenaNodi.Count - 1; i++)
                catenaNodi[i].IsExpanded = true;
            if (catenaNodi.Count > 0)
                catenaNodi[catenaNodi.Count - 1].IsSelected = true;
        }
    }

}
