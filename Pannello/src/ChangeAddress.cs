using System;
using System.Windows.Forms;

namespace Pannello
{
    public partial class ChangeAddress : Form
    {
        private int number;

        public ChangeAddress(int _number)
        {
            number = _number;
            InitializeComponent();
            lblDispositivo.Text = "Dispositivo N." + number.ToString("000");
        }

        private void cmdOk_Click(object sender, EventArgs e)
        {
            // il comando parte al posto del prossimo polling
            Viewer.CmdSetNewAddress(new Viewer.ForChangeAddress(number, (int)numNuovoIndirizzo.Value));
            Close();
        }

        private void cmdAnnulla_Click(object sender, EventArgs e)
        {
            Close();
        }
    }
}
