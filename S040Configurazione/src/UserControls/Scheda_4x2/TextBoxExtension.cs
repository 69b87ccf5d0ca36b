using System.Windows.Controls;

namespace S040Configurazione.UserControls.Scheda_4x2
{
    public static class TextBoxExtension
    {
        /// <summary>
        /// True se il testo e' vuoto oppure un intero
        /// </summary>
        public static bool IsNumeric(this TextBox txtBox)
        {
            int valore;
            return txtBox.Text == "" || int.TryParse(txtBox.Text, out valore);
        }
    }
}
