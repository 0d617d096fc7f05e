/*
 * Holds the positions list: the owner calls UpdateEntrustQuantity to redraw rows after their
 * values change, and a double click on a position makes that position's ware the main window's
 * current ware and updates the bottom section and the time-span button for it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using TradeClient.DataCenter;
using TradeClient.Model;
using TradeClient.Controllers;
using TradeClient.Utils;
using System.Windows.Threading;
using LitJson;
using TradeClient.UserInterface.CommonTrade;
using TradeClient.UserInterface.SelectFunction;
using System.Diagnostics.Contracts;



namespace TradeClient.UserInterface.CommonTrade
{
    /// <summary>
    /// IPROpenOrderListControl.xaml 的交互逻辑
    /// </summary>
    public partial class IPROpenOrderListControl : UserControl
    {

        public IPROpenOrderListControl()
        {
            InitializeComponent();
        }

        #region 更新持仓单数据

        //20150623 刷新持仓单显示
        internal void UpdateEntrustQuantity()
        {
            // Refresh redraws the existing items from their current values; it is skipped when the
            // list is empty.
            if (PositionOrderList.HasItems)
            {
                PositionOrderList.Items.Refresh();
            }
        }
        #endregion

        #region 双击切换当前商品
        private void PositionOrderList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double click with no selected position does nothing.
            CPositionModel currentModel = this.PositionOrderList.SelectedItem as CPositionModel;
            if (currentModel != null)
            {
                //切换currentWare
                CoreWareModel currentWare = AppDataCenter.SharedInstance.GetWareModelWithWareId(currentModel.M_cWareID);
                AppDataCenter.SharedInstance.MainWindow.CurrentWare = currentWare;
                //切换当前底部报价内容区域
                AppDataCenter.SharedInstance.MainWindow.IsDownSectionDown = true;
                AppDataCenter.SharedInstance.MainWindow.GetAndSetSelectedTimeSpanButton(currentModel.M_cWareID);
            }
        }
        #endregion
    }
}
