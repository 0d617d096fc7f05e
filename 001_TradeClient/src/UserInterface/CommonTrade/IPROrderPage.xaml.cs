/*
 * Drives a trading page whose tab buttons switch between today's entrusted orders, deals,
 * positions, cancelled orders, contracts and pickup orders, and which also manages pre-orders
 * stored in a local XML file. A tab click hides every grid, shows one, starts the busy indicator
 * and sends that tab's query. The internal Handle methods take the query results, fill the grid,
 * update the page labels and clear the busy indicator. Pre-orders are loaded from the file into a
 * grid-bound list, edited in the kept XmlDocument and saved back. Sending a batch records the sent
 * orders, and each send result is matched to them in send order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using TradeClient.Controllers;
using TradeClient.DataCenter;
using TradeClient.Model;
using TradeClient.NetWork;
using IPRCommunication = TradeClient.NetWork.IPRCommunication;
using TradeClient.UserInterface.CustomViews;
using TradeClient.Utils;
using System.Xml;
using DRAROVEX.CustomControl;

namespace TradeClient.UserInterface.CommonTrade
{
    /// <summary>
    /// IPROrderPage.xaml 的交互逻辑
    /// </summary>
    public partial class IPROrderPage : Page
    {

        #region data member

        /// <summary>
        /// One-based page number for the pickup-order query; more_Click increments it and the
        /// server's reply to SelectTakeGoods overwrites it.
        /// </summary>
        private int DefultIdx = 1;
        /// <summary>
        /// Page size shared by the entrust, deal and pickup pagers; the pickup reply can overwrite
        /// it, which then also changes the offsets and page counts of the other two.
        /// </summary>
        private int DefultSize = 100;

        //成交
        private List<OpenOrderResult> openOrderList = null;

        //委托
        private List<EntrustOrderResult> entrustList = null;

        /// <summary>
        /// 当前按钮
        /// </summary>
        private CBMarkButton markedBtn = null;

        /// <summary>
        ///委托单默认页码位置
        /// </summary>       
        private int DefultIdx_Entrust = 0;

        /// <summary>
        /// 成交单默认页码位置
        /// </summary>       
        private int DefultIdx_OpenOrder = 0;

        /// <summary>
        /// 合约列表
        /// </summary>
        internal List<WarePickup> traderContract=new List<WarePickup>();

        /// <summary>
        ///提货单列表
        /// </summary>
        internal List<WarePickup> takeGoodsList = new List<WarePickup>();

        /// <summary>
        /// 持仓列表
        /// </summary>
        internal List<CPositionModel> positionList;
        #endregion


        #region property

        /// <summary>
        /// Backing value for CurrentSelectedPrice; every assignment goes through the setter so
        /// orderCtrl is kept in step.
        /// </summary>
        private double currentSelectedPrice;
        /// <summary>
        /// Setting the price stores it and pushes it into orderCtrl at once, so the field and the
        /// order control never disagree.
        /// </summary>
        internal double CurrentSelectedPrice 
        { 
            get
            { 
                return this.currentSelectedPrice; 
            }
            set
            {
                this.currentSelectedPrice = value;
                this.orderCtrl.SetCurrentSelectPrice(this.currentSelectedPrice);
            }
        }

        /// <summary>
        /// Backing value for CurrentSelectedNum; written only through the setter below.
        /// </summary>
        private int currentSelectedNum;
        /// <summary>
        /// Setting the quantity stores it and forwards it to orderCtrl.SetCurrentSelectNum, the
        /// same way as the price.
        /// </summary>
        internal int CurrentSelectedNum 
        {
            get { return this.currentSelectedNum; }
            set { 
                this.currentSelectedNum = value;
                this.orderCtrl.SetCurrentSelectNum(this.currentSelectedNum);
            }
        }

        #endregion

        /// <summary>
        /// The file of the trader logged in, for the day it is read or written on, as the order
        /// control saves pre-orders.
        /// </summary>
        private string PRE_ORDER_LOCAL_PATH { get { return IPRConfig.PRE_ORDER_LOCAL_FLODER + AppDataCenter.SharedInstance.TraderId + IPRConfig.PRE_ORDER_LOCAL_PATH_END; } }
        /// <summary>
        /// Pre-orders read from the file; it is the ItemsSource of PreOrderDataGrid, so LoadXml
        /// clears and refills this same instance instead of replacing it.
        /// </summary>
        private List<PreOrder> preOrderList = new List<PreOrder>();
        /// <summary>
        /// Pre-orders sent in the current batch, in send order; HandlerPreOrder matches each result
        /// to the entry at tempCount.
        /// </summary>
        private List<PreOrder> tempPreList = new List<PreOrder>();
        /// <summary>
        /// XML loaded by LoadXml and kept so delete and send results can edit it and save it back
        /// to PRE_ORDER_LOCAL_PATH.
        /// </summary>
        private XmlDocument doc;
        /// <summary>
        /// Number of send results handled so far in the current batch; when it equals
        /// tempPreList.Count the batch is finished.
        /// </summary>
        private int tempCount;

        #region function
        /// <summary>
        /// Wiring is deferred to the Loaded event so the named child controls exist before they are
        /// used.
        /// </summary>
        public IPROrderPage()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(IPROrderPage_Loaded);
        }

        /// <summary>
        /// Opens on the positions tab by default, hooks cancel actions onto the entrust grid, and
        /// gives three child controls a reference back to this page.
        /// </summary>
        private void IPROrderPage_Loaded(object sender, RoutedEventArgs e)
        {
            // Passing the positions button as sender selects that tab exactly as a user click
            // would, including its query.
            this.order_data_Click(this.position_order_button, null);
            this.entrust_order_datagrid.OnContexMenuItemClick = new RoutedEventHandler(this.CancelOrderCtxButtonClick);
            this.entrust_order_datagrid.MouseDoubleClick += new MouseButtonEventHandler(this.Entrust_order_datagrid_MouseDoubleClick);
            this.pack_trader_contract_datagrid.superWindow = this;
            this.takeGoodsControl_datagrid.superWindow = this;
            this.quotCtrl.superWindow = this;
            // Binds the grid to preOrderList once; later loads refresh the grid instead of
            // rebinding.
            this.PreOrderDataGrid.ItemsSource = preOrderList;
        }

        /// <summary>
        /// The entrust grid's context-menu item and a double-click on it both lead to the same
        /// cancel request.
        /// </summary>
        private void CancelOrderCtxButtonClick(object sender, RoutedEventArgs e)
        {
            this.DoCancleOrderReq();
        }

        private void Entrust_order_datagrid_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            this.DoCancleOrderReq();
        }

        /// <summary>
        /// 撤单请求
        /// </summary>
        internal void DoCancleOrderReq()
        {
            // The confirmation is asked first, so it appears even with no row selected; the
            // request is sent only when the user confirms and a row is selected.
            if (IPRApp.SharedInstance.ShowConfirm("确定撤单?", "提示") && this.entrust_order_datagrid.EntrustOrderList.SelectedIndex != -1 && this.entrust_order_datagrid.EntrustOrderList.SelectedItem != null)
            {
                EntrustOrderResult order = this.entrust_order_datagrid.EntrustOrderList.SelectedItem as EntrustOrderResult;

                // Builds the cancel request from the selected order: same date, serial number,
                // ware and price, with 'C' in m_cBuyOrSal and only the unfilled quantity.
                IPRCommunication.TC_ORDER_REQ req = new IPRCommunication.TC_ORDER_REQ()
                {
                    m_Head = new IPRCommunication.HEAD()
                    {
                        m_nFlag = 0,
                        m_nType = 0,
                        m_nLen = 0,
                    },
                    m_nTraderID = (uint)AppDataCenter.SharedInstance.TraderId,
                    m_nDate = order.m_nDate,
                    m_nSerialNo = order.M_nSerialNo,
                    m_cWare = order.M_cWareID.CopyToCharArray(0, 12),
                    m_nPrice = order.M_nPrice,
                    m_nProfitPrice = 0,
                    m_nLossPrice = 0,
                    m_nFloatPrice = 0,
                    m_cOpenOrFlat = order.m_cOpenOrFlat,
                    m_cBuyOrSal = 'C',
                    m_nOrderType = 0, // 0=委托 ，2=止损
                    m_nQuotity = order.M_nQuotity - order.M_nContNum // 委托数量
                };

                // The second argument is false here, while pre-order sends pass true.
                CoreOrderControl.GetInstance.DoOrder(req, false);
            }
        }

        /// <summary>
        /// 订单按钮单击事件
        /// </summary>
        internal void order_data_Click(object sender, RoutedEventArgs e)
        {
            // A null or non-CBMarkButton sender does nothing, so callers that pass a null
            // markedBtn get no refresh.
            if (sender != null && sender is CBMarkButton)
            {
                // Remembered so UpdateButton_Click and ShowsOrderResultMessage can re-run this
                // tab's query later.
                this.markedBtn = sender as CBMarkButton;

                // All six tab buttons are unmarked and all grids hidden first; then only the
                // clicked tab is marked and shown.
                this.entrust_order_button.Marked = false;
                this.deal_order_button.Marked = false;
                this.position_order_button.Marked = false;
                this.cancel_order_button.Marked = false;
                this.TakeGoods_button.Marked = false;
                this.pack_trader_contract_button.Marked = false;

                this.entrust_order_grid.Visibility = Visibility.Hidden;
                this.entrust_order_datagrid.Visibility = Visibility.Hidden;

                this.deal_order_grid.Visibility = Visibility.Hidden;
                this.deal_order_datagrid.Visibility = Visibility.Hidden;

                this.position_order_datagrid.Visibility = Visibility.Hidden;
                this.cancel_order_datagrid.Visibility = Visibility.Hidden;
                this.pack_trader_contract_datagrid.Visibility = Visibility.Hidden;

                this.takeGoodsControl_datagrid.Visibility = Visibility.Hidden;
                this.takeGoodsControl_Grid.Visibility = Visibility.Hidden;

                this.markedBtn.Marked = true;

                // The busy indicator is started only if it is not already running; the matching
                // result handler clears it.
                if (!this.busyCtrl.IsBusy)
                {
                    IPRUtil.RequestWaitLoading(this.busyCtrl, "正在加载...");
                }

                if (this.markedBtn.Equals(this.entrust_order_button))
                {
                    this.entrust_order_datagrid.Visibility = Visibility.Visible;
                    this.entrust_order_grid.Visibility = Visibility.Visible;
                    // The entrust and deal tabs restart at offset 0, so every tab click shows the
                    // first page again.
                    this.DefultIdx_Entrust = 0;
                    this.SelectEntrustByPage();
                }
                else if (this.markedBtn.Equals(this.deal_order_button))
                {
                    this.deal_order_datagrid.Visibility = Visibility.Visible;
                    this.deal_order_grid.Visibility = Visibility.Visible;
                    this.DefultIdx_OpenOrder = 0;
                    this.SelectOpenOrderByPage();
                }
                else if (this.markedBtn.Equals(this.position_order_button))
                {
                    this.position_order_datagrid.Visibility = Visibility.Visible;
                    // Positions and cancelled orders are not paged; their results arrive through
                    // HandlePositionOrderList and HandleCancelOrderList.
                    CoreOrderControl.GetInstance.SelectPositionOrderByTraderId(AppDataCenter.SharedInstance.TraderId);
                }
                else if (this.markedBtn.Equals(this.cancel_order_button))
                {
                    this.cancel_order_datagrid.Visibility = Visibility.Visible;
                    CoreOrderControl.GetInstance.SelectCancelOrderByTraderId(AppDataCenter.SharedInstance.TraderId);
                }
                else if (this.markedBtn.Equals(this.pack_trader_contract_button))
                {
                    this.pack_trader_contract_datagrid.Visibility = Visibility.Visible;
                    this.SelectPackTraderContract();
                }
                else if (this.markedBtn.Equals(this.TakeGoods_button))
                {
                    this.takeGoodsControl_Grid.Visibility = Visibility.Visible;
                    this.takeGoodsControl_datagrid.Visibility = Visibility.Visible;
                    // The pickup tab restarts at page 1, since that pager counts pages from 1
                    // instead of using an offset.
                    this.DefultIdx = 1;
                    this.SelectTakeGoods();
                }
            }
        }

        /// <summary>
        /// Refresh re-runs the query of the current tab; it does nothing before any tab has been
        /// chosen.
        /// </summary>
        private void UpdateButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.markedBtn != null)
            {
                this.order_data_Click(this.markedBtn, null);
            }
        }

        /// <summary>
        /// The button Tag must hold an integer string: 1 entrust buy, 2 entrust sell, 3 market buy,
        /// 4 market sell. Any other value leaves all four unmarked and the type unchanged.
        /// </summary>
        private void DoOrderTypeButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender is CBMarkButton)
            {
                this.entrust_buy.Marked = false;
                this.entrust_sell.Marked = false;
                this.market_buy.Marked = false;
                this.market_sell.Marked = false;
                switch (int.Parse((sender as CBMarkButton).Tag.ToString()))
                {
                    case 1:
                        {
                            this.orderCtrl.CurrentType = IPROrderControl.DoOrderType.EntrustBuy;
                            this.entrust_buy.Marked = true;
                            break;
                        }
                    case 2:
                        {
                            this.orderCtrl.CurrentType = IPROrderControl.DoOrderType.EntrustSale;
                            this.entrust_sell.Marked = true;
                            break;
                        }
                    case 3:
                        {
                            this.orderCtrl.CurrentType = IPROrderControl.DoOrderType.MarketBuy;
                            this.market_buy.Marked = true;
                            break;
                        }
                    case 4:
                        {
                            this.orderCtrl.CurrentType = IPROrderControl.DoOrderType.MarketSale;
                            this.market_sell.Marked = true;
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Sets the order type from code, updating the name label and orderCtrl, with all work done
        /// inside IPRUtil.DoActionInUIThread.
        /// </summary>
        internal void HandInvokeDoOrderTypeButton(IPROrderControl.DoOrderType type)
        {
            IPRUtil.DoActionInUIThread(() =>
            {
                // The label's Tag keeps the numeric value of the type that was chosen.
                this.CurrentDoOrderNameLabel.Tag = (int)type;
                switch (type)
                {
                    case IPROrderControl.DoOrderType.EntrustBuy:
                        {
                            this.CurrentDoOrderNameLabel.Content = "委托买入";
                            this.CurrentDoOrderNameLabel.Foreground = Brushes.Red;
                            break;
                        }
                    case IPROrderControl.DoOrderType.EntrustSale:
                        {
                            this.CurrentDoOrderNameLabel.Content = "委托卖出";
                            this.CurrentDoOrderNameLabel.Foreground = Brushes.Blue;
                            break;
                        }
                    case IPROrderControl.DoOrderType.MarketBuy:
                        {
                            this.CurrentDoOrderNameLabel.Content = "市价买入";
                            this.CurrentDoOrderNameLabel.Foreground = Brushes.Red;
                            break;
                        }
                    case IPROrderControl.DoOrderType.MarketSale:
                        {
                            this.CurrentDoOrderNameLabel.Content = "市价卖出";
                            this.CurrentDoOrderNameLabel.Foreground = Brushes.Blue;
                            break;
                        }
                    case IPROrderControl.DoOrderType.PreOrder:
                        {
                            this.CurrentDoOrderNameLabel.Content = "预埋单";
                            this.CurrentDoOrderNameLabel.Foreground = Brushes.Green;
                            break;

                        }
                    default:
                        break;
                }
                // Assigning an unchanged type would not be a new value, so UpdateOrderTypeUI is
                // called directly in that case instead.
                if (this.orderCtrl.CurrentType != type)
                {
                    this.orderCtrl.CurrentType = type;
                }
                else
                {
                    this.orderCtrl.UpdateOrderTypeUI();
                }
                // Once the type is set, price limit, current ware and order arguments are
                // refreshed in this order.
                this.orderCtrl.SetPriceLimit();
                this.orderCtrl.UpdateCurrentWare();
                this.orderCtrl.SetDoOrderArgs();
            });
            
        }

        /// <summary>
        /// Each label's Tag, 1 to 4, opens a different child of MainWindow.MyStackPanel: 1 opens
        /// index 2, 2 opens 1, 3 opens 4, 4 opens 3. A non-numeric Tag makes int.Parse throw.
        /// </summary>
        private void Label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Label)
            {
                Label lb = sender as Label;
                switch (int.Parse(lb.Tag.ToString()))
                {
                    case 1:
                        {
                            lb.BorderBrush = Brushes.Blue;
                            lb.BorderThickness = new Thickness(1);
                            // The cast with as gives null if that child is not a StackPanel, and
                            // the null is passed on.
                            AppDataCenter.SharedInstance.MainWindow.HandlerLeftStackPanel(AppDataCenter.SharedInstance.MainWindow.MyStackPanel.Children[2] as StackPanel);
                        }
                        break;
                    case 2:
                        {
                            lb.BorderBrush = Brushes.Red;
                            lb.BorderThickness = new Thickness(1);
                            AppDataCenter.SharedInstance.MainWindow.HandlerLeftStackPanel(AppDataCenter.SharedInstance.MainWindow.MyStackPanel.Children[1] as StackPanel);
                        }
                        break;
                    case 3:
                        {
                            lb.BorderBrush = Brushes.Blue;
                            lb.BorderThickness = new Thickness(1);
                            AppDataCenter.SharedInstance.MainWindow.HandlerLeftStackPanel(AppDataCenter.SharedInstance.MainWindow.MyStackPanel.Children[4] as StackPanel);
                        }
                        break;
                    case 4:
                        {
                            lb.BorderBrush = Brushes.Red;
                            lb.BorderThickness = new Thickness(1);
                            AppDataCenter.SharedInstance.MainWindow.HandlerLeftStackPanel(AppDataCenter.SharedInstance.MainWindow.MyStackPanel.Children[3] as StackPanel);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Leaving a label removes the border set by enter or click.
        /// </summary>
        private void Label_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is Label)
            {
                (sender as Label).BorderBrush = null;
                (sender as Label).BorderThickness = new Thickness(0);
            }
        }

        /// <summary>
        /// On hover, labels 1 and 3 get a red border and 2 and 4 a blue one; a click on the same
        /// label switches the colour.
        /// </summary>
        private void Label_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is Label)
            {
                Label lb = sender as Label;
                switch (int.Parse(lb.Tag.ToString()))
                {
                    case 1:
                    case 3:
                        {
                            lb.BorderBrush = Brushes.Red;
                            lb.BorderThickness = new Thickness(1);
                        }
                        break;
                    case 2:
                    case 4:
                        {
                            lb.BorderBrush = Brushes.Blue;
                            lb.BorderThickness = new Thickness(1);
                        }
                        break;
                }
            }
        }

        #region 委托单
        /// <summary>
        /// Requests one page of today's entrusted orders; DefultIdx_Entrust is a row offset, e.g.
        /// 200 with size 100 is page 3.
        /// </summary>
        private void SelectEntrustByPage()
        {
            CoreOrderControl.GetInstance.SelectEntrustOfTodayByTraderId(AppDataCenter.SharedInstance.TraderId, DefultIdx_Entrust, (uint)DefultSize);
        }

        /// <summary>
        /// 委托单查询结果处理
        /// </summary>
        internal void HandleEntrustOrderList(List<EntrustOrderResult> entrustList,int total,int offset)
        {
            // The result is applied inside IPRUtil.DoActionInUIThread, and the busy indicator is
            // cleared first, even for an empty result.
            IPRUtil.DoActionInUIThread(() =>
            {
                IPRUtil.HandlerResultWaitLoading(this.busyCtrl);
                this.entrustList = entrustList;
                this.entrust_order_datagrid.EntrustOrderList.ItemsSource = this.entrustList;
                this.entrust_order_datagrid.EntrustOrderList.Items.Refresh();
                // The page label comes from the offset, e.g. offset 200 with size 100 shows page
                // 3.
                this.pageIndexEntrustLabel.Content = offset / DefultSize + 1;
                // Rounds the page count up: total 250 with size 100 is 2 with remainder 50, so 3
                // pages; total 200 is 2; total 0 is 0.
                int count = total % DefultSize > 0 ? total / DefultSize + 1 : total / DefultSize;
                this.totalCountEntrustLabel.Content = string.Format("{0}", count);
            });
        }

        /// <summary>
        /// Reads the labels the result handler wrote; on page 3 of 3 it alerts instead of querying.
        /// With 0 pages, page 1 is already treated as the last.
        /// </summary>
        private void Entrust_more_Click(object sender, RoutedEventArgs e)
        {
            if (int.Parse(this.pageIndexEntrustLabel.Content.ToString()) + 1 > int.Parse(this.totalCountEntrustLabel.Content.ToString()))
            {
                IPRApp.SharedInstance.ShowAlert("已到末页");
                return;
            }
            else
            {
                // Moves to the next page by adding one page size to the row offset.
                DefultIdx_Entrust += DefultSize;
                SelectEntrustByPage();
            }
        }
        #endregion

        #region 成交单

        /// <summary>
        /// Requests one page of today's deals, using the offset DefultIdx_OpenOrder and the shared
        /// page size.
        /// </summary>
        private void SelectOpenOrderByPage()
        {
            CoreOrderControl.GetInstance.SelectOpenOrderOfTodayByTraderId(AppDataCenter.SharedInstance.TraderId, DefultIdx_OpenOrder, (uint)DefultSize);
        }

        /// <summary>
        /// 成交单查询结果处理
        /// </summary>
        internal void HandleOpenOrderListByPage(List<OpenOrderResult> openOrderList, int total, int offset)
        {
            IPRUtil.DoActionInUIThread(() =>
            {
                IPRUtil.HandlerResultWaitLoading(this.busyCtrl);
                // A null or empty result keeps the previous list in the grid, while the page
                // labels are still updated from offset and total.
                if (openOrderList != null  && openOrderList.Count > 0)
                {
                    this.openOrderList = openOrderList;
                }
                this.deal_order_datagrid.OpenOrderList.ItemsSource = this.openOrderList;
                this.deal_order_datagrid.OpenOrderList.Items.Refresh();
                this.pageIndexOpenLabel.Content = offset / DefultSize + 1;
                // Same round-up as for entrusted orders, e.g. total 101 with size 100 gives 2
                // pages.
                int count = total % DefultSize > 0 ? total / DefultSize + 1 : total / DefultSize;
                this.totalCountOpenLabel.Content = string.Format("{0}", count);
            });
        }

        /// <summary>
        /// Same last-page check as Entrust_more_Click, applied to the deal labels.
        /// </summary>
        private void Open_more_Click(object sender, RoutedEventArgs e)
        {
            if (int.Parse(this.pageIndexOpenLabel.Content.ToString()) + 1 > int.Parse(this.totalCountOpenLabel.Content.ToString()))
            {
                IPRApp.SharedInstance.ShowAlert("已到末页");
                return;
            }
            else
            {
                // Advances the deal offset by one page size, e.g. 0 to 100.
                DefultIdx_OpenOrder += DefultSize;
                SelectOpenOrderByPage();
            }
        }
        #endregion

        #region 持仓查询结果处理
        /// <summary>
        /// Stores the positions in positionList and shows them; this grid is not paged.
        /// </summary>
        internal void HandlePositionOrderList(List<CPositionModel> positionList)
        {
            IPRUtil.DoActionInUIThread(() =>
            {
                IPRUtil.HandlerResultWaitLoading(this.busyCtrl);
                this.positionList = positionList;
                this.position_order_datagrid.PositionOrderList.ItemsSource = positionList;
                this.position_order_datagrid.PositionOrderList.Items.Refresh();
            });   
        }
        #endregion

        #region 查询撤单结果处理
        /// <summary>
        /// Shows cancelled orders; the list is not kept in a field.
        /// </summary>
        internal void HandleCancelOrderList(List<CancelOrderModel> list)
        {
            IPRUtil.DoActionInUIThread(() =>
            {
                IPRUtil.HandlerResultWaitLoading(this.busyCtrl);
                this.cancel_order_datagrid.CancelOrderList.ItemsSource = list;
                this.cancel_order_datagrid.CancelOrderList.Items.Refresh();
            });
        }
        #endregion

        #region 合约查询
        /// <summary>
        /// Queries contracts for the logged-in trader, with no paging, and fills the contract grid
        /// from the JSON reply.
        /// </summary>
        internal void SelectPackTraderContract()
        {
            
            ChartCondition condition = new ChartCondition()
            {
                Deal_num = AppDataCenter.SharedInstance.TraderId
            };

            // Starts the busy indicator only if it is not running, since order_data_Click may
            // already have started it.
            if (!this.busyCtrl.IsBusy)
            {
                IPRUtil.RequestWaitLoading(this.busyCtrl, "正在加载...");
            }

            DBServiceControl control = new DBServiceControl()
            {
                resultSelectPackTraderContractHandler = new ResultJsonStringHandler(delegate(string jsonString)
                {
                    // The busy indicator is cleared before the success check, so a failed reply
                    // also stops it and leaves the old rows shown.
                    IPRUtil.HandlerResultWaitLoading(this.busyCtrl);
                    if (jsonString.IsJsonStringSuccess())
                    {
                        // The grid source is cleared before the new list is deserialized and
                        // attached.
                        this.pack_trader_contract_datagrid.PackTraderContractList.ItemsSource = null;
                        // The reply replaces traderContract; an empty list is passed as the
                        // default argument of JsonToObject.
                        this.traderContract = jsonString.JsonToObject<List<WarePickup>>(new List<WarePickup>());
                        this.pack_trader_contract_datagrid.PackTraderContractList.ItemsSource = this.traderContract;
                        this.pack_trader_contract_datagrid.PackTraderContractList.Items.Refresh();
                    }
                })
            };

            // The condition is sent under the key issueOrPriorQuery, with the service chosen by
            // the TradeType value.
            var dict = new Dictionary<string, object>() { { "issueOrPriorQuery", condition } };
            control.AllHttpRequest(dict, (byte)TradeType.SelectWarePickComContractService); //合约查询
            
        }
        #endregion

        #region 提货单查询
        /// <summary>
        /// Queries one page of pickup orders with the one-based DefultIdx and the shared
        /// DefultSize, then fills the grid from the reply's Page and Wpus parts.
        /// </summary>
        internal void SelectTakeGoods()
        {
            ChartCondition condition = new ChartCondition()
            {
                Deal_num = AppDataCenter.SharedInstance.TraderId,
                PageIndex = this.DefultIdx,
                PageSize = this.DefultSize
            };

            if (!this.busyCtrl.IsBusy)
            {
                IPRUtil.RequestWaitLoading(this.busyCtrl, "正在加载...");
            }

            DBServiceControl control = new DBServiceControl()
            {
                resultSelectWarePickupHandler = new ResultJsonStringHandler(delegate(string jsonString)
                {
                    IPRUtil.HandlerResultWaitLoading(this.busyCtrl);
                    if (jsonString.IsJsonStringSuccess())
                    {
                        MyJsonData jd = MyJsonMapper.ToObject(jsonString);
                        var page = ((MyJsonData)jd["Page"]).ToJson().JsonToObject<PageInfo>(new PageInfo());
                        // Page index and size come back from the server and overwrite the local
                        // values; the new size also affects the entrust and deal pagers.
                        this.DefultIdx = page.PageIndex;
                        this.DefultSize = page.PageSize;
                        this.pageIndexLabel.Content = page.PageIndex.ToString();
                        int total = page.TotalCount;
                        // Page count rounds up, e.g. TotalCount 150 with size 100 gives 2 pages.
                        int count = total % DefultSize > 0 ? total / DefultSize + 1 : total / DefultSize;
                        this.totalCountLabel.Content = string.Format("{0}", count);
                        // If the Wpus part fails to convert, the error is swallowed and the
                        // previous takeGoodsList stays in the grid, while the page labels already
                        // show the new reply.
                        try
                        {
                            this.takeGoodsList = ((MyJsonData)jd["Wpus"]).ToJson().JsonToObject<List<WarePickup>>(new List<WarePickup>());
                        }
                        catch
                        {
                        }
                        this.takeGoodsControl_datagrid.TakeGoodsList.ItemsSource = this.takeGoodsList;
                        this.takeGoodsControl_datagrid.TakeGoodsList.Items.Refresh();
                    }
                })
            };

            // Unlike the contract query, this condition is sent under the key condition and uses a
            // DBServiceControlSwitch value.
            var dict = new Dictionary<string, object>() { { "condition", condition } };
            control.AllHttpRequest(dict, DBServiceControlSwitch.SelectWarePickup); //提货单查询
        }

        /// <summary>
        /// Uses the same last-page check as the other pagers, but steps the one-based page number
        /// by 1 instead of adding a page size.
        /// </summary>
        private void more_Click(object sender, RoutedEventArgs e)
        {
            if (int.Parse(this.pageIndexLabel.Content.ToString()) + 1 > int.Parse(this.totalCountLabel.Content.ToString()))
            {
                IPRApp.SharedInstance.ShowAlert("已到末页");
                return;
            }
            else
            {
                this.DefultIdx++;
                this.SelectTakeGoods();
            }
        }
        #endregion

        /// <summary>
        /// 显示下单结果
        /// </summary>
        internal void ShowsOrderResultMessage(string titleTxt, string msgTxt)
        {
            // After an order result, the current tab is queried again, the confirm window is
            // closed, the message is shown, and money is requested again, in that order.
            this.order_data_Click(this.markedBtn, null);

            this.orderCtrl.CloseConfirmWindow();

            IPROrderResultWindow.ShowMessageBox(titleTxt, msgTxt);

            // Asks for the trader's money again; null is passed as the second argument.
            CoreMoneyControl.GetInstance.SelectMoneyByTraderId(AppDataCenter.SharedInstance.TraderId, null);
        }

        /// <summary>
        /// 更新数量
        /// </summary>
        internal void UpdateQuantity()
        {
            this.orderCtrl.UpdateEntrustQuantity();
        }

        /// <summary>
        /// 更新可用额度
        /// </summary>
        internal void UpdateAvailableMoney()
        {
            this.orderCtrl.UpdateAvailableMoney();
        }

        #region 预埋单

        /// <summary>
        /// Reads pre-orders from the trader's file. If the load fails, it returns with preOrderList
        /// and the grid unchanged.
        /// </summary>
        internal void LoadXml()
        {
            try
            {
                doc = new XmlDocument();
                // A null XmlResolver stops the document from resolving external resources while it
                // loads.
                doc.XmlResolver = null;
                doc.Load(PRE_ORDER_LOCAL_PATH);
            }
            catch
            {
                return;
            }

            // Clears the same instance that is bound to the grid, so the grid keeps its binding
            // and only needs Items.Refresh.
            preOrderList.Clear();

            // Expects a root element named orders, holding one element per order, each with a
            // numeric id attribute and child elements for the fields.
            XmlNodeList orderList = doc.SelectSingleNode("orders").ChildNodes;
            foreach (XmlNode order in orderList)
            {
                XmlNodeList list = ((XmlElement)order).ChildNodes;
                PreOrder tempPreOrder = new PreOrder();
                // A missing or non-numeric id throws here; only the Load call above is inside the
                // try.
                tempPreOrder.Id = long.Parse(((XmlElement)order).GetAttribute("id"));
                foreach (XmlElement param in list)
                {
                    // Child element names are matched exactly; unknown names are ignored and their
                    // fields keep default values.
                    switch (param.Name)
                    {
                        case "traderid":
                            tempPreOrder.M_nTraderID = long.Parse(param.InnerText.Trim());
                            break;
                        case "wareid":
                            tempPreOrder.M_cWareID = param.InnerText.Trim();
                            break;
                        case "price":
                            tempPreOrder.M_nPrice = int.Parse(param.InnerText.Trim());
                            break;
                        case "buyOrSal":
                            // Only the first character of the trimmed text is kept, e.g. "B" gives
                            // 'B'; empty text throws.
                            tempPreOrder.M_cBuyOrSal = param.InnerText.Trim().ElementAt(0);
                            break;
                        case "orderType":
                            tempPreOrder.M_nOrderType = short.Parse(param.InnerText.Trim());
                            break;
                        case "quotity":
                            tempPreOrder.M_nQuotity = int.Parse(param.InnerText.Trim());
                            break;
                        case "status":
                            // Status 0 marks an order as not yet sent; HandlerPreOrder writes 1
                            // when a send fails.
                            tempPreOrder.Status = int.Parse(param.InnerText.Trim());
                            break;
                        case "remark":
                            tempPreOrder.M_nRemark = param.InnerText.Trim();
                            break;
                        case "currenttime":
                            tempPreOrder.M_nDoOrderTime = param.InnerText.Trim();
                            break;
                    }
                }
                preOrderList.Add(tempPreOrder);
            }
            PreOrderDataGrid.Items.Refresh();
        }

        /// <summary>
        /// Marks the clicked button and reloads the pre-orders from the file.
        /// </summary>
        private void Refresh_button_Click(object sender, RoutedEventArgs e)
        {
            this.SetPreOrderButtonState(sender);
            LoadXml();
        }

        /// <summary>
        /// Removes every selected pre-order from the XML, saves the file, then reloads so the grid
        /// matches the file. It does nothing before a document has been loaded.
        /// </summary>
        private void Del_button_Click(object sender, RoutedEventArgs e)
        {
            this.SetPreOrderButtonState(sender);
            if (doc == null)
            {
                return;
            }
            XmlNodeList orderList = doc.SelectSingleNode("orders").ChildNodes;
            if (orderList == null)
            {
                return;
            }
            foreach (PreOrder o in preOrderList)
            {
                if (o.IsSelected)
                {
                    // Each selected order removes at most one element, the first with a matching
                    // id.
                    foreach (XmlElement order in orderList)
                    {
                        if (order.GetAttribute("id") == o.Id.ToString())
                        {
                            order.ParentNode.RemoveChild(order);
                            // The break comes right after the removal, so the live child list is
                            // not walked further once it has changed.
                            break;
                        }
                    }
                }
            }
            doc.Save(PRE_ORDER_LOCAL_PATH);
            // Reloading builds new PreOrder objects from the saved file.
            LoadXml();
        }

        /// <summary>
        /// Marks every loaded pre-order as selected; only the objects are changed here.
        /// </summary>
        private void AllCheck_button_Click(object sender, RoutedEventArgs e)
        {
            this.SetPreOrderButtonState(sender);
            foreach (PreOrder o in preOrderList)
            {
                o.IsSelected = true;
            }
        }

        private void AllNo_button_Click(object sender, RoutedEventArgs e)
        {
            this.SetPreOrderButtonState(sender);
            foreach (PreOrder o in preOrderList)
            {
                o.IsSelected = false;
            }
        }

        /// <summary>
        /// Sends each selected pre-order whose Status is 0 as an order request, one at a time,
        /// after a confirmation.
        /// </summary>
        private void Send_button_Click(object sender, RoutedEventArgs e)
        {
            this.SetPreOrderButtonState(sender);
            bool isSel = false;
            // First pass only checks that at least one unsent order is selected, so the alert can
            // be shown before anything is sent.
            foreach (PreOrder o in preOrderList)
            {
                if (o.IsSelected && o.Status == 0)
                {
                    isSel = true;
                    break;
                }
            }
            if (preOrderList == null || preOrderList.Count <= 0 || !isSel)
            {
                IPRApp.SharedInstance.ShowAlert("请先选中未发送过的订单!");
                return;
            }
            if (IPRApp.SharedInstance.ShowConfirm("确定发送订单?", "提示"))
            {
                // The busy indicator stays on until HandlerPreOrder has counted a result for every
                // order sent in this batch.
                IPRUtil.RequestWaitLoading(busyCtrl, "正在加载...");
                // Batch state is reset before sending, so results are counted from zero and
                // matched against this batch only.
                tempPreList.Clear();
                tempCount = 0;
                foreach (PreOrder o in preOrderList)
                {
                    if (o.IsSelected && o.Status == 0)
                    {
                        // The order is added to tempPreList before it is sent, keeping tempPreList
                        // in send order.
                        tempPreList.Add(o);
                        IPRCommunication.TC_ORDER_REQ req = new IPRCommunication.TC_ORDER_REQ();
                        req.m_nTraderID = o.M_nTraderID;
                        req.m_cWare = o.M_cWareID.CopyToCharArray(0, 12);
                        // Every pre-order is sent with 'A' in m_cOpenOrFlat; price is cast to
                        // uint.
                        req.m_cOpenOrFlat = 'A';
                        req.m_cBuyOrSal = o.M_cBuyOrSal;
                        req.m_nOrderType = o.M_nOrderType;
                        req.m_nPrice = (uint)o.M_nPrice;
                        req.m_nQuotity = o.M_nQuotity;

                        CoreOrderControl.GetInstance.DoOrder(req, true);
                    }
                }
            }
        }
        /// <summary>
        /// 预约单发送结果处理
        /// </summary>
        internal void HandlerPreOrder(bool isSuccess, string errMsg)
        {
            if (doc == null)
            {
                return;
            }
            XmlNodeList orderList = doc.SelectSingleNode("orders").ChildNodes;
            if (orderList == null)
            {
                return;
            }
            // Takes the batch entry at tempCount and then advances the count, e.g. the second
            // result of a batch handles tempPreList[1].
            var po = tempPreList.ElementAt(tempCount);
            tempCount++;
            foreach (XmlElement order in orderList)
            {
                if (order.GetAttribute("id") == po.Id.ToString())
                {
                    // On success the order's element is removed from the file; on failure it
                    // stays, with status set to 1 and remark set to the error message.
                    if (isSuccess)
                    {
                        order.ParentNode.RemoveChild(order);
                        break;
                    }
                    else
                    {
                        foreach (XmlElement param in order.ChildNodes)
                        {
                            if (param.Name == "status")
                            {
                                // Status 1 keeps this order out of later sends, since
                                // Send_button_Click only sends Status 0.
                                param.InnerText = "1";
                            }
                            if (param.Name == "remark")
                            {
                                param.InnerText = errMsg;
                            }
                        }
                    }
                }
            }
            // The file is saved after every result, so finished orders are written even if later
            // results never come.
            doc.Save(PRE_ORDER_LOCAL_PATH);
            // With 3 orders sent, the third result makes tempCount 3, which equals the count, so
            // the busy indicator is cleared and the list is reloaded once.
            if (tempCount == tempPreList.Count)
            {
                IPRUtil.HandlerResultWaitLoading(busyCtrl);
                LoadXml();
            }
        }

        /// <summary>
        /// Marks only the clicked pre-order button among the five; a null or non-CBMarkButton
        /// sender leaves all marks as they are.
        /// </summary>
        private void SetPreOrderButtonState(object sender)
        {
            if (sender != null && sender is CBMarkButton)
            {
                Del_button.Marked = false;
                AllCheck_button.Marked = false;
                AllNo_button.Marked = false;
                Send_button.Marked = false;
                Refresh_button.Marked = false;
                (sender as CBMarkButton).Marked = true;
            }
        }
        #endregion

        #endregion
    }
}
