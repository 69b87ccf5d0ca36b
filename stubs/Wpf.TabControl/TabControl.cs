// Stand-in per la libreria del controllo a schede chiudibili (Wpf.TabControl), che qui non si puo' avere:
// solo cio' che usa wndMain di S040Configurazione.
using System;

namespace Wpf.Controls
{
    /// <summary>
    /// TabControl le cui schede hanno un pulsante di chiusura
    /// </summary>
    public class TabControl : System.Windows.Controls.TabControl
    {
        /// <summary>
        /// Prima della chiusura di una scheda: impostando Cancel la scheda resta
        /// </summary>
        public event EventHandler<TabItemCancelEventArgs> TabItemClosing;

        /// <summary>
        /// Dopo che la scheda e' stata tolta
        /// </summary>
        public event EventHandler<TabItemEventArgs> TabItemClosed;

        /// <summary>
        /// Chiude la scheda (chiamato dal suo pulsante di chiusura)
        /// </summary>
        internal void ChiudiScheda(TabItem tabItem)
        {
            TabItemCancelEventArgs args = new TabItemCancelEventArgs(tabItem);
            if (TabItemClosing != null)
                TabItemClosing(this, args);
            if (args.Cancel)
                return;

            Items.Remove(tabItem);
            if (TabItemClosed != null)
                TabItemClosed(this, new TabItemEventArgs(tabItem));
        }
    }
}
