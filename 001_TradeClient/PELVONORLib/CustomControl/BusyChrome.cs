using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DRAROVEX.CustomControl
{
    /// <summary>
    /// The busy overlay that BusyAdorner lays over the adorned panel: a dimmed layer with the message in its middle.
    /// </summary>
    public class BusyChrome : Border
    {
        private TextBlock messageText;

        public BusyChrome()
        {
            this.Background = new SolidColorBrush(Color.FromArgb(0x60, 0, 0, 0));
            messageText = new TextBlock
            {
                Foreground = Brushes.White,
                HorizontalAlignment = HorizontalAlignment.Center,
                VerticalAlignment = VerticalAlignment.Center,
                TextWrapping = TextWrapping.Wrap
            };
            this.Child = messageText;
        }

        public string Message
        {
            get { return messageText.Text; }
            set { messageText.Text = value; }
        }
    }
}
