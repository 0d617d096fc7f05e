/*
 * A single-message notice window with no result. The confirm button, the close button and Enter
 * all just close it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Globalization;

namespace TradeClient.UserInterface.CustomViews
{
    /// <summary>
    /// MessageDialog.xaml 的交互逻辑
    /// </summary>
    public partial class MessageDialog : CBHeaderWindow
    {
        private string msg;
        public MessageDialog()
        {
            InitializeComponent();
            // Only the parameterless constructor centers the window on its owner. The content
            // constructor keeps the startup location set in XAML.
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }

        public MessageDialog(string content)
        {
            InitializeComponent();
            msg = content;
            // The text is assigned on load rather than here. The Loaded handler is attached only
            // by this constructor, so the parameterless form never sets WarnContentLabel from
            // code.
            this.Loaded += new RoutedEventHandler(MessageDialog_Loaded);
        }

        private void MessageDialog_Loaded(object sender, RoutedEventArgs e)
        {
            WarnContentLabel.Text = msg;
            // Forces a layout pass right after the text changes, so sizes reflect the new content
            // at once.
            this.UpdateLayout();
        }
        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void WinCloseBtnClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ConfirmClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }


        /// <summary>
        /// Measures candidate with the TextBlock's own font family, style, weight, stretch and
        /// size. When ActualWidth is a number, it caps the wrapping width there, so the returned
        /// height grows with the number of wrapped lines.
        /// </summary>
        private Size CalcFitSizeOfTextBlockWithString(TextBlock tb, string candidate)
        {
            FormattedText txt = new FormattedText(candidate,

                CultureInfo.CurrentUICulture,
                FlowDirection.LeftToRight,
                new Typeface(tb.FontFamily, tb.FontStyle, tb.FontWeight, tb.FontStretch),
                tb.FontSize,
                Brushes.Black);

            if (!double.IsNaN(tb.ActualWidth))
            {
                txt.MaxTextWidth = tb.ActualWidth;
            }

            return new Size(txt.Width, txt.Height);
        }




        /// <summary>
        /// Enter closes the dialog the same way the confirm button does.
        /// </summary>
        private void CBHeaderWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                this.Close();
            }
        }
    }
}
