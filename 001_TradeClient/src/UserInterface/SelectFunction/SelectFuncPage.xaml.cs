/*
 * Shows a trader's query tabs: account funds, today's orders, cancelled orders, positions, today's
 * deals and historical deals. Each tab button switches which grid is visible, raises the busy
 * indicator and sends a request through a controller singleton, passing this page along; the
 * Handle* methods then marshal onto the UI thread, dismiss the busy indicator, bind the rows and
 * update the page labels. Today's orders and deals page by a zero-based row offset that moves in
 * steps of DefultSize. Historical deals go over HTTP by a one-based page index, and each page's
 * rows are appended to one list that only a new search clears. markedBtn remembers the active tab
 * so refresh can repeat its query.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using TradeClient.Model;
using TradeClient.Controllers;
using TradeClient.UserInterface.CustomViews;
using TradeClient.DataCenter;
using TradeClient.Utils;
using LitJson;
using PELVONOR.Utils;
using TradeClient.NetWork;

namespace TradeClient.UserInterface.SelectFunction
{
    /// <summary>
    /// SelectFuncPage.xaml 的交互逻辑
    /// </summary>
    public partial class SelectFuncPage : Page
    {
        /// <summary>
        /// Controls are created here, but no data is requested until Page_Loaded runs.
        /// </summary>
        public SelectFuncPage()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Last non-empty funds list; HandleSelectMoney keeps it when a reply comes back null or
        /// empty.
        /// </summary>
        private List<AccountMoneyResult> moneyList = new List<AccountMoneyResult>();
        public List<EntrustOrderResult> entrustList = new List<EntrustOrderResult>();
        /// <summary>
        /// Today's deals currently bound to the grid, kept when a reply page is empty.
        /// </summary>
        private List<OpenOrderResult> openOrderList = new List<OpenOrderResult>();
        /// <summary>
        /// Historical deal rows gathered across every page of the current search; cleared only when
        /// a new search starts.
        /// </summary>
        private List<OpenOrderResult> openOrdersList = new List<OpenOrderResult>();
        /// <summary>
        /// Search range of the last historical query as yyyyMMdd numbers; more_Click compares the
        /// date boxes against these before fetching another page.
        /// </summary>
        private uint startDate;
        private uint endDate;

        /// <summary>
        /// Historical queries are one-based, so a new search always asks for page 1.
        /// </summary>
        private int DefultIdx = 1; //默认页码
        /// <summary>
        /// Shared page size for every paged query and for all page-count arithmetic.
        /// </summary>
        private int DefultSize = 100; //默认行数
        /// <summary>
        /// Zero-based row offset, not a page number: page 3 is offset 200 with a size of 100.
        /// </summary>
        private int DefultIdx_Entrust; //委托单分页起始位置
        private int DefultIdx_OpenOrder; //成交单分页起始位置
        /** 界面加载时需要主动请求资金数据 */
        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Binds the cached funds first so the grid is filled before the fresh request sent by
            // the simulated click below returns.
            HandleSelectMoney(AppDataCenter.SharedInstance.AccountMoneyList);
            // Passing the button as sender runs the same path as a user click, marking the funds
            // tab and requesting fresh funds data.
            SelectTypeButtonClick(MoneyFen_Button, null);
            // Default history range covers seven days including today.
            StartDate.Text = DateTime.Now.AddDays(-6).ToString("yyyy-MM-dd");
            EndDate.Text = DateTime.Now.ToString("yyyy-MM-dd");
            // Removes the order grid's context menu and operation column, so rows on this page are
            // read-only.
            if (OrderDataGrid.EntrustOrderList.ContextMenu != null) {
                OrderDataGrid.EntrustOrderList.ContextMenu.Items.Clear();
                OrderDataGrid.EntrustOrderList.ContextMenu = null;
            }
            OrderDataGrid.OperateCol.Visibility = Visibility.Collapsed;
        }
        private CBMarkButton markedBtn = null;
        /// <summary>
        /// Switches tabs: marks the button, hides every grid, shows only the chosen one and starts
        /// its query. For the history tab it only shows the grid, because that query waits for
        /// SelectHistoryDealOrderClick.
        /// </summary>
        private void SelectTypeButtonClick(object sender, RoutedEventArgs e)
        {
            // A sender that is not a CBMarkButton leaves markedBtn and the current marks
            // unchanged.
            if (sender is CBMarkButton) {
                markedBtn = sender as CBMarkButton;
                MoneyFen_Button.Marked = false;
                TodayOrder_Button.Marked = false;
                TodayDeal_Button.Marked = false;
                HistoryDeal_Button.Marked = false;

                TodayCancel_Button.Marked = false;
                TodayPosition_Button.Marked = false;
                HistoryDeal_Button.Marked = false;
                ((CBMarkButton)sender).Marked = true;
            }
                
            MoneyFenDataGrid.Visibility = Visibility.Collapsed;
            TodayDealDataGrid.Visibility = Visibility.Collapsed;
            TodayOrderDataGrid.Visibility = Visibility.Collapsed;
            HistoryDealDataGrid.Visibility = Visibility.Collapsed;
            TodayCancelDataGrid.Visibility = Visibility.Collapsed;
            TodayPositionDataGrid.Visibility = Visibility.Collapsed;
            HistoryDealDataGrid.Visibility = Visibility.Collapsed;

            /*查询历史成交不需显示busyCtrl*/
            if (!busyCtrl.IsBusy && !HistoryDeal_Button.Equals(sender)) {
                IPRUtil.RequestWaitLoading(busyCtrl, "正在加载...");
            }
            if (MoneyFen_Button.Equals(sender)) {
                MoneyFenDataGrid.Visibility = Visibility.Visible;
                CoreMoneyControl.GetInstance.SelectMoneyByTraderId(AppDataCenter.SharedInstance.TraderId, this);
            } else if(TodayOrder_Button.Equals(sender)) {
                TodayOrderDataGrid.Visibility = Visibility.Visible;
                // Entering the tab always restarts at the first page.
                DefultIdx_Entrust = 0;
                /*第一次查询*/
                SelectEntrustByPage();
            } else if (TodayCancel_Button.Equals(sender)) {
                TodayCancelDataGrid.Visibility = Visibility.Visible;
                CoreOrderControl.GetInstance.SelectCancelOrderByTraderId(this, AppDataCenter.SharedInstance.TraderId);
            } else if (TodayPosition_Button.Equals(sender)) {
                TodayPositionDataGrid.Visibility = Visibility.Visible;
                CoreOrderControl.GetInstance.SelectPositionOrderByTraderId(this, AppDataCenter.SharedInstance.TraderId);
            } else if (TodayDeal_Button.Equals(sender)) {
                TodayDealDataGrid.Visibility = Visibility.Visible;
                DefultIdx_OpenOrder = 0;
                /*第一次查询*/
                SelectOpenOrderByPage();
            } else if (HistoryDeal_Button.Equals(sender)) {
                HistoryDealDataGrid.Visibility = Visibility.Visible;
            }
            // Re-marks the remembered tab, which is the sender whenever the sender is a
            // CBMarkButton.
            markedBtn.Marked = true;
        }
        /* 刷新按钮响应函数 */
        private void UpdateButton_Click(object sender, RoutedEventArgs e)
        {
            // Nothing is refreshed until a tab has been chosen; otherwise the current tab's query
            // is repeated from its first page.
            if (null != markedBtn) {
                SelectTypeButtonClick(markedBtn, null);
            }
        }
        /* 处理资金数据 */
        public void HandleSelectMoney(List<AccountMoneyResult> list)
        {
            // Uses BeginInvoke rather than a blocking call, so the caller does not wait for the
            // grid update.
            IPRUtil.DoBeginInvokeInUIThread(() =>
            {
                IPRUtil.HandlerResultWaitLoading(busyCtrl);
                // A null or empty reply keeps the previous list, so the grid keeps showing the
                // last known funds.
                if (null != list && list.Count > 0) {
                    moneyList = list;
                }
                accountMoneyList.ItemsSource = moneyList;
                // Refresh is needed because the same list instance may be assigned again and would
                // not redraw by itself.
                accountMoneyList.Items.Refresh();
            });
        }
        /* 查询委托单请求 */
        private void SelectEntrustByPage() {
            // Requests DefultSize rows starting at row DefultIdx_Entrust for the current trader.
            CoreOrderControl.GetInstance.SelectEntrustOfTodayByTraderId(AppDataCenter.SharedInstance.TraderId, DefultIdx_Entrust, (uint)DefultSize, this);
        }
        /*处理委托单列表数据*/
        internal void HandleEntrustOrderList(List<EntrustOrderResult> entrustList,int total, int offset)
        {
            IPRUtil.DoActionInUIThread(() =>
            {
                IPRUtil.HandlerResultWaitLoading(busyCtrl);
                // Unlike the deals handler, the list is always replaced, so an empty page empties
                // the grid.
                this.entrustList =  entrustList;
                OrderDataGrid.EntrustOrderList.ItemsSource = this.entrustList;
                OrderDataGrid.EntrustOrderList.Items.Refresh();

                // Converts the row offset back to a one-based page: offset 200 with size 100 shows
                // page 3.
                pageIndexEntrustLabel.Content = offset / DefultSize + 1;
                // Ceiling division: 250 rows gives 2 full pages plus 1 partial, so 3; 0 rows gives
                // 0 pages.
                int totalCount = total % DefultSize > 0 ? (total / DefultSize) + 1 : total / DefultSize;
                totalCountEntrustLabel.Content = string.Format("{0}", totalCount);
            });
        }
        private void Entrust_more_Click(object sender, RoutedEventArgs e)
        {
            // Reads the current page and page count back from the labels, so it relies on
            // HandleEntrustOrderList having filled them with integers.
            if (int.Parse(pageIndexEntrustLabel.Content.ToString()) + 1 > int.Parse(totalCountEntrustLabel.Content.ToString())) {
                IPRApp.SharedInstance.ShowAlert("已到末页");
                return;
            }
            // Moves forward one page of rows; the offset is only reset by choosing the tab again.
            DefultIdx_Entrust+=DefultSize;
            SelectEntrustByPage();
        }
        /* 查询成交单请求 */
        private void SelectOpenOrderByPage() {
            // Same offset-based paging as the order query, for today's deals.
            CoreOrderControl.GetInstance.SelectOpenOrderOfTodayByTraderId(AppDataCenter.SharedInstance.TraderId, DefultIdx_OpenOrder, (uint)DefultSize, this);
        }
        internal void HandleOpenOrderListByPage(List<OpenOrderResult> openOrderList,int total, int offset)
        {
            IPRUtil.DoActionInUIThread(() =>
            {
                IPRUtil.HandlerResultWaitLoading(busyCtrl);
                // An empty page keeps the rows already shown instead of clearing the grid.
                if (null != openOrderList && openOrderList.Count > 0) {
                    this.openOrderList = openOrderList;
                }
                Contract.OpenOrderList.ItemsSource = this.openOrderList;
                Contract.OpenOrderList.Items.Refresh();

                // Page label and page count use the same offset and ceiling arithmetic as the
                // order tab.
                pageIndexOpenLabel.Content = offset / DefultSize + 1;
                int totalCount = total % DefultSize > 0 ? (total / DefultSize) + 1 : total / DefultSize;
                totalCountOpenLabel.Content = string.Format("{0}", totalCount);
            });
        }
        private void Open_more_Click(object sender, RoutedEventArgs e)
        {
            // Stops at the last page using the values last written into the labels.
            if (int.Parse(pageIndexOpenLabel.Content.ToString()) + 1 > int.Parse(totalCountOpenLabel.Content.ToString())) {
                IPRApp.SharedInstance.ShowAlert("已到末页");
                return;
            }
            // Moves forward one page of rows; the offset is only reset by choosing the tab again.
            DefultIdx_OpenOrder += DefultSize;
            SelectOpenOrderByPage();
        }
        /*处理撤单数据*/
        internal void HandleCancelOrderList(List<CancelOrderModel> list)
        {
            IPRUtil.DoActionInUIThread(() =>
            {
                IPRUtil.HandlerResultWaitLoading(busyCtrl);
                // Binds the reply as is, with no paging and no check for null or empty lists.
                cancel_order_datagrid.CancelOrderList.ItemsSource = list;
                cancel_order_datagrid.CancelOrderList.Items.Refresh();
            });
        }
        /*处理持仓单数据*/
        internal void HandlePositionOrderList(List<CPositionModel> positionList)
        {
            IPRUtil.DoActionInUIThread(() =>
            {
                IPRUtil.HandlerResultWaitLoading(busyCtrl);
                // Binds the reply as is, with no paging and no check for null or empty lists.
                position_order_datagrid.PositionOrderList.ItemsSource = positionList;
                position_order_datagrid.PositionOrderList.Items.Refresh();
            });
        }
        /*历史成交数据*/
        private void SelectHistoryDealOrderClick(object sender, RoutedEventArgs e)
        {
            // Both date boxes must hold text before the yyyy-MM-dd values are parsed.
            if (IPRUtil.IsStringValueNull(StartDate.Text))
            {
                IPRApp.SharedInstance.ShowAlert("开始日期不能为空!");
                return;
            }
            if (PELVONORUtil.IsStringValueNull(EndDate.Text))
            {
                IPRApp.SharedInstance.ShowAlert("结束日期不能为空!");
                return;
            }
            // Removing the dashes turns yyyy-MM-dd into a yyyyMMdd number, whose numeric order
            // matches date order, so the comparison below works.
            startDate = uint.Parse(StartDate.Text.Trim().Replace("-", ""));
            endDate = uint.Parse(EndDate.Text.Trim().Replace("-", ""));
            /*当开始日期大于结束日期时*/
            if (startDate > endDate)
            {
                IPRApp.SharedInstance.ShowAlert("开始日期不能大于结束日期!");
                return;
            }
            // Starting a new search drops rows gathered for the previous range, since replies are
            // appended to this list.
            openOrdersList.Clear();
            /*Http协议查询*/
            httpReqContact(startDate, endDate, DefultIdx);
        }
        /// <summary>
        /// Http 查询历史成交持仓单
        /// </summary>
        /// <param name="startDate">起始时间</param>
        /// <param name="endDate">结束时间</param>
        /// <param name="pageIndex">分页页码(默认为1)</param>
        private void httpReqContact(uint startDate, uint endDate, int pageIndex)
        {
            if (!busyCtrl.IsBusy)
            {
                IPRUtil.RequestWaitLoading(busyCtrl, "正在加载...");
            }
            // Request body: trader number, date range as yyyyMMdd numbers, one-based page index
            // and page size.
            JsonData json = new JsonData();
            json["Deal_num"] = AppDataCenter.SharedInstance.TraderId;
            json["BeginTime"] = (long)startDate;
            json["EndTime"] = (long)endDate;
            json["PageIndex"] = pageIndex;
            json["PageSize"] = DefultSize;
            string msgBody = json.ToJson();
            // The UTF-8 JSON is wrapped with message type 43 and the "TC" marker before it is
            // sent.
            byte[] msg = IPRUtil.BuildBodyAndAddPrefixWithDataAndType(Encoding.UTF8.GetBytes(msgBody), 43, "TC");
            // The framed bytes are turned back into a string with Encoding.Default for the HTTP
            // manager's string parameter.
            PELVONORHttpManager.getHttpManager().startHttpRequest(IPRConfig.HTTP_SERVER_URL, Encoding.Default.GetString(msg));
            PELVONORHttpManager.getHttpManager().OnSuccess += new PELVONORHttpManager.OnSuccessEventHandle(DidFinishedHistoryRequest);
        } 

        /// <summary>
        /// Handles a historical reply: it unpacks the body, reports empty or error replies, appends
        /// each readable deal, then updates the page labels and the grid.
        /// </summary>
        private void DidFinishedHistoryRequest(string result, byte[] dataBytes)
        {
            IPRUtil.HandlerResultWaitLoading(busyCtrl);
            // The body must be decompressed before the JSON text can be pulled from it.
            dataBytes = IPRUtil.Decompress(dataBytes);
            string strMsg = IPRUtil.ParseBodyJsonString(dataBytes);
            // An empty body or the literal text null is reported as a failure with that text
            // shown.
            if (PELVONORUtil.IsStringValueNull(strMsg) || strMsg == "null")
            {
                IPRApp.SharedInstance.ShowAlert("请求失败:[" + strMsg + "]");
                return;
            }
            JsonData jsonData = JsonMapper.ToObject(strMsg);
            // Any reply whose text contains ErrMsg is treated as an error, and its message is
            // shown instead of rows.
            if (strMsg.Contains("ErrMsg"))
            {
                string errorMessage = string.Format("{0}", jsonData["ErrMsg"]);
                IPRApp.SharedInstance.ShowAlert("请求失败:[" + errorMessage + "]");
                return;
            }
            IList items = jsonData["OpenOrders"];
            int count = items.Count;
            // Rows are appended, so fetching another page adds to the rows already listed.
            for (int i = 0; i < count; i++)
            {
                try
                {
                    JsonData item = (JsonData)items[i];
                    OpenOrderResult historyModel = new OpenOrderResult();
                    historyModel.M_cWareID = string.Format("{0}", item["M_cWareID"]);/*合约ID*/
                    // The open date is reformatted by IPRUtil and the trade time below by
                    // StringTimeHHMMSSFromInt.
                    historyModel.M_nDate = IPRUtil.UInt32StrDateToYYYYMMDDFromUInt32Str(string.Format("{0}", item["M_nDate"]));/*开仓日期*/
                    historyModel.M_nContNo = uint.Parse(string.Format("{0}", item["M_nContNo"]));/*合同号*/
                    historyModel.M_nOrderDate = uint.Parse(string.Format("{0}", item["M_nOrderDate"]));
                    historyModel.M_nOrderNo = uint.Parse(string.Format("{0}", item["M_nOrderNo"]));/*委托号*/
                    historyModel.M_nTrader = long.Parse(string.Format("{0}", item["M_nTrader"]));/*成交者*/
                    historyModel.M_nContNum = uint.Parse(string.Format("{0}", item["M_nContNum"]));/*持仓数量*/
                    historyModel.M_nFlatNum = uint.Parse(string.Format("{0}", item["M_nFlatNum"]));/*平仓数量*/
                    historyModel.M_nContPrice = int.Parse(string.Format("{0}", item["M_nContPrice"]));/*持仓价格*/
                    historyModel.M_nProfitPrice = int.Parse(string.Format("{0}", item["M_nProfitPrice"]));/*止盈点位*/
                    historyModel.M_nLossPrice = int.Parse(string.Format("{0}", item["M_nLossPrice"]));/*止损点位*/
                    historyModel.M_nBailMoney = uint.Parse(string.Format("{0}", item["M_nBailMoney"]));/*保证金*/
                    historyModel.M_nBrokerage = IPRUtil.GetShowPriceString(string.Format("{0}", item["M_nBrokerage"]));/*手续费*/
                    historyModel.M_cBuyOrSal = char.Parse(string.Format("{0}", item["M_cBuyOrSal"]));/*买卖标志*/
                    historyModel.m_cOpenOrFlat = char.Parse(string.Format("{0}", item["M_cOpenFlat"]));/*开平标志*/
                    // The close count is read again from M_nFlatNum as an int and narrowed to
                    // ushort.
                    historyModel.M_nFlatCount = (ushort)(int)item["M_nFlatNum"];
                    historyModel.M_nTime = IPRUtil.StringTimeHHMMSSFromInt((int)item["M_nTime"]);
                    openOrdersList.Add(historyModel);
                }
                catch
                {
                    // A row with a missing or unparsable field is skipped without notice, and the
                    // remaining rows are still read.
                    continue;
                }
            }
            JsonData pageJson = jsonData["Page"];
            // The page label takes the server's page index, which more_Click adds one to.
            pageIndexLabel.Content = string.Format("{0}", pageJson["PageIndex"]);
            int totalCounts = int.Parse(string.Format("{0}", pageJson["TotalCount"]));
            // Ceiling division as for the other tabs: 101 deals at 100 per page gives 2 pages.
            int totalCount = totalCounts % DefultSize > 0 ? (totalCounts / DefultSize) + 1 : totalCounts / DefultSize;
            totalCountLabel.Content = string.Format("{0}", totalCount);
            // The grid shows the collected rows, and is emptied when the search found none.
            AccountCollectView.ItemsSource = openOrdersList;
            AccountCollectView.Items.Refresh();
        }

        private void more_Click(object sender, RoutedEventArgs e)
        {
            // The next page is one past the last page the server reported.
            int nextPage = int.Parse(pageIndexLabel.Content.ToString()) + 1;
            if (nextPage> int.Parse(totalCountLabel.Content.ToString()))
            {
                // Past the last page it returns with no alert, unlike the other two tabs' more
                // buttons.
                return;
            }
            uint nstartDate = uint.Parse(StartDate.Text.Trim().Replace("-", ""));
            uint nendDate = uint.Parse(EndDate.Text.Trim().Replace("-", ""));
            // If the date boxes changed since the search, fetching more would mix two ranges into
            // one list, so it stops and waits for a new search.
            if (nstartDate != startDate || nendDate != endDate)
            {
                return;
            }
            // Reuses the stored range; the reply is appended to the rows already shown.
            httpReqContact(startDate, endDate, nextPage);
        }
    }
}
