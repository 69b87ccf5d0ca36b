/*
 * Window whose whole content is a new ucZona; closing is cancelled unless
 * ucZona.chiudiSenzaConferma is set or ucZona.Chiudi(true) returns true.
 */
using System.Windows;
using System.Windows.Controls;
using S040Configurazione.UserControls;
using S040Configurazione.Classi;

namespace S040Configurazione.Forms
{
    /// <summary>
    /// Logica di interazione per wndZona.xaml
    /// </summary>
    public partial class wndZona : Window
    {
        public ucZona ucZona;

        public wndZona()
        {
            InitializeComponent();
            ucZona = new ucZona();
            Content = ucZona;
            Icon = Globals.GetResourceImageSource("formula");
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!ucZona.chiudiSenzaConferma)
                if (!ucZona.Chiudi(true))
                    e.Cancel = true;
        }
    }
}
