// Stand-in per la libreria del controllo a schede chiudibili (Wpf.TabControl), che qui non si puo' avere:
// solo cio' che usa wndMain di S040Configurazione.
using System;
using System.ComponentModel;

namespace Wpf.Controls
{
    /// <summary>
    /// Argomenti di TabItemClosed
    /// </summary>
    public class TabItemEventArgs : EventArgs
    {
        public TabItemEventArgs(TabItem tabItem)
        {
            TabItem = tabItem;
        }

        public TabItem TabItem { get; private set; }
    }

    /// <summary>
    /// Argomenti di TabItemClosing (Cancel lascia aperta la scheda)
    /// </summary>
    public class TabItemCancelEventArgs : CancelEventArgs
    {
        public TabItemCancelEventArgs(TabItem tabItem)
        {
            TabItem = tabItem;
        }

        public TabItem TabItem { get; private set; }
    }
}
