using System;
using System.Windows.Forms;

namespace Pannello
{
    public partial class Splash : Form
    {
        public Splash()
        {
            InitializeComponent();
        }

        // chiude lo splash da solo, così l'avvio del Viewer prosegue
        private void tmrChiudi_Tick(object sender, EventArgs e)
        {
            tmrChiudi.Stop();
            Close();
        }
    }
}
