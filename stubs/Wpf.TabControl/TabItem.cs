// Stand-in per la libreria del controllo a schede chiudibili (Wpf.TabControl), che qui non si puo' avere:
// solo cio' che usa wndMain di S040Configurazione.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace Wpf.Controls
{
    /// <summary>
    /// Scheda con icona e pulsante di chiusura nell'intestazione
    /// </summary>
    public class TabItem : System.Windows.Controls.TabItem
    {
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(object), typeof(TabItem));

        /// <summary>
        /// Icona mostrata prima del titolo
        /// </summary>
        public object Icon
        {
            get { return GetValue(IconProperty); }
            set { SetValue(IconProperty, value); }
        }

        public TabItem()
        {
            // Intestazione: icona, titolo, pulsante "x"
            FrameworkElementFactory pannello = new FrameworkElementFactory(typeof(StackPanel));
            pannello.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);

            FrameworkElementFactory icona = new FrameworkElementFactory(typeof(ContentPresenter));
            icona.SetBinding(ContentPresenter.ContentProperty,
                new Binding("Icon") { RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(TabItem), 1) });
            pannello.AppendChild(icona);

            FrameworkElementFactory titolo = new FrameworkElementFactory(typeof(ContentPresenter));
            titolo.SetBinding(ContentPresenter.ContentProperty, new Binding());
            titolo.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            pannello.AppendChild(titolo);

            FrameworkElementFactory chiudi = new FrameworkElementFactory(typeof(Button));
            chiudi.SetValue(ContentControl.ContentProperty, "x");
            chiudi.SetValue(FrameworkElement.MarginProperty, new Thickness(6, 0, 0, 0));
            chiudi.SetValue(Control.PaddingProperty, new Thickness(3, 0, 3, 0));
            chiudi.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(Chiudi_Click));
            pannello.AppendChild(chiudi);

            HeaderTemplate = new DataTemplate { VisualTree = pannello };
        }

        private static void Chiudi_Click(object sender, RoutedEventArgs e)
        {
            DependencyObject d = (DependencyObject)sender;
            while (d != null && !(d is TabItem))
                d = VisualTreeHelper.GetParent(d);

            TabItem tbi = d as TabItem;
            TabControl tbc = tbi == null ? null : ItemsControl.ItemsControlFromItemContainer(tbi) as TabControl;
            if (tbc != null)
                tbc.ChiudiScheda(tbi);
            e.Handled = true;
        }
    }
}
