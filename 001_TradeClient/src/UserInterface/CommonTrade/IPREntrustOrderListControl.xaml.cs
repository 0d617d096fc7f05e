/*
 * Code-behind for an entrust-order list that passes context-menu clicks to whoever set
 * OnContexMenuItemClick, and sends a cancel request through the main window's order page when a
 * button raises Cancel_Click.
 */
using System.Windows.Controls;
using TradeClient.DataCenter;
using TradeClient.NetWork;
using System.Windows;
using TradeClient.Utils;
using TradeClient.Model;
using TradeClient.UserInterface.CustomViews;
using System.Windows.Threading;
using TradeClient.NetWork.IPRCommunication;
using PELVONOR.Utils;
using System.Timers;
using System.Windows.Controls.Primitives;
using System.Windows.Automation.Peers;


namespace TradeClient.UserInterface.CommonTrade
{
    /// <summary>
    /// IPREntrustOrderListControl.xaml 的交互逻辑
    /// </summary>
    public partial class IPREntrustOrderListControl : UserControl
    {
        /// <summary>
        /// Set by the host to receive context-menu clicks; while it is null, those clicks are
        /// ignored.
        /// </summary>
        public RoutedEventHandler OnContexMenuItemClick;

        public IPREntrustOrderListControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Passes the original sender and event args through unchanged, so the host can tell which
        /// menu item was clicked.
        /// </summary>
        private void ContexMenuItemClick(object sender, RoutedEventArgs e)
        {
            if (OnContexMenuItemClick != null)
            {
                OnContexMenuItemClick(sender, e);
            }
        }

        /// <summary>
        /// Acts only when the sender is a Button. The control passes no order data, so which order
        /// gets cancelled is decided by DoCancleOrderReq.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        { 
            if (sender is System.Windows.Controls.Button)
            {
                AppDataCenter.SharedInstance.MainWindow.OrderPage.DoCancleOrderReq();


            }
        }




    }
}
