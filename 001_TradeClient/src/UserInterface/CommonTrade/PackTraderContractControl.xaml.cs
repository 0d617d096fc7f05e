/*
 * A user control whose button opens AddTraderContractWindow as a modal dialog owned by the main
 * window. It passes itself to the dialog, which can then reach this control; superWindow is never
 * set in this class.
 */
using System.Windows;
using System.Windows.Controls;
using TradeClient.DataCenter;
using TradeClient.Model;
using TradeClient.Utils;

namespace TradeClient.UserInterface.CommonTrade
{
    /// <summary>
    /// PackTraderContractControl.xaml 的交互逻辑
    /// </summary>
    public partial class PackTraderContractControl : UserControl
    {
        internal IPROrderPage superWindow;

        public PackTraderContractControl()
        {
            InitializeComponent();
        }

        private void AddTraderContract_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the dialog closes.
            new AddTraderContractWindow(this) { Owner = AppDataCenter.SharedInstance.MainWindow }.ShowDialog();
        }
      
    }
}
