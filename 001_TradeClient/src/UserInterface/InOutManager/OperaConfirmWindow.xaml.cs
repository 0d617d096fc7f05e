/*
 * Confirmation dialog that shows an operation type and value in two labels. OK raises
 * onConfirmEventHandler and then closes the dialog. Cancel closes it without raising the event.
 * Callers must subscribe before the user clicks OK.
 */
using System.Windows;
using System.Windows.Controls;
using TradeClient.UserInterface.CustomViews;

namespace TradeClient.UserInterface.InOutManager
{
    /// <summary>
    /// OperaConfirmWindow.xaml 的交互逻辑
    /// </summary>
    public partial class OperaConfirmWindow : CBHeaderWindow
    {
        public event RoutedEventHandler onConfirmEventHandler;

        public OperaConfirmWindow()
        {
            InitializeComponent();            
        }


        /// <summary>
        /// Only this constructor fills the labels; the parameterless one leaves them as defined in
        /// XAML.
        /// </summary>
        public OperaConfirmWindow(string typeText, string value)
        {
            InitializeComponent();          
           
            this.operaTypeText.Content = typeText;
            this.operaValueText.Content = value;       
        }

        #region Event Handler

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            if (onConfirmEventHandler != null)
            {
                // Subscribers receive the OK button as the sender, not the window.
                onConfirmEventHandler(sender,e);
            }

            this.Close();
        }

        #endregion
    }
}
