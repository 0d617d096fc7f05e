/*
 * Code-behind for an order-list user control; the constructor only calls InitializeComponent, and
 * no further logic is attached in this class.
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


namespace TradeClient.UserInterface.CommonTrade
{
    /// <summary>
    /// IPRCancelOrderListControl.xaml 的交互逻辑
    /// </summary>
    public partial class IPRCancelOrderListControl : UserControl
    {
        /// <summary>
        /// The only work done here is building the XAML-defined content.
        /// </summary>
        public IPRCancelOrderListControl()
        {
            InitializeComponent();
        }
    }
}
