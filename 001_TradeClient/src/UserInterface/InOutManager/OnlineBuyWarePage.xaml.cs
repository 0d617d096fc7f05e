/*
 * Runs a WPF page for subscribing to newly issued shares online, and for browsing related records
 * across five tabbed grids. On load it sets a seven-day date range and simulates a click on the
 * sale tab. The first successful sale-list reply fills the subscription form once, guarded by
 * isFistLoad. Submit_Buy_Click validates the quantity and balance, then opens a confirmation
 * window that is given this page and can call Submit to send the request. The other query tabs
 * share one ChartCondition, the PageIndex counter and the page labels: TopButton_Click resets
 * paging to 1, More_Click advances it, and HandlerPageInfo writes the server's page numbers back.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using TradeClient.Controllers;
using TradeClient.DataCenter;
using TradeClient.Model;
using TradeClient.NetWork;
using TradeClient.UserInterface.CustomViews;
using TradeClient.UserInterface.SelectFunction;
using TradeClient.Utils;
using LitJson;

namespace TradeClient.UserInterface.InOutManager
{
    /// <summary>
    /// OnlineBuyWarePage.xaml 的交互逻辑
    /// </summary>
    public partial class OnlineBuyWarePage : Page
    {
        System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"^(\d+)(\.\d{1,2})?$");
        /// <summary>
        /// The issue currently chosen in WareIdCombobox. It stays null until the first selection,
        /// which is why the buy paths check it before reading limits or price.
        /// </summary>
        public OnlineBuyInitWare info;
        /// <summary>
        /// Filled once from the first successful sale-list reply; InitData builds the code combo
        /// box items from it.
        /// </summary>
        List<OnlineBuyInitWare> onlineWareInfoList = new List<OnlineBuyInitWare>();
        /// <summary>
        /// Trimmed quantity text, stored by Submit_Buy_Click just before the confirmation window
        /// opens.
        /// </summary>
        public String buyCount = "";
        /// <summary>
        /// The tab button last clicked. UpdateButton_Click replays a click on it.
        /// </summary>
        CBMarkButton markedBtn;
        /// <summary>
        /// One query object reused by the app, match and selected queries. Each of them overwrites
        /// all five fields before sending, so values from one tab do not carry over to another.
        /// </summary>
        ChartCondition condition = new ChartCondition { Deal_num = AppDataCenter.SharedInstance.TraderId };
        /// <summary>
        /// One-based page number. It is reset on a tab change, advanced by More_Click and
        /// overwritten by the page info in each paged reply.
        /// </summary>
        int PageIndex = 1;
        /// <summary>
        /// Page size of 10, used both in requests and in HandlerPageInfo's page-count arithmetic.
        /// </summary>
        int DefultPageSize = 10;
        /// <summary>
        /// Makes InitData run only once. A repeated sale-tab load would otherwise add duplicate
        /// combo items and attach another SelectionChanged handler.
        /// </summary>
        private Boolean isFistLoad = true;
        public OnlineBuyWarePage()
        {
            InitializeComponent();
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Six days back plus today gives a seven-day window; for example, if today is the
            // 10th, the range runs from the 4th to the 10th. The yyyy-MM-dd text is later sent as
            // BeginTime and EndTime.
            StartDate.Text = DateTime.Now.AddDays(-6).ToString("yyyy-MM-dd");
            EndDate.Text = DateTime.Now.ToString("yyyy-MM-dd");
            // Calls the tab handler directly with SaleButton as sender, so the sale grid shows and
            // the sale list loads, which in turn fills the form.
            TopButton_Click(SaleButton, null);
        }

        private void InitData()
        {
            // A single subscription type with value 1, selected by default.
            this.BuyTypeCombobox.Items.Add(new CustomComboBoxItem("在线申购", 1));
            this.BuyTypeCombobox.SelectedIndex = 0;
            // Shows the first account's usable money. Submit_Buy_Click later parses this text as
            // the balance.
            if (AppDataCenter.SharedInstance.AccountMoneyList != null && AppDataCenter.SharedInstance.AccountMoneyList[0] != null)
            {
                this.BalanceMoneyText.Text = AppDataCenter.SharedInstance.AccountMoneyList[0].M_nCanUseMoney;
            }
            foreach (OnlineBuyInitWare item in this.onlineWareInfoList)
            {
                this.WareIdCombobox.Items.Add(new CustomComboBoxItem(item.Ware_id, item));
            }
            // The handler is attached here, which is another reason InitData must run only once.
            // Each selection replaces info, shows the name and price, and clears the quantity and
            // amount so that no amount computed at the old price remains.
            this.WareIdCombobox.SelectionChanged += (sender, e) =>
            {
                info = ((CustomComboBoxItem)this.WareIdCombobox.SelectedItem).Value as OnlineBuyInitWare;
                this.WareNameText.Text = info.Ware_name;
                // The formatted price text is what BuyNumText_KeyUp and Submit_Buy_Click later
                // parse as the unit price.
                this.WarePriceText.Text = IPRUtil.GetShowPriceString(info.Issueprice.ToString(), 1000);
                this.BuyNumText.Text = "";
                this.BuyMoneyText.Text = "";
            };
        }

        /// <summary>
        /// Builds the tooltip on hover from the selected issue's minimum, maximum and unit. Nothing
        /// is shown before a selection.
        /// </summary>
        private void BuyNumText_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (info != null)
            {
                this.BuyNumText.ToolTip = "最小申购量:" + this.info.Buy_min + ";最大申购量:" + this.info.Buy_max + ";最小申购单位:" + this.info.Buy_min_unit;
            }
        }
        /// <summary>
        /// Recomputes the amount on each key release as price text times quantity; for example,
        /// price 12.5 and quantity 200 give 2500.
        /// </summary>
        private void BuyNumText_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (info == null)
            {
                IPRApp.SharedInstance.ShowAlert("请首先选择申购的代码！");
                return;
            }
            string content = this.BuyNumText.Text.Trim();
            // Empty input clears the amount without an alert, so deleting the quantity does not
            // trigger a warning.
            if (string.IsNullOrEmpty(content))
            {
                this.BuyMoneyText.Text = "";
                return;
            }
            if (!string.IsNullOrEmpty(content) && !IPRUtil.IsNumber(content))
            {
                IPRApp.SharedInstance.ShowAlert("申购量只能输入数字！");
                return;
            }
            string priceStr = this.WarePriceText.Text.Trim();
            if (string.IsNullOrEmpty(priceStr))
            {
                IPRApp.SharedInstance.ShowAlert("申购价格获取失败！");
                return;
            }
            // Double.Parse throws on text it cannot read; the catch reports this as a failed
            // amount calculation and leaves the amount unchanged.
            try
            {
                this.BuyMoneyText.Text = (Double.Parse(priceStr) * Double.Parse(content)).ToString();
            }
            catch
            {
                IPRApp.SharedInstance.ShowAlert("计算申购金额失败！");
            }
        }

        /// <summary>
        /// Checks run in this order: selection, balance parse, numeric quantity, range, multiple of
        /// the unit, affordability. The first failing check alerts and returns, and only when all
        /// of them pass does the confirmation dialog open.
        /// </summary>
        private void Submit_Buy_Click(object sender, RoutedEventArgs e)
        {
            if (info == null)
            {
                IPRApp.SharedInstance.ShowAlert("请首先选择申购的代码！");
                return;
            }
            string moneyCanUser = BalanceMoneyText.Text.Trim();
            Double canUseMoney = 0;
            try
            {
                canUseMoney = Double.Parse(moneyCanUser);
            }
            catch
            {
                IPRApp.SharedInstance.ShowAlert("账户余额获取失败");
                return;
            }
            this.buyCount = this.BuyNumText.Text.Trim();
            if (String.IsNullOrEmpty(buyCount) || !IPRUtil.IsNumber(buyCount))
            {
                IPRApp.SharedInstance.ShowAlert("请输入正确的申购量！");
                return;
            }
            int count = int.Parse(this.BuyNumText.Text.Trim());
            // The range is inclusive at both ends; with min 500 and max 10000, both 500 and 10000
            // pass, while 499 fails.
            if (count < info.Buy_min || count > info.Buy_max)
            {
                IPRApp.SharedInstance.ShowAlert("申购量必须在[" + info.Buy_min + "," + info.Buy_max + "]区间！");
                return;
            }
            // With a unit of 500, a quantity of 1500 passes, while 1200 leaves a remainder of 200
            // and is rejected.
            if (count % info.Buy_min_unit != 0)
            {
                IPRApp.SharedInstance.ShowAlert("申购量必须为最小申购单位:" + info.Buy_min_unit + "的整数倍！");
                return;
            }
            try
            {
                // Compares the balance with quantity times the displayed price; 1000 shares at
                // 12.5 need 12500. A price parse failure falls into the catch below.
                if (canUseMoney < int.Parse(this.buyCount) * Double.Parse(this.WarePriceText.Text))
                {
                    IPRApp.SharedInstance.ShowAlert("账户余额不足申购当前数量");
                    return;
                }
            }
            catch
            {
                IPRApp.SharedInstance.ShowAlert("获取申购价格失败");
                return;
            }
            // ShowDialog blocks until the window closes. The window receives this page, so it can
            // read info and buyCount and call Submit.
            OnlineBuyConfirmWindow confirmWin = new OnlineBuyConfirmWindow(this);
            confirmWin.ShowDialog();
        }

        /// <summary>
        /// Re-checks that the quantity is a positive number, then posts an OnlineBuyInitWare
        /// holding the trader, the chosen code, the quantity, today's date and the issue price,
        /// with the other numeric fields set to zero.
        /// </summary>
        public void Submit()
        {
            string content = this.BuyNumText.Text.Trim();
            if (!IPRUtil.IsNumber(content) || int.Parse(content) <= 0)
            {
                IPRApp.SharedInstance.ShowAlert("申购量必须为大于0的整数！");
                return;
            }
            DBServiceControl _service = new DBServiceControl();
            // The handler is set before the request is sent. On success it subtracts the amount
            // returned by the server from the cached balance, asks CoreMoneyControl to reload the
            // trader's money, and shows the locally computed difference.
            _service.ResultOnlineBuyInitWareHandler = (result) =>
            {
                if (IPRUtil.IsResultStatusSuccess(result))
                {
                    IPRApp.SharedInstance.ShowAlert("在线申购成功!");
                    string rMoney = "";
                    try
                    {
                        Double balance = Double.Parse(AppDataCenter.SharedInstance.AccountMoneyList[0].M_nCanUseMoney);
                        Double buyMoney = Double.Parse(result.BuyInitWareOfMoney);
                        rMoney = (balance - buyMoney).ToString();
                        CoreMoneyControl.GetInstance.SelectMoneyByTraderId(AppDataCenter.SharedInstance.TraderId, null);
                    }
                    catch
                    {
                        // If either parse fails, the method returns and the old balance text stays
                        // on screen.
                        IPRApp.SharedInstance.ShowAlert("转换余额异常");
                        return;
                    }
                    this.BalanceMoneyText.Text = rMoney;
                }
            };
            OnlineBuyInitWare bean = new OnlineBuyInitWare();
            bean.Id = 0;
            bean.Traderid = AppDataCenter.SharedInstance.TraderId;
            bean.Ware_id = info.Ware_id;
            bean.Warenum = Int32.Parse(this.BuyNumText.Text.Trim());
            // Removing the dashes from the yyyy-MM-dd text gives an eight-digit year-month-day
            // integer.
            bean.Initdate = Int32.Parse(DateTime.Now.ToString("yyyy-MM-dd").Replace("-", ""));
            bean.Locked = 0;
            bean.Activityid = 0;
            bean.Issueprice = info.Issueprice;
            bean.Base = 0;
            bean.Donate = 0;
            bean.Cont_type = 0;
            Dictionary<String, Object> jsonParam = new Dictionary<String, Object>();
            // The request body is keyed "onlineBuyInitWare", the same key the cancel requests use.
            jsonParam.Add("onlineBuyInitWare", bean);
            _service.AllHttpRequest(jsonParam, DBServiceControlSwitch.ShareWareToTrader);
        }

        #region 查询界面
        /// <summary>
        /// Only a CBMarkButton sender does anything. The handler clears every mark, hides every
        /// grid and resets PageIndex, then shows the chosen grid and starts its query. The money
        /// tab passes this page to CoreMoneyControl, and the results come back through
        /// HandleSelectMoney.
        /// </summary>
        private void TopButton_Click(object sender, RoutedEventArgs e)
        {
            if (sender != null && sender is CBMarkButton)
            {
                markedBtn = sender as CBMarkButton;
                this.SaleButton.Marked = false;
                this.MoneyButton.Marked = false;
                this.MatchButton.Marked = false;
                this.SelectedButton.Marked = false;
                this.AppButton.Marked = false;
                this.AppGrid.Visibility = System.Windows.Visibility.Collapsed;
                this.SaleGrid.Visibility = System.Windows.Visibility.Collapsed;
                this.SelectedGrid.Visibility = System.Windows.Visibility.Collapsed;
                this.MatchGrid.Visibility = System.Windows.Visibility.Collapsed;
                this.MoneyGrid.Visibility = System.Windows.Visibility.Collapsed;
                this.PageIndex = 1;
                if (markedBtn.Equals(SaleButton))
                {
                    this.SaleGrid.Visibility = System.Windows.Visibility.Visible;
                    SelectWareSaleInfo();
                }
                else if (markedBtn.Equals(MoneyButton))
                {
                    this.MoneyGrid.Visibility = System.Windows.Visibility.Visible;
                    CoreMoneyControl.GetInstance.SelectMoneyByTraderId(this, AppDataCenter.SharedInstance.TraderId);
                }
                else if (markedBtn.Equals(AppButton))
                {
                    this.AppGrid.Visibility = System.Windows.Visibility.Visible;
                    SelectAppInfo();
                }
                else if (markedBtn.Equals(MatchButton))
                {
                    this.MatchGrid.Visibility = System.Windows.Visibility.Visible;
                    SelectMatchInfo();
                }
                else if (markedBtn.Equals(SelectedButton))
                {
                    this.SelectedGrid.Visibility = System.Windows.Visibility.Visible;
                    SelectSelectedInfo();
                }
                // Marking after the branch leaves exactly one tab marked, which More_Click and
                // Query_Click read to decide which query to rerun.
                markedBtn.Marked = true;
            }
        }

        /// <summary>
        /// Refresh replays the current tab, so paging goes back to page 1.
        /// </summary>
        private void UpdateButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.markedBtn != null)
            {
                TopButton_Click(this.markedBtn, null);
            }
        }

        /// <summary>
        /// Reads the current page and the page count from the labels written by HandlerPageInfo, so
        /// those labels must hold integer text. With labels 3 and 3, the next page 4 exceeds 3 and
        /// an alert is shown. Only the app, match and selected tabs page; the other tabs do nothing
        /// here.
        /// </summary>
        private void More_Click(object sender, RoutedEventArgs e)
        {
            int pageIndex = int.Parse(this.pageIndexLabel.Content.ToString()) + 1;
            int totalCount = int.Parse(this.totalCountLabel.Content.ToString());
            if (pageIndex > totalCount)
            {
                IPRApp.SharedInstance.ShowAlert("已到末页!");
            }
            else
            {
                this.PageIndex = pageIndex;
                if (AppButton.Marked)
                {
                    SelectAppInfo();
                }
                else if (MatchButton.Marked)
                {
                    SelectMatchInfo();
                }
                else if (SelectedButton.Marked)
                {
                    SelectSelectedInfo();
                }
            }
        }

        /// <summary>
        /// The busy indicator is raised only if it is not already showing. The whole list with
        /// state 1 is requested; each reply fills the grid, but only the first successful reply
        /// fills the form.
        /// </summary>
        private void SelectWareSaleInfo()
        {
            if (!busyCtrl.IsBusy)
            {
                IPRUtil.RequestWaitLoading(busyCtrl, "正在加载...");
            }
            DBServiceControl service = new DBServiceControl();
            service.resultSelectWareSale = (jsonString) =>
            {
                IPRUtil.HandlerResultWaitLoading(busyCtrl);
                // The grid is cleared before the success check, so a failed reply leaves it empty
                // rather than showing stale rows.
                this.SaleDataGrid.ItemsSource = null;
                if (IPRUtil.IsJsonStringSuccess(jsonString))
                {
                    if (isFistLoad)
                    {
                        isFistLoad = false;
                        //保存网上申购列表
                        this.onlineWareInfoList = IPRUtil.JsonToObject<List<OnlineBuyInitWare>>(jsonString, new List<OnlineBuyInitWare>());
                        this.InitData();
                    }
                    this.SaleDataGrid.ItemsSource = IPRUtil.JsonToObject<List<OnlineBuyInitWare>>(jsonString, new List<OnlineBuyInitWare>());
                    this.SaleDataGrid.Items.Refresh();
                }
            };
            Dictionary<string, Object> jsonParam = new Dictionary<string, object>();
            jsonParam.Add("state", 1);
            service.AllHttpRequest(jsonParam, DBServiceControlSwitch.SelectIssueList);
        }

        /// <summary>
        /// Receives the money rows for the money tab and wraps the grid update in
        /// IPRUtil.DoBeginInvokeInUIThread rather than setting it directly.
        /// </summary>
        internal void HandleSelectMoney(List<AccountMoneyResult> moneyList)
        {
            IPRUtil.DoBeginInvokeInUIThread(() =>
            {
                this.MoneyDataGrid.ItemsSource = moneyList;
                this.MoneyDataGrid.Items.Refresh();
            });

        }
        /// <summary>
        /// 已发行和未列印新股
        /// </summary>
        private void SelectAppInfo()
        {
            // Fills the shared condition with the current page, the page size and the trimmed date
            // texts. The request code 98 is passed as a bare number.
            condition.Deal_num = AppDataCenter.SharedInstance.TraderId;
            condition.PageIndex = this.PageIndex;
            condition.PageSize = this.DefultPageSize;
            condition.BeginTime = this.StartDate.Text.Trim();
            condition.EndTime = this.EndDate.Text.Trim();
            // Unlike the other paged queries, this one requests the busy indicator without
            // checking IsBusy first.
            IPRUtil.RequestWaitLoading(busyCtrl, "正在加载...");
            DBServiceControl service = new DBServiceControl();
            service.ResultSelectInitWareListHandler = (jsonString) =>
            {
                IPRUtil.HandlerResultWaitLoading(busyCtrl);
                if (IPRUtil.IsJsonStringSuccess(jsonString))
                {
                    // The reply carries "Page" and "ShareWares". The page info updates the labels
                    // and PageIndex before the grid is filled.
                    JsonData json = JsonMapper.ToObject(jsonString);
                    HandlerPageInfo(IPRUtil.JsonToObject<PageInfo>(json["Page"].ToJson(), new PageInfo()));
                    this.AppDataGrid.ItemsSource = IPRUtil.JsonToObject<List<OnlineBuyInitWare>>(json["ShareWares"].ToJson(), new List<OnlineBuyInitWare>());
                }
            };
            Dictionary<string, Object> jsonParam = new Dictionary<string, object>();
            jsonParam.Add("issueOrPriorQuery", condition);
            service.AllHttpRequest(jsonParam, 98);
        }

        /// <summary>
        /// Acts on the row selected in the app grid. It does nothing without a selection or if the
        /// user declines. On success it reloads the current page and then shows the server's
        /// message.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            if (sender is Button)
            {
                OnlineBuyInitWare result = this.AppDataGrid.SelectedItem as OnlineBuyInitWare;
                if (result != null && IPRApp.SharedInstance.ShowConfirm("确认撤销?", "提示框"))
                {
                    IPRUtil.RequestWaitLoading(busyCtrl, "正在加载...");
                    DBServiceControl service = new DBServiceControl();
                    service.ResultOnlineBuyCancelHandler = (jsonString) =>
                    {
                        IPRUtil.HandlerResultWaitLoading(busyCtrl);
                        ResultStatus status = IPRUtil.JsonToObject<ResultStatus>(jsonString, new ResultStatus());
                        if (IPRUtil.IsResultStatusSuccess(status))
                        {
                            SelectAppInfo();
                            IPRApp.SharedInstance.ShowAlert(status.SuccMsg);
                        }
                    };
                    Dictionary<String, Object> jsonParam = new Dictionary<String, Object>();
                    jsonParam.Add("onlineBuyInitWare", result);
                    service.AllHttpRequest(jsonParam, DBServiceControlSwitch.OnlineBuyCancel_Request);
                }
            }
        }

        private void AppDataGrid_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The menu is cleared first, so a click on empty space or on a row that cannot be
            // cancelled shows no menu left over from an earlier row.
            this.AppDataGrid.ContextMenu = null;
            object row = IPRUtil.GetElementFromPoint(sender as ItemsControl, e.GetPosition(sender as ItemsControl));
            if (row != null)
            {
                this.AppDataGrid.SelectedItem = row;
                OnlineBuyInitWare result = this.AppDataGrid.SelectedItem as OnlineBuyInitWare;
                // Only rows with Ex_flag below 2, such as 0 or 1, get the cancel item. The closure
                // captures this row's object, so the menu cancels the row that was clicked.
                if (result.Ex_flag < 2)
                {
                    Dictionary<String, RoutedEventHandler> menuItemDic = new Dictionary<string, RoutedEventHandler>();
                    menuItemDic.Add("申购撤销", (a, b) =>
                    {
                        if (IPRApp.SharedInstance.ShowConfirm("确认撤销?", "提示框"))
                        {
                            IPRUtil.RequestWaitLoading(busyCtrl, "正在加载...");
                            DBServiceControl service = new DBServiceControl();
                            service.ResultOnlineBuyCancelHandler = (jsonString) =>
                            {
                                IPRUtil.HandlerResultWaitLoading(busyCtrl);
                                ResultStatus status = IPRUtil.JsonToObject<ResultStatus>(jsonString, new ResultStatus());
                                if (IPRUtil.IsResultStatusSuccess(status))
                                {
                                    SelectAppInfo();
                                    IPRApp.SharedInstance.ShowAlert(status.SuccMsg);
                                }
                            };
                            Dictionary<String, Object> jsonParam = new Dictionary<String, Object>();
                            jsonParam.Add("onlineBuyInitWare", result);
                            service.AllHttpRequest(jsonParam, DBServiceControlSwitch.OnlineBuyCancel_Request);
                        }
                    });
                    this.AppDataGrid.ContextMenu = IPRUtil.CreateContextMenu(menuItemDic, true);
                }
            }
        }
        /// <summary>
        /// 新股配售结果
        /// </summary>
        private void SelectMatchInfo()
        {
            // Same paging and date conditions as the app query, but the rows are read from "Phs".
            condition.Deal_num = AppDataCenter.SharedInstance.TraderId;
            condition.PageIndex = this.PageIndex;
            condition.PageSize = this.DefultPageSize;
            condition.BeginTime = this.StartDate.Text.Trim();
            condition.EndTime = this.EndDate.Text.Trim();
            if (!busyCtrl.IsBusy)
            {
                IPRUtil.RequestWaitLoading(busyCtrl, "正在加载...");
            }
            DBServiceControl service = new DBServiceControl();
            service.resultAssginDataHandler = (jsonString) =>
            {
                IPRUtil.HandlerResultWaitLoading(busyCtrl);
                if (IPRUtil.IsJsonStringSuccess(jsonString))
                {
                    JsonData json = JsonMapper.ToObject(jsonString);
                    HandlerPageInfo(IPRUtil.JsonToObject<PageInfo>(json["Page"].ToJson(), new PageInfo()));
                    this.MatchDataGrid.ItemsSource = IPRUtil.JsonToObject<List<OnlineBuyInitWare>>(json["Phs"].ToJson(), new List<OnlineBuyInitWare>());
                }
            };
            Dictionary<string, Object> jsonParam1 = new Dictionary<string, object>();
            jsonParam1.Add("issueOrPriorQuery", condition);
            service.AllHttpRequest(jsonParam1, DBServiceControlSwitch.SelectIssueOrPriorApply);
        }

        /// <summary>
        /// 已摇中新股
        /// </summary>
        private void SelectSelectedInfo()
        {
            // Same conditions again; the rows are read from "Bsums" and the request uses
            // DBServiceControlSwitch.OnlineBuyCancel.
            condition.Deal_num = AppDataCenter.SharedInstance.TraderId;
            condition.PageIndex = this.PageIndex;
            condition.PageSize = this.DefultPageSize;
            condition.BeginTime = this.StartDate.Text.Trim();
            condition.EndTime = this.EndDate.Text.Trim();
            if (!busyCtrl.IsBusy)
            {
                IPRUtil.RequestWaitLoading(busyCtrl, "正在加载...");
            }
            DBServiceControl service = new DBServiceControl();
            service.resultBallotDetailHandler = (jsonString) =>
            {
                IPRUtil.HandlerResultWaitLoading(busyCtrl);
                if (IPRUtil.IsJsonStringSuccess(jsonString))
                {
                    JsonData json = JsonMapper.ToObject(jsonString);
                    HandlerPageInfo(IPRUtil.JsonToObject<PageInfo>(json["Page"].ToJson(), new PageInfo()));
                    this.SelectedDataGrid.ItemsSource = IPRUtil.JsonToObject<List<OnlineBuyInitWare>>(json["Bsums"].ToJson(), new List<OnlineBuyInitWare>());
                }
            };
            Dictionary<string, Object> jsonParam1 = new Dictionary<string, object>();
            jsonParam1.Add("issueOrPriorQuery", condition);
            service.AllHttpRequest(jsonParam1, DBServiceControlSwitch.OnlineBuyCancel);
        }

        /// <summary>
        /// Stores the server's page number and shows the page count as the ceiling of the total
        /// divided by 10. A total of 25 gives 2 + 1 = 3, a total of 20 gives 2, and any total of 10
        /// or fewer, including 0, shows 1.
        /// </summary>
        private void HandlerPageInfo(PageInfo pageInfo)
        {
            this.pageIndexLabel.Content = pageInfo.PageIndex.ToString();
            this.PageIndex = pageInfo.PageIndex;
            int totalCount = pageInfo.TotalCount;
            if (totalCount > DefultPageSize)
            {
                this.totalCountLabel.Content = ((totalCount % DefultPageSize > 0 ? 1 : 0) + (totalCount / DefultPageSize)).ToString();
            }
            else
            {
                this.totalCountLabel.Content = "1";
            }
        }

        /// <summary>
        /// Reruns the current paged tab with the edited dates, keeping the current PageIndex rather
        /// than resetting it. The sale and money tabs are not affected.
        /// </summary>
        private void Query_Click(object sender, RoutedEventArgs e)
        {
            if (AppButton.Marked)
            {
                SelectAppInfo();
            }
            else if (MatchButton.Marked)
            {
                SelectMatchInfo();
            }
            else if (SelectedButton.Marked)
            {
                SelectSelectedInfo();
            }
        }
        #endregion
    }
}
