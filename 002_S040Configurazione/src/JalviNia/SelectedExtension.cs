using System.Windows.Controls;
using System.Windows;

namespace JalviNia
{
    /// <summary>
    /// Handler signature carrying the container and the selection info for item type T.
    /// </summary>
    public delegate void SetSelectedEventHandler<T>(ItemsControl container, SetSelectedInfo<T> info);


}
