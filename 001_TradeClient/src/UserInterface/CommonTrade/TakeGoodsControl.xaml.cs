/*
 * A user control whose Add button opens TakeGoodsAppWindow as a modal dialog owned by the main
 * window. It hands the dialog the superWindow order page, which this class never sets.
 */
using System.Windows;
using System.Windows.Controls;
using TradeClient.DataCenter;
using TradeClient.Model;
using TradeClient.UserInterface.CustomViews;
using TradeClient.Utils;

namespace TradeClient.UserInterface.CommonTrade
{
    /// <summary>
    /// TakeGoodsControl.xaml 的交互逻辑
    /// </summary>
    public partial class TakeGoodsControl : UserControl
    {
        internal IPROrderPage superWindow;

        public TakeGoodsControl()
        {
            InitializeComponent();
        }

        private void Add_Click(object sender, RoutedEventArgs e)
        {
            UserInterface.InOutManager.TakeGoodsAppWindow takeGoodsAppControl = new UserInterface.InOutManager.TakeGoodsAppWindow(superWindow);
            takeGoodsAppControl.Owner = AppDataCenter.SharedInstance.MainWindow;
            // ShowDialog blocks this click handler until the window closes.
            takeGoodsAppControl.ShowDialog();
        }

    }
}
