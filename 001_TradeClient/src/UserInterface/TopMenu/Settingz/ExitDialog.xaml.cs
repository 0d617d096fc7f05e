/*
 * Exit confirmation dialog. Confirm ends the whole process at once with exit code 0 through
 * Environment.Exit, while Cancel closes only this dialog and leaves the application running.
 */
using TradeClient.UserInterface.CustomViews;
using System.Windows;

namespace TradeClient.UserInterface.TopMenu.Settingz
{
    /// <summary>
    /// ExitDialog.xaml 的交互逻辑
    /// </summary>
    public partial class ExitDialog : CBHeaderWindow
    {
        public ExitDialog()
        {
            InitializeComponent();
        }

        void ConfirmClick(object sender, RoutedEventArgs e)
        {
            System.Environment.Exit(0);
        }

        void CancelClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
