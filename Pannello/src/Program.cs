using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Resources;
using System.Windows.Forms;

namespace Pannello
{
    static class Program
    {
        /// <summary>
        /// Immagini del pannello: i fotogrammi "_0".."_5", "Stop" e le foto dei dispositivi.
        /// </summary>
        private static ResourceManager resourceMan = new ResourceManager("Pannello.Properties.Resources", typeof(Program).Assembly);

        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Viewer());
        }

        public static Image GetResourceImage(string name, ImageFormat format)
        {
            try
            {
                if (string.IsNullOrEmpty(name))
                    return null;
                object obj = resourceMan.GetObject(name);
                MemoryStream memoryStream = new MemoryStream();
                ((Bitmap)obj).Save(memoryStream, format);
                // Lo stream resta aperto finché l'immagine è in uso.
                return Image.FromStream(memoryStream);
            }
            catch (Exception ex)
            {
                MessageBox.Show("GetResourceImage :" + ex.Message);
            }
            return null;
        }
    }
}
