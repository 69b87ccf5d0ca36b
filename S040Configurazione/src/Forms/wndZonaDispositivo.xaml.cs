/*
 * Hosts a newly created ucZonaDispositivo as the window's whole content and lets that control
 * decide whether the window may close, unless its chiudiSenzaConferma flag allows closing straight
 * away.
 */
using System.Windows;
using System.Windows.Controls;
using S040Configurazione.UserControls;
using S040Configurazione.Classi;

namespace S040Configurazione.Forms
{
    public partial class wndZonaDispositivo : Window
    {
        public ucZonaDispositivo ucZonaDispositivo;
        public wndZonaDispositivo()
        {
            InitializeComponent();
            ucZonaDispositivo = new ucZonaDispositivo();
            this.Content = ucZonaDispositivo;
            Icon = Globals.GetResourceImageSource("formula");
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Chiudi(true) is only called when chiudiSenzaConferma is false, and a false result
            // cancels the close so the window stays open.
            if (!ucZonaDispositivo.chiudiSenzaConferma && !ucZonaDispositivo.Chiudi(true))
            {
                e.Cancel = true;
            }
        }
    }
}
