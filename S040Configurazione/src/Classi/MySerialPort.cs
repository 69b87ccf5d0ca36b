using System;
using System.IO.Ports;

namespace S040Configurazione.Classi
{
    /// <summary>
    /// Impostazioni della porta seriale di comunicazione, salvate in spConfig.xml
    /// (Globals.SerializeToXml / Globals.DeserializeFromXml).
    /// I valori iniziali sono quelli di una nuova System.IO.Ports.SerialPort: COM1, 9600, 8, None, One.
    /// </summary>
    public class MySerialPort
    {
        private string portName = "COM1";
        private int baudRate = 9600;
        private int dataBits = 8;
        private Parity par = Parity.None;
        private StopBits sBits = StopBits.One;

        public MySerialPort()
        {
        }

        public string PortName
        {
            get { return portName; }
            set { portName = value; }
        }

        public int BaudRate
        {
            get { return baudRate; }
            set { baudRate = value; }
        }

        public int DataBits
        {
            get { return dataBits; }
            set { dataBits = value; }
        }

        public Parity Par
        {
            get { return par; }
            set { par = value; }
        }

        public StopBits SBits
        {
            get { return sBits; }
            set { sBits = value; }
        }
    }
}
