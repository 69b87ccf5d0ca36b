using System;
using System.IO.Ports;
using System.Windows;
using S040Configurazione.Classi;

namespace S040Configurazione.Forms
{
    /// <summary>
    /// Logica di interazione per wndImpostazioni.xaml
    /// </summary>
    public partial class wndImpostazioni : Window
    {
        /// <summary>
        /// Impostazioni della seriale: deve essere assegnata prima di mostrare la finestra.
        /// OK la modifica e la salva, Annulla la lascia com'era.
        /// </summary>
        public MySerialPort mySP;

        public wndImpostazioni()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // La porta e' modificabile, cosi' una porta salvata ma ora assente resta visibile
                cmbPorta.ItemsSource = SerialPort.GetPortNames();
                cmbPorta.Text = mySP.PortName;

                cmbBaudRate.ItemsSource = new int[] { 1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200 };
                cmbBaudRate.SelectedItem = mySP.BaudRate;

                cmbDataBits.ItemsSource = new int[] { 5, 6, 7, 8 };
                cmbDataBits.SelectedItem = mySP.DataBits;

                cmbParita.ItemsSource = Enum.GetValues(typeof(Parity));
                cmbParita.SelectedItem = mySP.Par;

                // StopBits.None non e' accettato da SerialPort
                cmbStopBits.ItemsSource = new StopBits[] { StopBits.One, StopBits.OnePointFive, StopBits.Two };
                cmbStopBits.SelectedItem = mySP.SBits;
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "Window_Loaded", "Errore nel caricamento delle impostazioni", ex);
            }
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Un campo senza selezione mantiene il valore precedente
                if (cmbPorta.Text.Trim().Length > 0)
                    mySP.PortName = cmbPorta.Text.Trim();
                if (cmbBaudRate.SelectedItem != null)
                    mySP.BaudRate = (int)cmbBaudRate.SelectedItem;
                if (cmbDataBits.SelectedItem != null)
                    mySP.DataBits = (int)cmbDataBits.SelectedItem;
                if (cmbParita.SelectedItem != null)
                    mySP.Par = (Parity)cmbParita.SelectedItem;
                if (cmbStopBits.SelectedItem != null)
                    mySP.SBits = (StopBits)cmbStopBits.SelectedItem;

                Globals.SerializeToXml(mySP);
                this.Close();
            }
            catch (Exception ex)
            {
                App.log.WriteLog(this.GetType().Name, "btnOk_Click", "Errore nel salvataggio delle impostazioni", ex);
                MessageBox.Show(this.FindResource("Errore") + ": " + ex.Message, App.App_Name, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void btnAnnulla_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
