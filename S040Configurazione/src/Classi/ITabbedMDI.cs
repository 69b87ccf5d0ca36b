using System;
using System.Linq;
using System.Windows;

namespace S040Configurazione.Classi
{
    /// <summary>
    /// Delegate method for the CloseTab method.
    /// </summary>
    /// <param name="sender">An ITabbedMDI that is beginning the close process</param>
    /// <param name="e">EventArgs empty</param>
    public delegate void delClosed(ITabbedMDI sender, EventArgs e);

    /// <summary>
    /// Abstraction of a UserControl that will act as the View control
    /// within the TabItems.
    /// </summary>
    public interface ITabbedMDI
    {
        /// <summary>
        /// Get the UniqueTabName that will be used as a key
        /// within the TabItems.Contains() to figure out if the
        /// page is open already.
        /// </summary>
        string UniqueTabName { get; }

        /// <summary>
        /// Title that will be displayed on the TabItems.
        /// </summary>
        string Title { get; }

        /// <summary>
        /// Full path and file name on the local system of the
        /// image that should appear in the tab head.
        /// </summary>
        string ImageSource { get; }

        /// <summary>
        /// Event that will fire when the TabMDIService is trying to
        /// close the page.
        /// </summary>
        event delClosed CloseInitiated;

        /// <summary>
        /// Implementations decide from confermato whether the tab may close; a false result keeps
        /// it open.
        /// </summary>
        bool CanClose(bool confermato);

        void RefreshControl();

        void Stampa();
    }

}
