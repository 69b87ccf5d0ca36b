// Stand-in, solo per i test sotto Mono, per l'assembly WPF PresentationFramework, che Mono non ha:
// solo i tipi che nominano i metodi di modello del configuratore (App e' un Application con
// IStyleConnector; MessageBox.Show nei rami d'errore). Nessuna finestra: il messaggio va sulla console.
using System;

namespace System.Windows
{
    public class Application
    {
    }

    public enum MessageBoxButton { OK = 0, OKCancel = 1, YesNoCancel = 3, YesNo = 4 }

    public enum MessageBoxImage { None = 0, Error = 16, Question = 32, Warning = 48, Information = 64 }

    public enum MessageBoxResult { None = 0, OK = 1, Cancel = 2, Yes = 6, No = 7 }

    public static class MessageBox
    {
        /// <summary>
        /// Scrive titolo e testo sulla console e risponde None, come una finestra chiusa senza scelta
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon)
        {
            Console.WriteLine(caption + ": " + messageBoxText);
            return MessageBoxResult.None;
        }
    }
}

namespace System.Windows.Markup
{
    public interface IStyleConnector
    {
        void Connect(int connectionId, object target);
    }
}
