/*
 * Shows the serial code split into groups of five and asks for an activation code.
 * Attivazione.IsActivation checks that code against the serial. A valid code is written to the
 * current user's registry as registrationNumber, continua is set true and the window closes.
 * codSeriale must be set before the window loads, because Window_Loaded reads it.
 */
using System;
using S040Configurazione.Classi;
using Microsoft.Win32;

namespace S040Configurazione.Forms
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Interop;

    /// <summary>
    /// Logica di interazione per wndAttivazione.xaml
    /// </summary>
    public partial class wndAttivazione : Window
    {
        /// <summary>
        /// Serial shown to the user and passed to IsActivation; it must be set by the caller before
        /// the window is shown.
        /// </summary>
        public string codSeriale;
        /// <summary>
        /// Becomes true only after a valid code has been stored; cancel, a wrong code or any
        /// exception leave it false.
        /// </summary>
        public bool continua = false;

        public wndAttivazione()
        {
            this.InitializeComponent();
        }

        private void btnSalva_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string cod = txtCodice.Text;

                //Controllo che il numero di attivazione sia corretto
                if (Attivazione.IsActivation(codSeriale, cod))
                {
                    //Dichiaro il percorso
                    string registryPath = @"SOFTWARE\DF88-SWP";
                    //Prendo il chiave di base
                    RegistryKey key = Registry.CurrentUser;
                    //Dichiaro la chiave dove andrò a scrivere
                    RegistryKey subkey = key.CreateSubKey(registryPath);
                    //Scrivo il registration number
                    subkey.SetValue("registrationNumber", cod);
                    //Chiudo la chiave
                    subkey.Close();

                    continua = true;
                    this.Close();
                }
                else
                {
                    continua = false;
                    // A wrong code keeps the window open so the user can retry.
                    MessageBox.Show(this.FindResource("CodiceErrato").ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            catch (Exception ex)
            {
                // Registry or check failures are shown with the full exception text and the window
                // stays open.
                MessageBox.Show(this.FindResource("Errore") + ": " + ex.ToString(), App.App_Name, MessageBoxButton.OK, MessageBoxImage.Hand);
                continua = false;
            }
        }

        private void btnAnnulla_Click(object sender, RoutedEventArgs e)
        {
            continua = false;
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //Spazio il codice seriale
            string codice = "";
            // Assumes the serial length is a multiple of five; otherwise Substring runs past the
            // end and throws. Example: "ABCDE12345" builds "ABCDE 12345 ".
            for (int i = 0; i < codSeriale.Length; i += 5)
            {
                codice += codSeriale.Substring(i, 5) + " ";
            }
            // Drops the trailing space; an empty serial would make this Substring length -1 and
            // throw.
            codice = codice.Substring(0, codice.Length - 1);
            //Lo scrivo nella label
            lblCodiceSeriale.Content = codice;
        }
    }
}
