/*
 * A confirm dialog with title and content text. Callers read IsConfirm after it closes: the
 * confirm button or Enter sets it to true, and either cancel control sets it to false.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using TradeClient.Utils;
using PELVONOR;
using TradeClient.DataCenter;
using System.Security.Policy;
namespace TradeClient.UserInterface.CustomViews
{
    /// <summary>
    /// MessageDialog.xaml 的交互逻辑
    /// </summary>
    public partial class MessageBoxWindow : Window
    {
       /// <summary>
       /// Defaults to false, so closing the window any other way reads as not confirmed.
       /// </summary>
       bool isConfirm;
       public MessageBoxWindow()
        {
            InitializeComponent();

        }

       public MessageBoxWindow(string content,string title)
       {
           InitializeComponent();
           WarnContentLabel.Text = content;
           titleContent.Text = title;
           // Only this constructor wires the cancel controls, through the Loaded handler. A window
           // built with the parameterless constructor gets no cancel handlers from this code.
           this.Loaded += new RoutedEventHandler(MessageDialog_Loaded);
       }

       private void MessageDialog_Loaded(object sender, RoutedEventArgs e)
       {
           // Cancel and CancelButton are two separate controls that share the same outcome.
           this.Cancel.Click += (s, args) =>
               {
                   CancelHandler();
               };
           CancelButton.Click += (s, args) =>
               {
                   CancelHandler();
               };
       }

        public bool IsConfirm
        {
            get { return isConfirm; }
        }

        private void CancelHandler()
        {
            this.isConfirm = false;
            this.Close();
        }

        private void ConfirmClick(object sender, RoutedEventArgs e)
        {
            this.isConfirm = true;
            this.Close();
        }




        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter behaves like the confirm button. Other keys are ignored.
            if (e.Key == Key.Return)
            {
                this.isConfirm = true;
                this.Close();
            }
        }
    }
}
