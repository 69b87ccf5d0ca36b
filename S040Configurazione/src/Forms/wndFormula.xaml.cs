/*
 * Window whose whole content is a new ucFormule control, with its icon taken from the "formula"
 * resource image.
 */
using System.Windows;
using S040Configurazione.UserControls;
using S040Configurazione.Classi;

namespace S040Configurazione.Forms
{
    /// <summary>
    /// Logica di interazione per wndFormula.xaml
    /// </summary>
    public partial class wndFormula : Window
    {
        #region Variabili
        /// <summary>
        /// Public so that the code opening the window can reach the hosted control.
        /// </summary>
        public ucFormule ucFormula;
        #endregion

        #region Inizializzatori
        /// <summary>
        /// Inizializzatore
        /// </summary>
        public wndFormula()
        {
            InitializeComponent();

            ucFormula = new ucFormule();
            // Replaces whatever content InitializeComponent loaded with the control.
            Content = ucFormula;

            #region Icona
            Icon = Globals.GetResourceImageSource("formula");
            #endregion
        }
        #endregion
    }
}
