/*
 * Exit choice dialog. On Confirm, the hidden option closes the dialog and minimizes the main
 * window, and any other choice kills the current process.
 */
namespace TradeClient.UserInterface.TopMenu.Settingz
{
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using TradeClient.DataCenter;
    using TradeClient.UserInterface.CustomViews;

    /// <summary>
    /// PELVONORSafeExitWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PELVONORSafeExitWindow : CBHeaderWindow
    {
        public PELVONORSafeExitWindow()
        {
            this.InitializeComponent();
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void ConfirmClick(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so reading .Value needs the radio's state to be set.
            if (this.HiddenRadio.IsChecked.Value)
            {
                this.Close();
                AppDataCenter.SharedInstance.MainWindow.WindowState = WindowState.Minimized;
            }
            else
            {
                // Kill ends the process immediately, without the closing events or exit code of a
                // normal shutdown.
                Process.GetCurrentProcess().Kill();
            }
        }
    }
}
