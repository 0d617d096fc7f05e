using System.Windows;
using System.Windows.Controls;

namespace TradeClient.UserInterface.CustomViews
{
    /// <summary>
    /// Tab-like button; Marked shows it as the selected one (style in App.xaml triggers on it).
    /// </summary>
    public class CBMarkButton : Button
    {
        public static readonly DependencyProperty MarkedProperty =
            DependencyProperty.Register("Marked", typeof(bool), typeof(CBMarkButton), new PropertyMetadata(false));

        public bool Marked
        {
            get { return (bool)GetValue(MarkedProperty); }
            set { SetValue(MarkedProperty, value); }
        }
    }
}
