/*
 * The main trading window. A left menu puts the subscription, order, query, money in/out and info
 * pages into the right grid. The top grid shows one of four quote lists, a K-line or trend chart
 * for the selected ware, or the share information page. A collapsible trade row holds the
 * lock/login page, and a paged tick panel shows deals. Keys reach a window message hook: Esc, F5
 * and F10 as hotkeys while the window is active, and the rest as key-down messages. Each key is
 * throttled to one action per 200 ms and routed by CurrentViewIndex, CurrentIsDoOrderPage and the
 * list currently shown. On load the window chains the user info, bank list and notice queries and
 * starts a one-second clock, and its exit paths shut the trade, quote and websocket connections
 * before restarting or ending the process.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using TradeClient.DataCenter;
using TradeClient.UserInterface.InOutManager;
using TradeClient.UserInterface.CommonTrade;
using System.ComponentModel;
using TradeClient.UserInterface.TopMenu.Price;
using TradeClient.NetWork;
using TradeClient.Controllers;
using TradeClient.UserInterface.TopMenu.Settingz;
using TradeClient.UserInterface.KLine;
using TradeClient.UserInterface.CustomViews;
using TradeClient.UserInterface.SelectFunction;
using TradeClient.UserInterface.ModifyInfo;
using TradeClient.Utils;
using System.Windows.Media.Animation;
using TradeClient.Model;
using System.Windows.Markup;
using System.Diagnostics;
using PELVONOR;
using PELVONOR.Utils;
using TradeClient.UserInterface.TopMenu.SysMsg;

namespace TradeClient.UserInterface
{
    /// <summary>
    /// IPRMainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class IPRMainWindow : Window
    {
        /// <summary>
        /// The Enter, Up, Down and Esc values are the Windows virtual-key codes of those keys, and
        /// the letter values equal the ASCII capitals. WndProc compares the low 32 bits of wParam
        /// against these numbers. A_HOTKEYID and Z_HOTKEYID also bound the letter range (65 to 90)
        /// that is passed through untouched while a text or password box has focus.
        /// </summary>
        private const int ENTER_HOTKEYID = 13;
        private const int UP_HOTKEYID = 38;
        private const int DOWN_HOTKEYID = 40;
        private const int ESC_HOTKEYID = 27;
        private const int F5_HOTKEYID = 0x74;		// F5
        private const int F10_HOTKEYID = 0x79;		// F10
        private const int F1_HOTKEYID = 0x70;		// F1
        private const int F2_HOTKEYID = 0x71;		// F2
        private const int F3_HOTKEYID = 0x72;       // F3
        private const int F4_HOTKEYID = 0x73;		// F4
        private const int A_HOTKEYID = 65;//A
        private const int E_HOTKEYID = 69;//E
        private const int R_HOTKEYID = 82;//R
        private const int W_HOTKEYID = 87;//W
        private const int Z_HOTKEYID = 90;//Z
        private const int X_HOTKEYID = 88;//X
        private const int C_HOTKEYID = 67;//C
        private const int V_HOTKEYID = 86;//V
        private const int B_HOTKEYID = 66;//B
        private const int D_HOTKEYID = 68;//D
        private const int N_HOTKEYID = 78;//N

        /// <summary>
        /// Win32 imports. RegisterHotKey binds a key plus modifier flags (0 here) to the window
        /// handle, so the key arrives as WM_HOTKEY even when another control or program would
        /// receive it. UnregisterHotKey releases the binding under the same id.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, UInt32 fsModifiers, UInt32 vk);
        [DllImport("user32.dll")]
        public static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        /// <summary>
        /// Backing field of the lazily created singleton. BackToLoginWindow resets it to null, so
        /// the next SharedInstance read builds a new window.
        /// </summary>
        private static IPRMainWindow _sharedMainWindow = null;
        /// <summary>
        /// The four list pages are kept once created so that their tab and row selections survive
        /// switching between them. Each is created on first access by its property.
        /// </summary>
        private IPRWareQuotListPage _wareQuotListView = null;
        private IPRWareQuotListPage _wareQuotRankListView = null;
        private IPRWareQuotListPage _userFavQuotListView = null;
        private IPRWareQuotListPage _indexQuotListView = null;
        /// <summary>
        /// Kept so that the chart button reuses an open window instead of opening a second one. A
        /// closed window reports IsLoaded false and is replaced.
        /// </summary>
        private UserChartSumWindow userChartSumWindow;

        private CoreWareModel _currentWare;
        private IPROrderPage _orderPanel;
        public Brush greenBrush = new SolidColorBrush(Color.FromRgb(0, 231, 0));
        public Brush redBrush = Brushes.Red;
        private SelectSysMsgWindow selectSysMsgWindow;

		/// <summary>
		/// Callbacks for the step after the bank list query. Window_Loaded sets both so that the
		/// system notice query runs whether the bank list succeeded or failed.
		/// </summary>
		internal PELVONORHttpManager.OnSuccessEventHandle sbSuccHander;

        internal PELVONORHttpManager.OnFailedEventHandle sbFailHander;

        /// <summary>
        /// Values assigned in this class: 0 quote list, 1 subscription page, 2 to 6 the entrust
        /// buy, entrust sell, market buy, market sell and pre-order modes, and 11 for any other
        /// page or dialog. HandleEnterAction and the Up/Down keys act only on 0 to 6.
        /// </summary>
        public int CurrentViewIndex = 0;//当前显示的主页控件的类型 0--行情文件 2--预埋单和委托等页面
        /// <summary>
        /// When these are set, Enter closes the open result window or message dialog before it does
        /// anything else.
        /// </summary>
        public IPROrderResultWindow retHandleOrderWin = null;//委托结果
        public MessageDialog retMessageDialog = null;//提示弹窗
        public bool IsDownSectionDown = false;//是否是点击的下半区域（下下半区域）


        /// <summary>
        /// The page object last chosen from the left menu. UpdateBottomUserMoneyInfo writes the
        /// available money into it when it is the money in/out or subscription page. It becomes
        /// null when switching between order modes, because that path sets no new page.
        /// </summary>
        private object LeftMenuWindow = null;

        /// <summary>
        /// 行情是否处于分时界面
        /// </summary>
        private bool IsTrendPeriodOfCurrnetPage = false;
        /// <summary>
        /// 当前页面是否是下单页面
        /// </summary>
        private bool CurrentIsDoOrderPage = false;
        /// <summary>
        /// 当前选中的商品是否属于自选行情
        /// </summary>
        private bool IsMySelfQuot = false;
        /// <summary>
        /// 当前显示的行情列表页面
        /// </summary>
        private IPRWareQuotListPage QuotListPageShown = null;

        /// <summary>
        /// Time of the last key action that WndProc accepted. DelKeyAction rejects keys within 200
        /// ms of it.
        /// </summary>
        private System.DateTime lastTime = System.DateTime.Now;

        /// <summary>
        /// Time of the last refresh click, as ticks. Starting at zero lets the first click always
        /// pass the two-second check.
        /// </summary>
        private TimeSpan currentTime = new TimeSpan(0);

        /// <summary>
        /// Registers this window as the app's owner window for dialogs, then builds the left menu,
        /// which also shows the subscription page.
        /// </summary>
        public IPRMainWindow()
        {
            InitializeComponent();
            this.Title = Properties.Resources.MyAppName;
            IPRApp.SharedInstance.OwnerWindow = this;
            InitLeftMenuGrid();
        }

        /// <summary>
        /// Lazily creates the single main window on first access. Callers that must not create it
        /// check IsCreatedInstance first.
        /// </summary>
        public static IPRMainWindow SharedInstance
        {
            get
            {
                if (_sharedMainWindow == null)
                {
                    _sharedMainWindow = new IPRMainWindow();
                }
                return _sharedMainWindow;
            }
        }

        public static bool IsCreatedInstance()
        {
            return _sharedMainWindow != null;
        }

        /// <summary>
        /// One order page is shared by all five order modes. Switching modes only toggles its grids
        /// and its order type, so typed values and state stay on the same instance.
        /// </summary>
        public IPROrderPage OrderPage
        {
            get
            {
                if (_orderPanel == null)
                {
                    _orderPanel = new IPROrderPage();
                }
                return _orderPanel;
            }
        }

        internal IPRWareQuotListPage WareQuotListView
        {
            get
            {
                if (_wareQuotListView == null)
                {
                    _wareQuotListView = new IPRWareQuotListPage(this);
                }
                return _wareQuotListView;
            }
        }

        internal IPRWareQuotListPage UserFavWareQuotListView
        {
            get
            {
                if (_userFavQuotListView == null)
                {
                    _userFavQuotListView = new IPRWareQuotListPage(this);
                }
                return _userFavQuotListView;
            }
        }

        internal IPRWareQuotListPage WareQuotRankListView
        {
            get
            {
                if (_wareQuotRankListView == null)
                {
                    _wareQuotRankListView = new IPRWareQuotListPage(this);
                }
                return _wareQuotRankListView;
            }
        }

        internal IPRWareQuotListPage IndexQuotListView
        {
            get
            {
                if (_indexQuotListView == null)
                {
                    _indexQuotListView = new IPRWareQuotListPage(this);
                }
                return _indexQuotListView;
            }
        }

        /// <summary>
        /// Setting a ware forwards its id to the order control only when AppDataCenter knows a
        /// non-zero market for it, so wares without a market do not change the order form. Null is
        /// stored without any notification.
        /// </summary>
        internal CoreWareModel CurrentWare
        {
            get
            {
                return _currentWare;
            }
            set
            {
                _currentWare = value;
                if (_currentWare != null)
                {
                    //当商品改变时，通知下单页面及时响应切换
                    if (AppDataCenter.SharedInstance.GetWareMarketIdByWareId(_currentWare.M_cWare)!=0)
                    {
                        OrderPage.orderCtrl.MakeSelectWare(_currentWare.M_cWare);
                    }
                }
            }
        }

        private void InitLeftMenuGrid()
        {
            // The position of each entry in this list matters. WndProc reaches entries by index: 1
            // is entrust buy (F1), 2 is entrust sell (F2) and 6 is trade query (F4). The Tag
            // strings are the keys that HandlerLeftStackPanel switches on.
            List<MyMenuClass> mylist = new List<MyMenuClass> {
                new MyMenuClass(){ContentName = "商品申购",TagInfo = "apply",ImageUri = "/Images/left_menu/apply.png"},
                new MyMenuClass(){ContentName = "委托买入[F1]",TagInfo = "entrustbuy",ImageUri = "/Images/left_menu/buy.png"},
                new MyMenuClass(){ContentName = "委托卖出[F2]",TagInfo = "entrustsale",ImageUri = "/Images/left_menu/sale.png"},
                new MyMenuClass(){ContentName = "市价买入",TagInfo = "marketbuy",ImageUri = "/Images/left_menu/buy.png"},
                new MyMenuClass(){ContentName = "市价卖出",TagInfo = "marketsale",ImageUri = "/Images/left_menu/sale.png"},
                new MyMenuClass(){ContentName = "预埋单",TagInfo = "preorder",ImageUri = "/Images/left_menu/cancel.png"},
                new MyMenuClass(){ContentName = "交易查询[F4]",TagInfo = "trade",ImageUri = "/Images/left_menu/trade.png"},                
                new MyMenuClass(){ContentName = "出 入 金",TagInfo = "takegoods",ImageUri = "/Images/left_menu/takeGoods.png"}, 
                new MyMenuClass(){ContentName = "信    息",TagInfo = "info",ImageUri = "/Images/left_menu/info.png"}
            };

            // Each entry becomes a horizontal panel holding a 20x20 icon and its label as the
            // second child. The highlight helpers depend on that layout.
            foreach (MyMenuClass menu in mylist)
            {
                StackPanel spl = new StackPanel();
                spl.Orientation = Orientation.Horizontal;
                spl.Tag = menu.TagInfo;
                spl.MouseDown += new MouseButtonEventHandler(StackPanel_MouseLeftButtonDown);

                Image img = new Image();
                img.Width = 20;
                img.Height = 20;
                img.Source = new BitmapImage(new Uri(menu.ImageUri, UriKind.RelativeOrAbsolute));
                spl.Children.Add(img);

                TextBlock tb = new TextBlock();
                tb.Margin = new Thickness(3, 0, 0, 0);
                tb.Text = menu.ContentName;
                tb.Width = 80;
                tb.VerticalAlignment = VerticalAlignment.Center;
                spl.Children.Add(tb);
                MyStackPanel.Children.Add(spl);
            }
            // Starts with the first entry highlighted and its subscription page shown in the right
            // grid, matching the CurrentViewIndex of 0 set for the quote list.
            SetMyStackPanelChidlrenStyle(MyStackPanel.Children[0] as StackPanel);
            rightGrid.Children.Clear();
            Frame f = new Frame();
            f.NavigationUIVisibility = NavigationUIVisibility.Hidden;
            this.LeftMenuWindow = new OnlineBuyWarePage();
            f.Navigate(this.LeftMenuWindow);
            rightGrid.Children.Add(f);
        }

        /// <summary>
        /// The handler is attached to MouseDown, so any mouse button selects the menu entry.
        /// </summary>
        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender != null && sender is StackPanel)
            {
                StackPanel spl = sender as StackPanel;
                HandlerLeftStackPanel(spl);
            }
        }

        /// <summary>
        /// Also used by the F1, F2 and F4 hotkeys. The entry is highlighted before the Tag decides
        /// the page, so an unknown Tag still moves the highlight but shows nothing new.
        /// </summary>
        internal void HandlerLeftStackPanel(StackPanel block)
        {
            Object page = null;
            ClearMyStackPanelChildrenBackGround();
            SetMyStackPanelChidlrenStyle(block);
            switch (block.Tag.ToString())
            {
                    #region 菜单1
                case "apply":
                    page = new OnlineBuyWarePage();
                    this.CurrentIsDoOrderPage = false;
                    CurrentViewIndex = 1;
                    break;
                    #endregion
                    #region 菜单2
                case "entrustbuy":
                case "entrustsale":
                case "marketbuy":
                case "marketsale":
                case "preorder":
                    // Pre-order mode shows the pre-order grids of the shared order page, and the
                    // other four modes show the normal order grids.
                    if (block.Tag.ToString() == "preorder")
                    {
                        OrderPage.OrderTopGrid.Visibility = Visibility.Collapsed;
                        OrderPage.OrderBottomGrid.Visibility = Visibility.Collapsed;
                        OrderPage.PreOrderTopGrid.Visibility = Visibility.Visible;
                        OrderPage.PreOrderBottomGrid.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        OrderPage.OrderTopGrid.Visibility = Visibility.Visible;
                        OrderPage.OrderBottomGrid.Visibility = Visibility.Visible;
                        OrderPage.PreOrderTopGrid.Visibility = Visibility.Collapsed;
                        OrderPage.PreOrderBottomGrid.Visibility = Visibility.Collapsed;
                    }

                    // The order page frame is built only when coming from a non-order page. Later
                    // switches among order modes leave page null, which skips the frame rebuild
                    // below and only changes the order type.
                    if (!this.CurrentIsDoOrderPage)
                    {
                        page = OrderPage;
                        this.CurrentIsDoOrderPage = true;
                        rightGrid.Children.Clear();
                        Frame frame = new Frame();
                        frame.NavigationUIVisibility = NavigationUIVisibility.Hidden;
                        frame.Navigate(page);
                        rightGrid.Children.Add(frame);
                    }
                    // EntrustBuy is the fallback order type. The inner switch covers all five tags
                    // of this case group, so the fallback is not reached from here.
                    IPROrderControl.DoOrderType type = IPROrderControl.DoOrderType.EntrustBuy;
                    switch (block.Tag.ToString())
                    {
                        case "entrustbuy":
                            type = IPROrderControl.DoOrderType.EntrustBuy;
                            CurrentViewIndex = 2;
                            break;
                        case "entrustsale":
                            type = IPROrderControl.DoOrderType.EntrustSale;
                            CurrentViewIndex = 3;
                            break;
                        case "marketbuy":
                            type = IPROrderControl.DoOrderType.MarketBuy;
                            CurrentViewIndex = 4;
                            break;
                        case "marketsale":
                            type = IPROrderControl.DoOrderType.MarketSale;
                            CurrentViewIndex = 5;
                            break;
                        case "preorder":
                            type = IPROrderControl.DoOrderType.PreOrder;
                            CurrentViewIndex = 6;
                            break;
                        default:
                            break;
                    }
                    // Presses the matching order type button on the page so that the form switches
                    // mode as if the user had clicked it.
                    OrderPage.HandInvokeDoOrderTypeButton(type);
                    break;
                    #endregion
                    #region 菜单3
                case "trade":
                    page = new SelectFuncPage();
                    this.CurrentIsDoOrderPage = false;
                    CurrentViewIndex = 11;
                    break;
                    #endregion
                    #region 菜单4
                case "takegoods":
                    page = new DALNOMEXInOutMoneyPage();
                    this.CurrentIsDoOrderPage = false;
                    CurrentViewIndex = 11;
                    break;
                    #endregion
                    #region 菜单5
                case "info":
                    page = new IPRModifyInfoPage();
                    this.CurrentIsDoOrderPage = false;
                    CurrentViewIndex = 11;
                    break;
                    #endregion
                default:
                    break;
            }

            this.LeftMenuWindow = page;

            // Order pages were already placed above. Every other entry gets a new page instance in
            // a fresh frame, so the subscription, query, money and info pages reload each time
            // they are picked.
            if ((page != null) && (!this.CurrentIsDoOrderPage))
            {
                rightGrid.Children.Clear();
                Frame f = new Frame();
                f.NavigationUIVisibility = NavigationUIVisibility.Hidden;
                f.Navigate(page);
                rightGrid.Children.Add(f);
            }
            PELVONORLog.Info("StackPanel_MouseLeftButtonDown.....CurrentViewIndex + " + CurrentViewIndex);
        }

        /// <summary>
        /// Assumes every menu child is a StackPanel whose second child is the TextBlock, as
        /// InitLeftMenuGrid builds them.
        /// </summary>
        private void ClearMyStackPanelChildrenBackGround()
        {
            foreach (StackPanel panel in MyStackPanel.Children)
            {
                panel.Background = Brushes.White;
                (panel.Children[1] as TextBlock).Foreground = Brushes.Black;
            }
        }

        /// <summary>
        /// Highlight of the selected entry: blue background with white label text. It expects the
        /// same two-child layout as the method above.
        /// </summary>
        private void SetMyStackPanelChidlrenStyle(StackPanel panel)
        {
            panel.Background = Brushes.DeepSkyBlue;
            (panel.Children[1] as TextBlock).Foreground = Brushes.White;
        }

        /// <summary>
        /// Wires the top buttons, selects the quote list, shows the connection state and dates,
        /// starts the clock, and then starts the account and notice queries.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Login_user_label.Content = " 客户 " + AppDataCenter.SharedInstance.TraderId + " 登录";
            // Locking shuts the trade channel and clears the stored password. TradeButton_Click
            // then sees no password and shows the login form instead of just toggling the row.
            LockBtn.Click += (lockSender, lockArgs) =>//锁定系统
            {
                this.CurrentViewIndex = 11;
                IPRRequstManager.SharedTraderRequestManager.TSShutDown();
                AppDataCenter.SharedInstance.PassWord = "";
                tradeGrid.Children.Clear();
                tradeGrid.ColumnDefinitions.Clear();
                Frame ft = new Frame();
                ft.NavigationUIVisibility = NavigationUIVisibility.Hidden;
                ft.Navigate(new IPRLockSystemPage(false));
                tradeGrid.Children.Add(ft);
                // The lock page shows in the trade row, which stays closed (height 0) until opened.
                tradeRowDefinition.Height = new GridLength(IPRConfig.TRADER_GRID_HEIGHT);
            };

            // One chart window at a time. A window that was closed is no longer loaded and is
            // replaced by a new one.
            ChartBtn.Click += (chartSender, chartArgs) =>//账户图
            {
                this.CurrentViewIndex = 11;
                if ((userChartSumWindow == null) || (!userChartSumWindow.IsLoaded))
                {
                    this.userChartSumWindow = new UserChartSumWindow();
                    userChartSumWindow.Owner = this;
                    userChartSumWindow.Show();
                }
                else
                {
                    userChartSumWindow.Activate();
                }
            };

            // The exit dialog is modal, so the main window is blocked until the dialog closes.
            LoginOutBtn.Click += (logoutSender, logoutArgs) =>//退出系统
            {
                this.CurrentViewIndex = 11;

                PELVONORSafeExitWindow dialog = new PELVONORSafeExitWindow()
                {
                    Owner = this
                };
                dialog.ShowDialog();
            };


            // Toggles the trade row open or closed and always puts a fresh lock page in it, built
            // with true, whereas the lock button and TradeButton_Click build it with false.
            LoginTradeButton.Click += (loginSender, loginArgs) =>
            {
                this.CurrentViewIndex = 11;
                AppDataCenter.SharedInstance.MainWindow.gridSplitter.Visibility = Visibility.Visible;
                AppDataCenter.SharedInstance.MainWindow.tradeGrid.Visibility = Visibility.Visible;
                if (tradeRowDefinition.Height.Value > 0)
                {
                    tradeRowDefinition.Height = new GridLength(0);
                }
                else
                {
                    tradeRowDefinition.Height = new GridLength(IPRConfig.TRADER_GRID_HEIGHT);
                }
                IPRLockSystemPage lockPage = new IPRLockSystemPage(true);
                tradeGrid.Children.Clear();
                tradeGrid.ColumnDefinitions.Clear();
                Frame ft = new Frame();
                ft.NavigationUIVisibility = NavigationUIVisibility.Hidden;
                ft.Navigate(lockPage);
                tradeGrid.Children.Add(ft);
            };

			// Called with null event args so that it runs as code rather than as a click.
			// CurrentViewIndex keeps its initial 0 and the market list is shown first.
			TimeSpanButton_Click(this.QuotTimeSpanButton, null);
			// The websocket opened at the splash, before this window could show its status.
			UpdateRunStatus(WebSocketBase.GetInstanceManager.isRun() ? 1 : 2);


            // Both dates are stored as integers and formatted through IPRUtil, with the cast to
            // uint. The trade date is shown separately from the calendar date.
            CurrentTradeDateLabel.Content = IPRUtil.UInt32DateToYYYYMMDDFromUInt32((uint)AppDataCenter.SharedInstance.CurrentTradeDate);
            CurrentDateLabel.Content = IPRUtil.UInt32DateToYYYYMMDDFromUInt32((uint)AppDataCenter.SharedInstance.CurrentDate);

            // Requests the server time, and then starts the local one-second clock that advances
            // it between updates through UpdateQSTime.
            CoreQuotControl.GetInstance.SelectQSTime();
            InitDispatcherTimer();

            // A trader id of 0 skips the money query, and with it the trade channel login that
            // runs from that query's success callback.
            if (AppDataCenter.SharedInstance.TraderId != 0)
            {
                //查询资金账户，查询成功的回调中将执行交易通道登录
                CoreMoneyControl.GetInstance.SelectMoneyByTraderId(AppDataCenter.SharedInstance.TraderId, null);
            }

			// Runs the notice query after the bank list step, whether that step succeeded or
			// failed. Both calls pass null handlers, so the notice query is the last link in the
			// chain.
			sbSuccHander = delegate(string retMsg, byte[] dataBytes)
			{
				SelectPublishMsg(null, null);
			};
			sbFailHander = delegate(string failMsg)
			{
				SelectPublishMsg(null, null);
			};
			// Startup chain: the user info query runs first, and either of its outcomes starts the
			// bank list query, which then leads to the notice query.
			SelectUserInfo((string retMsg, byte[] dataBytes) =>
			{
				SelectSupportBank(sbSuccHander, sbFailHander);
			}, (string failMsg) =>
			{
				SelectSupportBank(sbSuccHander, sbFailHander);
			});
        }

        /// <summary>
        /// Handler shared by every period and list button in the top bar. Code calls it with e null
        /// to reuse a button's logic without changing CurrentViewIndex.
        /// </summary>
        private void TimeSpanButton_Click(object sender, RoutedEventArgs e)
        {
            if (e != null)
            {
                //点击按钮之后立马将页面状态变为行情页面，防止热键不响应
                this.CurrentViewIndex = 0;
            }
            PELVONORLog.Info("TimeSpanButton_Click.....CurrentViewIndex + " + CurrentViewIndex);
            // Clicking any of these buttons hides the tick panel and moves the selected state to
            // this button alone.
            if (sender != null && sender is TimeSpanButton)
            {
                DealDetailGrid.Visibility = Visibility.Collapsed;
                this.ClearTimeSpanButtonSelectedState();
                TimeSpanButton button = sender as TimeSpanButton;
                // Only the trend button counts as the trend page. F5 uses this flag to toggle
                // between the trend chart and the one-minute K-line.
                if (button.Name == "KLineTimeSpanButton")
                {
                    IsTrendPeriodOfCurrnetPage = true;
                }
                else
                {
                    IsTrendPeriodOfCurrnetPage = false;
                }
                // Period buttons carry their period in Tag and always chart the selected ware of
                // the active source list. List buttons and the trend button have no Tag and are
                // told apart by Name.
                object tag = button.Tag;
                button.IsSelected = true;
                // Buttons whose Tag parses as an int pass that period straight to the K-line page,
                // in the chart toolbar's codes (minutes; 1500 day, 1600 week, 1700 month). Buttons
                // without a Tag are handled by name below. A Tag that fails to parse is ignored.
                if (tag != null)
                {
                    //能直接转换为时间跨度的居多数都走此逻辑
                    try
                    {
                        int period = Int32.Parse(tag.ToString());
                        this.ShowKLineOfCurrentSelectedWare(period);
                    }
                    catch
                    {
                    }
                }
                else
                {
                    //否则需要单独判断
                    Page currentPage = null;
                    // Dropping KLineCtrl makes ShowKLineOfCurrentSelectedWare build a new chart
                    // later, and lets the Up and Down keys act on the list.
                    if (button.Name == "QuotTimeSpanButton")
                    {
                        //如果当前显示的是K线页面，先释放资源
                        AppDataCenter.SharedInstance.KLineCtrl = null;
                        currentPage = WareQuotListView;
                        // Coming back from favourites, the current ware is taken from the row
                        // selected in the market list's active tab, so the order form follows the
                        // list that is about to show.
                        if (this.IsMySelfQuot)
                        {
                            //自选行情切换到行情之后，保持选中商品存在
                            DataGrid dataGrid = ((WareQuotListView.MarketTabControl.SelectedItem as TabItem).Content as WareQuotListControl)
                                                 .WareQuotDataGrid;
                            if (dataGrid.SelectedItem != null && dataGrid.SelectedItem is CoreWareModel)
                            {
                                this.CurrentWare = dataGrid.SelectedItem as CoreWareModel;
                            }
                        }
                        this.IsMySelfQuot = false;
                    }
                    else if (button.Name == "MySelfTimeSpanButton")
                    {
                        //如果当前显示的是K线页面，先释放资源
                        AppDataCenter.SharedInstance.KLineCtrl = null;
                        currentPage = UserFavWareQuotListView;
                        // Coming from any other list, the current ware is taken from the row
                        // selected in the active favourites tab.
                        if (!this.IsMySelfQuot)
                        {
                            //自选行情切换到行情之后，保持选中商品存在
                            DataGrid dataGrid = ((UserFavWareQuotListView.MarketTabControl.SelectedItem as TabItem).Content as WareQuotListControl)
                                                 .WareQuotDataGrid;
                            if (dataGrid.SelectedItem != null && dataGrid.SelectedItem is CoreWareModel)
                            {
                                this.CurrentWare = dataGrid.SelectedItem as CoreWareModel;
                            }
                        }
                        this.IsMySelfQuot = true;
                    }
                    else if (button.Name == "RankTimeSpanButton")
                    {
                        AppDataCenter.SharedInstance.KLineCtrl = null;
                        // Sorted by rise each time it is shown.
                        WareQuotRankListView.RankWareRefresh();
                        // Rank and index do not change IsMySelfQuot.
                        // ShowKLineOfCurrentSelectedWare uses QuotListPageShown to pick these
                        // lists as the chart source.
                        currentPage = WareQuotRankListView;
                    }
                    else if (button.Name == "IndexTimeSpanButton")
                    {
                        AppDataCenter.SharedInstance.KLineCtrl = null;
                        currentPage = IndexQuotListView;
                    }
                    else if (button.Name == "KLineTimeSpanButton")
                    {
                        // KLineCtrl is cleared first, so a new trend chart with period 1 is always
                        // built rather than the period of an existing chart being changed.
                        AppDataCenter.SharedInstance.KLineCtrl = null;
                        this.ShowKLineOfCurrentSelectedWare(1,true);
                    }
                    //涉及到页面的切换放在这里
                    if (currentPage != null)
                    {
                        // Remembers which list page is on screen. Up, Down and Enter use it to
                        // find the data grid of its selected tab.
                        QuotListPageShown = currentPage as IPRWareQuotListPage;
                        TopGrid.Children.Clear();
                        Frame mainFrame = new Frame();
                        mainFrame.NavigationUIVisibility = NavigationUIVisibility.Hidden;
                        mainFrame.Navigate(currentPage);
                        TopGrid.Children.Add(mainFrame);
                    }
                }
            }
        }

        /// <summary>
        /// Picks the chart source list: the market list by default, favourites when IsMySelfQuot is
        /// set, and the rank or index list when that list is shown. Nothing happens when the source
        /// list has no selected row.
        /// </summary>
        private void ShowKLineOfCurrentSelectedWare(int timeSpan,bool isTrend=false)
        {
            if (WareQuotListView != null)
            {
                WareQuotListControl wareQuotListControl = WareQuotListView.GetCurrentWareQuotListControl();
                if (IsMySelfQuot&&UserFavWareQuotListView != null)
                {
                    wareQuotListControl = UserFavWareQuotListView.GetCurrentWareQuotListControl();
                }
                // The rank and index lists are the source while one of them is the list shown.
                if (QuotListPageShown == WareQuotRankListView || QuotListPageShown == IndexQuotListView)
                {
                    wareQuotListControl = QuotListPageShown.GetCurrentWareQuotListControl();
                }
                if (wareQuotListControl != null && wareQuotListControl.WareQuotDataGrid.SelectedIndex != -1)
                {
                    // With no chart on show, a new chart page is built for the selected ware and
                    // replaces the top grid content. With a chart already showing, only its period
                    // changes, and the chart keeps the ware it was built for.
                    if (AppDataCenter.SharedInstance.KLineCtrl == null)
                    {
                        // The period is narrowed to Int16. The Tag values used here (1 to 1700) fit
                        // that type.
                        AppDataCenter.SharedInstance.KLineCtrl = new IPRQuotKLinePage(wareQuotListControl.WareQuotDataGrid.SelectedItem as CoreWareModel, (Int16)timeSpan)
                        {
                            IsTrend = isTrend,
                        };
                        TopGrid.Children.Clear();
                        Frame mainFrame = new Frame();
                        mainFrame.NavigationUIVisibility = NavigationUIVisibility.Hidden;
                        mainFrame.Navigate(AppDataCenter.SharedInstance.KLineCtrl);
                        TopGrid.Children.Add(mainFrame);
                    }
                    else
                    {
                        AppDataCenter.SharedInstance.KLineCtrl.TrendPeriodChange(timeSpan);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the selected state of every top bar button, both the list buttons and the period
        /// buttons. The caller then marks one button, or none in the case of share information.
        /// </summary>
        internal void ClearTimeSpanButtonSelectedState()
        {
            this.QuotTimeSpanButton.IsSelected = false;
            this.KLineTimeSpanButton.IsSelected = false;
            this.MySelfTimeSpanButton.IsSelected = false;
            this.RankTimeSpanButton.IsSelected = false;
            this.IndexTimeSpanButton.IsSelected = false;
            this.DayButton.IsSelected = false;
            this.WeekButton.IsSelected = false;
            this.MonthButton.IsSelected = false;
            this.OneMButton.IsSelected = false;
            this.FiveMButton.IsSelected = false;
            this.FifteenMButton.IsSelected = false;
            this.ThirtyMButton.IsSelected = false;
            this.OneHButton.IsSelected = false;
            this.TwoHButton.IsSelected = false;
            this.FourHButton.IsSelected = false;
        }


        /// <summary>
        /// Called when another part of the client picks a ware by id. The ware is selected in the
        /// market list, and the chart is shown again for the button that was selected.
        /// </summary>
        internal void GetAndSetSelectedTimeSpanButton(string wareid)
        {
            TimeSpanButton selectedButton = null;
            // The cast in the foreach assumes every child of TimeSpanStackPanel is a
            // TimeSpanButton. The first selected button wins.
            foreach (TimeSpanButton button in TimeSpanStackPanel.Children)
            {
                if (button.IsSelected)
                {
                    selectedButton = button;
                    break;
                }
            }
            // With no button selected, for example after the share information page cleared them
            // all, nothing happens at all and the ware is not selected either.
            if (selectedButton != null)
            {
                this.SetCurrentWareQuotListControlSelected(wareid);
                AppDataCenter.SharedInstance.KLineCtrl = null;
                // When a list was on screen, the trend chart is shown. For a period button, the
                // same period is shown again. Because KLineCtrl was nulled above, the chart is
                // rebuilt for the new ware.
                if (selectedButton.Name == "QuotTimeSpanButton" || selectedButton.Name == "MySelfTimeSpanButton"
                    || selectedButton.Name == "RankTimeSpanButton" || selectedButton.Name == "IndexTimeSpanButton")
                {
                    selectedButton = this.KLineTimeSpanButton;
                }
                TimeSpanButton_Click(selectedButton, null);
            }
        }

        internal void SetCurrentWareQuotListControlSelected(string wareId)
        {
            if (WareQuotListView != null)
            {
                // Always switches to the first market tab, clears the favourites flag and makes the
                // market list the chart's source before searching. A ware that is not in that tab
                // leaves the selection unchanged.
                WareQuotListView.MarketTabControl.SelectedItem = WareQuotListView.MarketTabControl.Items[0];
                WareQuotListControl wareQuotListControl = WareQuotListView.GetCurrentWareQuotListControl();
                this.IsMySelfQuot = false;
                this.QuotListPageShown = WareQuotListView;
                foreach (var item in wareQuotListControl.WareQuotDataGrid.Items)
                {
                    if ((item as CoreWareModel).M_cWare == wareId)
                    {
                        wareQuotListControl.WareQuotDataGrid.SelectedItem = item;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Called once a ware's quote details are in, so that the order form rebinds to the updated
        /// data.
        /// </summary>
        internal void DidFinishSelectWareQuotInfo()
        {
            OrderPage.orderCtrl.UpdateBindingDataSource();
        }

        /// <summary>
        /// Fetches the user profile into AppDataCenter.userInfo. An empty body or an error body
        /// raises an alert but still calls the success handler, so the startup chain continues
        /// either way.
        /// </summary>
        internal void SelectUserInfo(PELVONORHttpManager.OnSuccessEventHandle succHander, PELVONORHttpManager.OnFailedEventHandle failHander)
        {
            CoreLoginControl.SharedLoginControl.SelectUserInfo((retMsg, dataBytes) =>
            {
                // The response body is compressed. The handler is given the decompressed bytes,
                // not the raw ones.
                byte[] contentBytes = IPRUtil.Decompress(dataBytes);
                string json = IPRUtil.ParseBodyJsonString(contentBytes);
                // The literal text "null" counts as an empty response, as the body parser may
                // return it for a JSON null.
                if (PELVONORUtil.IsStringValueNull(json) || json == "null")
                {
                    IPRApp.SharedInstance.ShowAlert("请求失败:[" + json + "]");
                    if (succHander != null)
                    {
                        succHander(retMsg, contentBytes);
                    }
                    return;
                }

                LitJson.JsonData respData = LitJson.JsonMapper.ToObject(json);
                CCLog.Info("获取用户信息：" + json);
                // Any body that contains the text ErrMsg is treated as an error object, and its
                // ErrMsg field is shown.
                if (json.Contains("ErrMsg"))
                {
                    string errMsg = String.Format("{0}", respData["ErrMsg"]);
                    IPRApp.SharedInstance.ShowAlert("获取用户信息失败:[" + errMsg + "]");
                    if (succHander != null)
                    {
                        succHander(retMsg, contentBytes);
                    }
                    return;
                }

                AppDataCenter.SharedInstance.userInfo = IPRUtil.JsonToObject<UserInfo>(json, typeof(UserInfo));
                if (succHander != null)
                {
                    succHander(retMsg, contentBytes);
                }
            },
            (failMsg) =>
            {
                // A failed request drops any earlier profile, so readers of userInfo see null
                // rather than stale data.
                AppDataCenter.SharedInstance.userInfo = null;
                if (failHander != null)
                {
                    failHander(failMsg);
                }
                CCLog.Warn("获取用户信息失败");
            });
        }

        /// <summary>
        /// Loads the banks offered for money transfer into AppDataCenter.SupportBanks. A non-empty
        /// list already loaded is reused without a request, and the success handler then gets null
        /// message and bytes.
        /// </summary>
        internal void SelectSupportBank(PELVONORHttpManager.OnSuccessEventHandle succHander, PELVONORHttpManager.OnFailedEventHandle failHander)
        {
            BindingList<CustomComboBoxItem> currentBankList = AppDataCenter.SharedInstance.SupportBanks;
            if (currentBankList != null && currentBankList.Count > 0)
            {
                CCLog.Info("已经获取过支持的银行列表：" + currentBankList.Count);
                if (succHander != null)
                {
                    succHander(null,null);
                }
                return;
            }
            CoreMoneyControl.GetInstance.SelectSupportBankList((retMsg, dataBytes) =>
            {
                byte[] contentBytes = IPRUtil.Decompress(dataBytes);
                string json = IPRUtil.ParseBodyJsonString(contentBytes);
                // Empty or error responses skip the parse but still report success to the caller,
                // leaving SupportBanks as it was.
                if (PELVONORUtil.IsStringValueNull(json) || json == "null")
                {
                    if (succHander != null)
                    {
                        succHander(retMsg, contentBytes);
                    }
                    return;
                }

                LitJson.JsonData respData = LitJson.JsonMapper.ToObject(json);
                CCLog.Info("获取支持银行列表信息：" + json);

                if (json.Contains("ErrMsg"))
                {
                    if (succHander != null)
                    {
                        succHander(retMsg, contentBytes);
                    }
                    return;
                }
                // Only a JSON array is read, and entries that are not objects are skipped. An
                // empty array stores an empty list, so the next call requests again because of the
                // Count check above.
                if (respData != null && respData.IsArray)
                {
                    BindingList<CustomComboBoxItem> list = new BindingList<CustomComboBoxItem>();
                    for (int i = 0; i < respData.Count; i++)
                    {
                        var itemData = respData[i];
                        if (itemData != null && itemData.IsObject)
                        {
                            // Each bank becomes a combo item built from its name and code, with
                            // the Out_max_amount text parsed as Int64 into the item's maximum
                            // amount.
                            list.Add(new CustomComboBoxItem(itemData["Bank_name"].ToString(),
                                                           itemData["Bank_code"])
                            {
                                Out_max_amount = Int64.Parse(itemData["Out_max_amount"].ToString())
                            });
                        }
                    }
                    AppDataCenter.SharedInstance.SupportBanks = list;
                }
                if (succHander != null)
                {
                    succHander(retMsg, contentBytes);
                }
            },
            (failMsg) =>
            {
                AppDataCenter.SharedInstance.userInfo = null;
                if (failHander != null)
                {
                    failHander(failMsg);
                }
                CCLog.Warn("获取支持银行列表信息失败");
            });
        }

        /// <summary>
        /// Fetches the system notices and shows only the one with the largest Id. It also gives the
        /// first-login password reminder on the paths that reach the end, and on failure.
        /// </summary>
        internal void SelectPublishMsg(PELVONORHttpManager.OnSuccessEventHandle succHander, PELVONORHttpManager.OnFailedEventHandle failHander)
        {
            CoreLoginControl.SharedLoginControl.SelectSystemPublish((retMsg, dataBytes) =>
            {
                byte[] contentBytes = IPRUtil.Decompress(dataBytes);
                string json = IPRUtil.ParseBodyJsonString(contentBytes);
                if (PELVONORUtil.IsStringValueNull(json) || json == "null")
                {
                    if (succHander != null)
                    {
                        succHander(retMsg, contentBytes);
                    }
                    return;
                }

                LitJson.JsonData respData = LitJson.JsonMapper.ToObject(json);
                CCLog.Info("获取系统公告信息：" + json);
                
                if (json.Contains("ErrMsg"))
                {
                    if (succHander != null)
                    {
                        succHander(retMsg, contentBytes);
                    }
                    return;
                }
                // Scans the array for the highest Id. Because the test is >=, ties go to the later
                // entry: Ids 3, 7, 7 select the second 7. An entry with Id 0 is still chosen when
                // it is the only one.
                if (respData != null && respData.IsArray)
                {
                    BindingList<CustomComboBoxItem> list = new BindingList<CustomComboBoxItem>();
                    LitJson.JsonData maxJsonData = null;
                    uint maxId = 0;
                    for (int i = 0; i < respData.Count; i++)
                    {
                        var itemData = respData[i];
                        if (itemData != null && itemData.IsObject)
                        {
                            uint id = UInt32.Parse(itemData["Id"].ToString());
                            if (id >= maxId)
                            {
                                maxId = id;
                                maxJsonData = itemData;
                            }
                        }
                    }
                    if (maxJsonData != null && maxJsonData.IsObject)
                    {
                        SysMessageModel message = new SysMessageModel();
                        // Message type 1 marks a system notice. Remark, Theme_time and Theme fill
                        // the summary, time and title.
                        message.m_nMsgType = 1;
                        message.m_Summary = (string)maxJsonData["Remark"];
                        message.m_Time = (string)maxJsonData["Theme_time"];
                        message.m_Title = (String)maxJsonData["Theme"];
                        message.m_MsgId = maxId;
                        IPRApp.SharedInstance.ShowSystemPublish(message);
                    }
                }
                if (succHander != null)
                {
                    succHander(retMsg, contentBytes);
                }
                // The reminder comes after the success handler. The empty and ErrMsg paths return
                // earlier and do not show it.
                if (AppDataCenter.SharedInstance.Is_First_Login)
                {
                    //首次登录，请您及时修改登录密码
                    IPRApp.SharedInstance.ShowAlert("尊敬的客户,系统检查到您是第一次登录,为了您的账户安全，请及时在信息栏修改登录密码");                        
                }
            },
            (failMsg) =>
            {
                AppDataCenter.SharedInstance.userInfo = null;
                if (failHander != null)
                {
                    failHander(failMsg);
                }
                CCLog.Warn("获取系统公告信息失败");
                // The reminder is also shown when the notice request fails, so a first login still
                // gets it.
                if (AppDataCenter.SharedInstance.Is_First_Login)
                {
                    //首次登录，请您及时修改登录密码
                    IPRApp.SharedInstance.ShowAlert("尊敬的客户,系统检查到您是第一次登录,为了您的账户安全，请及时在信息栏修改登录密码");
                }
            });
        }
  
        /// <summary>
        /// Toggles the trade row. Without a stored user name or password, as after locking, it also
        /// puts a fresh login page, built with false, in the row.
        /// </summary>
        private void TradeButton_Click(object sender, RoutedEventArgs e)
        {
            string userName = AppDataCenter.SharedInstance.UserName;
            string pwd = AppDataCenter.SharedInstance.PassWord;
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(pwd))
            {
                AppDataCenter.SharedInstance.MainWindow.gridSplitter.Visibility = Visibility.Visible;
                AppDataCenter.SharedInstance.MainWindow.tradeGrid.Visibility = Visibility.Visible;
                if (tradeRowDefinition.Height.Value > 0)
                {
                    tradeRowDefinition.Height = new GridLength(0);
                }
                else
                {
                    tradeRowDefinition.Height = new GridLength(IPRConfig.TRADER_GRID_HEIGHT);
                }
                IPRLockSystemPage lockPage = new IPRLockSystemPage(false);
                tradeGrid.Children.Clear();
                tradeGrid.ColumnDefinitions.Clear();
                Frame ft = new Frame();
                ft.NavigationUIVisibility = NavigationUIVisibility.Hidden;
                ft.Navigate(lockPage);
                tradeGrid.Children.Add(ft);
            }
            else
            {
                // With credentials present, the row is only toggled and whatever page is already
                // in it stays.
                if (tradeRowDefinition.Height.Value > 0)
                {
                    tradeRowDefinition.Height = new GridLength(0);
                }
                else
                {
                    tradeRowDefinition.Height = new GridLength(IPRConfig.TRADER_GRID_HEIGHT);
                }
            }
        }

        /// <summary>
        /// Keyboard fallback for Esc and F5 when they reach the window as key events. Unlike
        /// WndProc, it runs without the 200 ms throttle.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyStates == Keyboard.GetKeyStates(Key.Escape))//ESC
            {
                this.TimeSpanButton_Click(this.QuotTimeSpanButton, null);
            }
            else if (e.KeyStates == Keyboard.GetKeyStates(Key.F5))//F5
            {
                // Same toggle as the F5 hotkey: from a list or period chart to the trend chart,
                // and from the trend chart to the one-minute K-line.
                if (!IsTrendPeriodOfCurrnetPage)
                {
                    this.TimeSpanButton_Click(this.KLineTimeSpanButton, null);
                }
                else
                {
                    TimeSpanButton_Click(this.OneMButton, null);
                }
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            // The window handle exists only from this point on, so the message hook is attached
            // here. Without it no hotkey or key-down action in WndProc would run.
            base.OnSourceInitialized(e);
            (PresentationSource.FromVisual(this) as HwndSource).AddHook(WndProc);
        }

        // Registers Esc, F5 and F10 as hotkeys against this window's handle while the window is
        // active, and gives the keys back to the other programs and to this program's dialogs when
        // it is not. Each id is the virtual key of its own key, with no modifier; the other ids,
        // Enter and the arrows among them, arrive as the window's WM_KEYDOWN, whose wParam is the
        // key, so the controls inside the window see those keys too.
        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            RegisterHotKey(hwnd, ESC_HOTKEYID, 0, ESC_HOTKEYID);
            RegisterHotKey(hwnd, F5_HOTKEYID, 0, F5_HOTKEYID);
            RegisterHotKey(hwnd, F10_HOTKEYID, 0, F10_HOTKEYID);
        }

        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            foreach (int id in new[] { ESC_HOTKEYID, F5_HOTKEYID, F10_HOTKEYID })
            {
                UnregisterHotKey(hwnd, id);
            }
        }

        /// <summary>
        /// Window message hook. For a hotkey (WM_HOTKEY 0x0312) or a key press (WM_KEYDOWN 0x0100)
        /// it compares wParam with the hotkey ids; other messages carry other values there. Every
        /// branch returns IntPtr.Zero without setting handle, so WPF still processes the message.
        /// All exceptions are swallowed so that an error in one key action cannot take down the
        /// message loop.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handle)
        {
            if (msg != 0x0312 && msg != 0x0100)
            {
                return IntPtr.Zero;
            }
            // On 64-bit, wParam is shifted left and then right by 32 bits to keep its low 32 bits
            // as a signed int, which is where the key code sits. A plain cast of a 64-bit IntPtr
            // to int throws when the value does not fit.
            int wParamInt = IntPtr.Size == 8 ? (int)(((long)wParam) << 32 >> 32) : (int)wParam;
            // A letter or an arrow pressed in a text or password box is typing in that box, so
            // it runs no list or order-tab action.
            if (msg == 0x0100 && (Keyboard.FocusedElement is TextBoxBase || Keyboard.FocusedElement is PasswordBox)
                && (wParamInt == UP_HOTKEYID || wParamInt == DOWN_HOTKEYID || (wParamInt >= A_HOTKEYID && wParamInt <= Z_HOTKEYID)))
            {
                return IntPtr.Zero;
            }
            try
            {
                // Every accepted action stamps lastTime after it runs, so a second key within 200
                // ms of the first is ignored.
                if (wParamInt == ENTER_HOTKEYID)
                {
                    if (!DelKeyAction())
                    {
                        return IntPtr.Zero;
                    }
                    HandleEnterAction(CurrentViewIndex);
                    lastTime = System.DateTime.Now;
                }
                else if (wParamInt == F1_HOTKEYID)//委托买入
                {
                    if (!DelKeyAction())
                    {
                        return IntPtr.Zero;
                    }
                    // F1, F2 and F4 select the left menu entries at positions 1, 2 and 6 exactly
                    // as a mouse click would.
                    this.HandlerLeftStackPanel(MyStackPanel.Children[1] as StackPanel);
                    lastTime = System.DateTime.Now;
                }
                else if (wParamInt == F2_HOTKEYID)//委托卖出
                {
                    if (!DelKeyAction())
                    {
                        return IntPtr.Zero;
                    }
                    this.HandlerLeftStackPanel(MyStackPanel.Children[2] as StackPanel);
                    lastTime = System.DateTime.Now;
                }
                else if (wParamInt == F4_HOTKEYID)//交易查询
                {
                    if (!DelKeyAction())
                    {
                        return IntPtr.Zero;
                    }
                    this.HandlerLeftStackPanel(MyStackPanel.Children[6] as StackPanel);
                    lastTime = System.DateTime.Now;
                }
                else if (wParamInt == A_HOTKEYID)//A//持仓
                {
                    if (!DelKeyAction())
                    {
                        return IntPtr.Zero;
                    }
                    // The letter keys only switch the data tabs of the order page, and only while
                    // an order mode is on screen. Elsewhere they still stamp lastTime.
                    if (this.CurrentIsDoOrderPage)
                    {
                        this.OrderPage.order_data_Click(this.OrderPage.position_order_button, null);
                    }
                    lastTime = System.DateTime.Now;
                }
                else if (wParamInt == E_HOTKEYID)//E//成交
                {
                    if (!DelKeyAction())
                    {
                        return IntPtr.Zero;
                    }
                    if (this.CurrentIsDoOrderPage)
                    {
                        this.OrderPage.order_data_Click(this.OrderPage.deal_order_button, null);
                    }
                    lastTime = System.DateTime.Now;
                }
                else if (wParamInt == R_HOTKEYID)//R//委托
                {
                    if (!DelKeyAction())
                    {
                        return IntPtr.Zero;
                    }
                    if (this.CurrentIsDoOrderPage)
                    {
                        this.OrderPage.order_data_Click(this.OrderPage.entrust_order_button, null);
                    }
                    lastTime = System.DateTime.Now;
                }
                else if (wParamInt == B_HOTKEYID)//B//撤单
                {
                    if (!DelKeyAction())
                    {
                        return IntPtr.Zero;
                    }
                    if (this.CurrentIsDoOrderPage)
                    {
                        this.OrderPage.order_data_Click(this.OrderPage.cancel_order_button, null);
                    }
                    lastTime = System.DateTime.Now;
                }
                else if (wParamInt == D_HOTKEYID)//D//订单合约
                {
                    if (!DelKeyAction())
                    {
                        return IntPtr.Zero;
                    }
                    if (this.CurrentIsDoOrderPage)
                    {
                        this.OrderPage.order_data_Click(this.OrderPage.pack_trader_contract_button, null);
                    }
                    lastTime = System.DateTime.Now;
                }
                else if (wParamInt == N_HOTKEYID)//N//提货订单
                {
                    if (!DelKeyAction())
                    {
                        return IntPtr.Zero;
                    }
                    if (this.CurrentIsDoOrderPage)
                    {
                        this.OrderPage.order_data_Click(this.OrderPage.TakeGoods_button, null);
                    }
                    lastTime = System.DateTime.Now;
                }
                else if (wParamInt == ESC_HOTKEYID)//ESC
                {
                    if (!DelKeyAction())
                    {
                        return IntPtr.Zero;
                    }
                    // The call with null args does not reset CurrentViewIndex, so it is set to 0
                    // here to make Enter and the arrows act on the quote list again.
                    this.TimeSpanButton_Click(this.QuotTimeSpanButton, null);
                    IPRMainWindow.SharedInstance.CurrentViewIndex = 0;
                    lastTime = System.DateTime.Now;
                }
                else if (wParamInt == F5_HOTKEYID)//F5
                {
                    if (!DelKeyAction())
                    {
                        return IntPtr.Zero;
                    }
                    // The flag is set by the last top bar button used. F5 toggles the trend chart
                    // on and off.
                    if (!IsTrendPeriodOfCurrnetPage)
                    {
                        this.TimeSpanButton_Click(this.KLineTimeSpanButton, null);
                    }
                    else
                    {
                        TimeSpanButton_Click(this.OneMButton, null);
                    }
                    lastTime = System.DateTime.Now;
                }
                else if (wParamInt == UP_HOTKEYID)//向上
                {
                    if (!DelKeyAction())
                    {
                        return IntPtr.Zero;
                    }
                    // Up and Down move the selection of the list shown only on the quote view
                    // (index 0) and only while no K-line page exists. AppDataCenter.KLineCtrl is
                    // set to null whenever a quote list is shown again.
                    if (this.CurrentViewIndex != 0)//必须为商品按项页面
                    {
                        return IntPtr.Zero;
                    }
                    if (AppDataCenter.SharedInstance.KLineCtrl != null)//如果不为空,说明当前正在行情页面
                    {
                        return IntPtr.Zero;
                    }
                    if (this.QuotListPageShown.MarketTabControl != null && this.QuotListPageShown.MarketTabControl.SelectedItem != null)
                    {
                        DataGrid dataGrid = ((this.QuotListPageShown.MarketTabControl.SelectedItem as TabItem).Content as WareQuotListControl)
                                             .WareQuotDataGrid;
                        // At the first row, Up leaves the selection where it is.
                        if (dataGrid.SelectedIndex > 0)
                        {
                            dataGrid.SelectedIndex--;
                        }
                        // The index is stored so that Enter can restore it before opening the
                        // chart.
                        AppDataCenter.SharedInstance.CurrentQuotListSelectedIndex = dataGrid.SelectedIndex;
                        PELVONORLog.Info("dataGrid.SelectedIndex = " + dataGrid.SelectedIndex);
                    }
                    lastTime = System.DateTime.Now;
                }
                else if (wParamInt == DOWN_HOTKEYID)//向下
                {
                    if (!DelKeyAction())
                    {
                        return IntPtr.Zero;
                    }
                    if (this.CurrentViewIndex != 0)//必须为商品按项页面
                    {
                        return IntPtr.Zero;
                    }
                    if (AppDataCenter.SharedInstance.KLineCtrl != null)//如果不为空,说明当前正在行情页面
                    {
                        return IntPtr.Zero;
                    }
                            if (this.QuotListPageShown.MarketTabControl != null && this.QuotListPageShown.MarketTabControl.SelectedItem != null)
                            {
                                DataGrid dataGrid = ((this.QuotListPageShown.MarketTabControl.SelectedItem as TabItem).Content as WareQuotListControl)
                                                     .WareQuotDataGrid;
                                // Down moves the selection one row. The result is stored for Enter
                                // in the same way as Up.
                                dataGrid.SelectedIndex++;
                                AppDataCenter.SharedInstance.CurrentQuotListSelectedIndex = dataGrid.SelectedIndex;
                            }
                        lastTime = System.DateTime.Now;
                }
                else if (wParamInt == F10_HOTKEYID)
                {
                    if (!DelKeyAction())
                    {
                        return IntPtr.Zero;
                    }
                    // Opens the detail window of the current ware, if there is one.
                    this.HandleF10Key();
                    lastTime = System.DateTime.Now;
                }
            }
            catch
            { }
            return IntPtr.Zero;
        }
        /// <summary>
        /// Throttle for key actions: true when at least 200 ms have passed since the last accepted
        /// action. Example: an action at 0 ms, a key at 150 ms is dropped, and a key at 250 ms
        /// runs.
        /// </summary>
        bool DelKeyAction()
        {
            if ((System.DateTime.Now - lastTime).TotalMilliseconds >= 200)
                return true;
            else
                return false;
        }
        /// <summary>
        /// Enter first closes an open order result window, then an open message dialog. Otherwise
        /// it acts on the view index: open the chart on the quote list, do nothing on the
        /// subscription page, and confirm or submit on the order modes.
        /// </summary>
        public void HandleEnterAction(int index)
        {
            PELVONORLog.Info("HandleEnterAction.....CurrentViewIndex + " + index);
            if (IPRMainWindow.SharedInstance.retHandleOrderWin != null)
            {
                IPRMainWindow.SharedInstance.retHandleOrderWin.Close();
                IPRMainWindow.SharedInstance.retHandleOrderWin = null;
            }
            else if (IPRMainWindow.SharedInstance.retMessageDialog != null)
            {
                IPRMainWindow.SharedInstance.retMessageDialog.Close();
                IPRMainWindow.SharedInstance.retMessageDialog = null;
            }
            else if (CurrentViewIndex == 0)
            {
                // On the quote list, Enter charts the selected row in the same way as the trend
                // button.
                if (this.QuotListPageShown.MarketTabControl != null && this.QuotListPageShown.MarketTabControl.SelectedItem != null)
                {
                    DataGrid dataGrid = ((this.QuotListPageShown.MarketTabControl.SelectedItem as TabItem).Content as WareQuotListControl)
                                         .WareQuotDataGrid;
                    // When a row beyond the first is selected, the selection is set back to the
                    // index stored by the last Up or Down before the chart opens.
                    if (dataGrid.SelectedIndex > 0)
                    {
                        dataGrid.SelectedIndex = AppDataCenter.SharedInstance.CurrentQuotListSelectedIndex;
                    }
                    this.TimeSpanButton_Click(this.KLineTimeSpanButton, null);
                }
            }
            else if (CurrentViewIndex == 1)
            {
                return;
            }
            else if (CurrentViewIndex >= 2 && CurrentViewIndex <= 6)
            {
                // A visible topmost confirm dialog takes the Enter as its confirm button.
                // Otherwise the order control handles it as a key press on the form.
                if (this.OrderPage.orderCtrl.ConfirmWindow != null && this.OrderPage.orderCtrl.ConfirmWindow.IsVisible && this.OrderPage.orderCtrl.ConfirmWindow.Topmost)
                {
                    this.OrderPage.orderCtrl.ConfirmWindow.Button_Confirm_Click(null, null);
                }
                else
                {
                    this.OrderPage.orderCtrl.UserControl_KeyDown(null, null);
                }
            }
        }
        /// <summary>
        /// 处理F10的操作 显示商品信息详情
        /// </summary>
        private void HandleF10Key()
        {
            // Opens the ware info page from the configured HTTP server in a topmost window owned
            // by this one. Without a current ware nothing opens.
            if (this.CurrentWare != null)
            {
                string url = "http://" + IPRConfig.HTTP_SERVER_IP + ":" + IPRConfig.PORT_HTTP
                               + "/app/render_wareinfo?ware_id=" + this.CurrentWare.M_cWare;
                F10MsgDetailWindow f10MsgDetailWindow = new F10MsgDetailWindow(url);
                f10MsgDetailWindow.Owner = this;
                f10MsgDetailWindow.Show();
                f10MsgDetailWindow.Topmost = true;
            }
        }

        /// <summary>
        /// Returns to login by restarting the process. The order matters: the Closing handler is
        /// detached first so that Close is not turned into the exit dialog, and the connections are
        /// stopped before the window closes.
        /// </summary>
        internal static void BackToLoginWindow()
        {
            if (_sharedMainWindow != null)
            {
                IPRLoginWindow login = new IPRLoginWindow();
                login.Show();
                _sharedMainWindow.Closing -= _sharedMainWindow.Window_Closing;
                IPRRequstManager.SharedTraderRequestManager.TSShutDown();
                IPRRequstManager.SharedQuotRequestManager.QSShutDown();
                WebSocketBase.GetInstanceManager.stop();
                _sharedMainWindow.Close();
                _sharedMainWindow = null;
                // The new process starts and the current one is killed, so nothing after this line
                // runs.
                RestartMe();
            }
        }

        /// <summary>
        /// Called from any thread when a session error cannot be recovered. The work is moved to
        /// the UI thread, the connections are shut down, and the user is asked whether to restart.
        /// </summary>
        internal static void HandleUnloadException(string errMsg)
        {
            IPRUtil.MainThreadInvoke(() =>
            {
                try
                {
                    IPRRequstManager.SharedTraderRequestManager.TSShutDown();
                    IPRRequstManager.SharedQuotRequestManager.QSShutDown();
                    WebSocketBase.GetInstanceManager.stop();
                }
                finally
                {
                    // This runs in finally, so the prompt and the exit happen even if a shutdown
                    // call throws. The restart starts an executable by file name, resolved against
                    // the working directory.
                    if (IPRUtil.IsConfirm(errMsg + ",确定重启系统？", "提示框"))
                    {
                        Process process = new Process();
                        process.StartInfo.FileName = "ValmeRen.exe";
                        process.StartInfo.Arguments = "";
                        process.Start();
                    }
                    // The process ends with code 0 whether the user chose to restart or not.
                    Environment.Exit(0);
                }
            });
            return;
        }

        /// <summary>
        /// Every close request is cancelled and handed to the modal exit dialog. Code that must
        /// really close the window has to detach this handler first, as BackToLoginWindow does.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            ExitDialog dialog = new ExitDialog()
            {
                Owner = this
            };
            dialog.ShowDialog();
        }

        internal void didDisConnectTradeServer()
        {
            IPRApp.SharedInstance.ShowAlert("交易连接已断开");
        }

        /// <summary>
        /// Relaunches the same executable with the working directory set to the app base directory,
        /// then kills the current process at once without running any further shutdown code.
        /// </summary>
        private static void RestartMe()
        {
            string currentExe = Process.GetCurrentProcess().MainModule.FileName;
            Process process = new Process();
            process.StartInfo.FileName = currentExe;
            process.StartInfo.WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory;  //进程工作目录需要改为和以前一样的目录。  
            process.Start();
            Process.GetCurrentProcess().Kill();
        }

        /// <summary>
        /// Fills the bottom money labels from the first account in AppDataCenter.AccountMoneyList.
        /// With no account loaded the labels keep their values.
        /// </summary>
        internal void UpdateBottomUserMoneyInfo()
        {
            AccountMoneyResult result = null;
            if (AppDataCenter.SharedInstance.AccountMoneyList != null && AppDataCenter.SharedInstance.AccountMoneyList.Count > 0)
            {
                result = AppDataCenter.SharedInstance.AccountMoneyList[0];
            }
            if (result != null)
            {
                this.M_nRemain_label.Content = result.M_nRemain;
                this.M_nRaiseGoods_label.Content = result.M_nRaiseGoods;
                this.M_nRaiseFunds_label.Content = result.M_nRaiseFunds;
                this.M_nCanUseMoney_label.Content = result.M_nCanUseMoney;
                this.M_nCanOutMoney_label.Content = result.M_nCanOutMoney;
                this.M_nBuyContMoney_label.Content = result.M_nBuyContMoney;
                this.M_nSaleContMoney_label.Content = result.M_nSaleContMoney;
                this.M_nTotalMarket_label.Content = result.M_nTotalMarket;
                // The available money is also pushed into the left page when it is the money
                // in/out or subscription page, since both show that figure.
                if (this.LeftMenuWindow != null)
                {
                    if (this.LeftMenuWindow is DALNOMEXInOutMoneyPage)
                    {
                        (this.LeftMenuWindow as DALNOMEXInOutMoneyPage).Out_money_Available2.Text = result.M_nCanUseMoney;
                    }
                    else if (this.LeftMenuWindow is OnlineBuyWarePage)
                    {
                        (this.LeftMenuWindow as OnlineBuyWarePage).BalanceMoneyText.Text = result.M_nCanUseMoney;
                    }
                }
            }
        }

        /// <summary>
        /// Refresh of the money query, limited to one request per two seconds. A rejected click
        /// still resets the timer: clicks at 0 s, 1.5 s and 3 s give one request, then two alerts.
        /// </summary>
        private void UpdateButton_Click(object sender, RoutedEventArgs e)
        {
            TimeSpan now = new TimeSpan(DateTime.Now.Ticks);
            if (now.TotalSeconds - currentTime.TotalSeconds < 2)
            {
                currentTime = now;
                IPRApp.SharedInstance.ShowAlert(IPRConfig.REQ_FREQUENT_ERROR);
            }
            else
            {
                currentTime = now;
                CoreMoneyControl.GetInstance.SelectMoneyByTraderId(AppDataCenter.SharedInstance.TraderId, null);
            }
        }

        /// <summary>
        /// Redraws the tick panel from the first tick of the current page, so new deals do not move
        /// the user off the page being viewed.
        /// </summary>
        public void UpdateTickGridData()
        {
            // 更新数据
            if (this.tickGrid.Visibility == Visibility.Visible)
            {
                this.startIdx = this.currentPageFirstNumIndex;
                this.UpdateTickGridViewData();
            }
        }

        /// <summary>
        /// The panel is split into columns of 196 pixels: a width of 800 gives floor(800/196) = 4
        /// TickGrid columns. Extra columns are removed from the end, and when more are needed all
        /// of them are rebuilt.
        /// </summary>
        private void tickGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            int gridCnt = (int)Math.Floor(this.tickGrid.ActualWidth / 196);
            if (this.tickGrid.Children.Count != gridCnt)
            {
                // 先移除之前的
                if (this.tickGrid.Children.Count > gridCnt)
                {
                    this.tickGrid.Children.RemoveRange(gridCnt, this.tickGrid.Children.Count - gridCnt);
                }
                else
                {
                    this.tickGrid.Children.Clear();
                    // 重新添加新的
                    for (int i = 0; i < gridCnt; i++)
                    {
                        this.tickGrid.Children.Add(new TickGrid());
                    }
                }
            }
            // A resize changes how many ticks fit on a page, so paging restarts from the first
            // tick.
            this.startIdx = 0;
            this.UpdateTickGridViewData();
        }
        /// <summary>
        /// Paging state. startIdx is the next tick to draw. It is advanced while drawing, so after
        /// a draw it points one past the last tick shown, which is where the next page starts.
        /// </summary>
        private int currentPageLastNumIndex = 0;
        private int currentPageFirstNumIndex = 0;
        private int maxNumOfPage = 0;
        private int totalDealData = 0;
        internal int startIdx = 0;
        /// <summary>
        /// Lays the columns side by side by left margin and fills each with as many ticks of the
        /// current ware as fit its height, starting at startIdx. It then computes the page size,
        /// the page count, the current page number and the total.
        /// </summary>
        private void UpdateTickGridViewData()
        {
            int gridCnt = (int)Math.Floor(this.tickGrid.ActualWidth / 196);
            double gridWidth = this.tickGrid.ActualWidth / gridCnt;
            WareTickListModel tickList = null;
            // Without a current ware, or with no tick list stored for it, the panel is left as it
            // is.
            if (CurrentWare != null && CurrentWare.M_cWare.Length > 0)
            {
                tickList = AppDataCenter.SharedInstance.GetWareTickListOfWare(CurrentWare.M_cWare);
            }
            if (tickList == null)
                return;
            int currentPageTickNum = 0;
            this.totalDealData = tickList.Count;
            for (int i = 0; i < this.tickGrid.Children.Count; i++)
            {
                UIElement child = this.tickGrid.Children[i];
                if (child is TickGrid)
                {
                    TickGrid tickGridView = child as TickGrid;
                    tickGridView.Children.Clear();
                    tickGridView.Children.Add(tickGridView.border);
                    tickGridView.HorizontalAlignment = HorizontalAlignment.Left;
                    tickGridView.VerticalAlignment = VerticalAlignment.Top;
                    tickGridView.Width = gridWidth;
                    tickGridView.Height = this.tickGrid.ActualHeight;
                    tickGridView.Margin = new Thickness(i * gridWidth, 0, 0, 0);
                    tickGridView.border.BorderThickness = new Thickness(0, 0, 1, 0);
                    // A column is filled only while startIdx has not passed the end of the list.
                    // Later columns stay empty on the last page.
                    if (tickList != null && tickList.Count > 0 && startIdx <= tickList.Count)
                    {
                        // Rows per column: a height of 300 with rows of height 19 fits 300 / (19 +
                        // 1) = 15 ticks, counting one pixel per row.
                        int showCnt = (int)(tickGridView.Height / (TickGrid.RowHight + 1));
                        tickGridView.ShowTickList(CurrentWare.M_cWare, tickList.GetTicksWithRange(startIdx, showCnt));
                        if (i == 0)//设置当前页面第一项数据的索引
                        {
                            this.currentPageFirstNumIndex = startIdx;
                            currentPageTickNum = Math.Max((int)(tickGridView.Height / (TickGrid.RowHight + 1)), currentPageTickNum);
                        }
                        startIdx += showCnt;
                    }
                }
                else
                {
                    continue;
                }
            }
            this.tickGrid.UpdateLayout();
            // Page size is the ticks per column times the number of columns: 15 rows in 4 columns
            // give 60 ticks per page.
            this.maxNumOfPage = currentPageTickNum * this.tickGrid.Children.Count;
            // After drawing, startIdx may overrun the list on the last page. The last index shown
            // is then clamped to the final tick. With 130 ticks, the page from 120 ends with
            // startIdx at 180 and a last index of 129.
            if (this.totalDealData - this.startIdx >= 0)
                this.currentPageLastNumIndex = this.startIdx - 1;
            else
                this.currentPageLastNumIndex = this.totalDealData - 1;

            if (this.maxNumOfPage > 0)
            {
                // Page count is rounded up: 130 ticks at 60 per page gives 2 with a remainder of
                // 10, so 3 pages. The current page is the last index shown divided by the page
                // size, plus 1: 129 / 60 + 1 = 3.
                this.TotalPageLabel.Content = (this.totalDealData % this.maxNumOfPage) > 0
                                                  ? (this.totalDealData / this.maxNumOfPage + 1)
                                                  : (this.totalDealData / this.maxNumOfPage);
                this.PageIndexLabel.Content = (this.currentPageLastNumIndex / this.maxNumOfPage) + 1;
            }
            this.TotalNumLabel.Content = this.totalDealData;
        }

        /// <summary>
        /// Steps back one full page from the first tick of the current page. On the first page the
        /// result is negative and nothing happens.
        /// </summary>
        private void PrePageLabel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            int preIndex = this.currentPageFirstNumIndex - this.maxNumOfPage;
            if (preIndex >= 0)
            {
                this.startIdx = preIndex;
                this.UpdateTickGridViewData();
            }
        }

        /// <summary>
        /// The next page starts where the last draw stopped, because startIdx is left one past the
        /// last tick shown. Once the last page has overrun the list, startIdx exceeds the total and
        /// the click does nothing.
        /// </summary>
        private void NextPageLabel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if ((this.totalDealData - this.startIdx) >= 0)
            {
                this.UpdateTickGridViewData();
            }
        }

        /// <summary>
        /// Hover frame for the clickable paging labels: a dark red one-pixel border while the
        /// pointer is over the label, removed when it leaves.
        /// </summary>
        private void Label_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is Label)
            {
                (sender as Label).BorderBrush = null;
                (sender as Label).BorderThickness = new Thickness(0);
            }
        }

        private void Label_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is Label)
            {
                (sender as Label).BorderBrush = Brushes.DarkRed;
                (sender as Label).BorderThickness = new Thickness(1);
            }
        }

        /// <summary>
        /// Titles the panel with the ware's name and id and draws it from the current startIdx, the
        /// ware drawn being CurrentWare, not the id passed in.
        /// </summary>
        internal void ShowTickListPanel(string wareId)
        {
            this.WareIdNameLabel.Content = AppDataCenter.SharedInstance.GetWareNameByWareId(wareId) + "(" + wareId + ")" + "  成交明细";
            DealDetailGrid.Visibility = Visibility.Visible;
            this.tickGrid.Visibility = Visibility.Visible;
            this.UpdateTickGridViewData();
        }

        /// <summary>
        /// A double click anywhere in the tick panel hides it again.
        /// </summary>
        private void tickGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                DealDetailGrid.Visibility = Visibility.Collapsed;
                this.tickGrid.Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Opens the home page address through the shell, so the user's default browser shows it.
        /// </summary>
        private void HomeWebButton_Click(object sender, RoutedEventArgs e)
        {
            this.CurrentViewIndex = 11;
            Process.Start("http://trade-home.example/");
        }

        /// <summary>
        /// One notice window at a time. A closed window is replaced by a new one, and an open one
        /// is brought to the front.
        /// </summary>
        private void SysMsgButton_Click(object sender, RoutedEventArgs e)
        {
            this.CurrentViewIndex = 11;
            if ((selectSysMsgWindow == null) || (!selectSysMsgWindow.IsLoaded))
            {
                selectSysMsgWindow = new SelectSysMsgWindow(this)
                {
                    Owner = this
                };
                selectSysMsgWindow.Show();
            }
            else
            {
                selectSysMsgWindow.Activate();
            }            
        }

        /// <summary>
        /// Shows the share information page in the main display area, where the quote list and
        /// the K-line page show; 行情 or Esc brings the quote list back.
        /// </summary>
        private void ShareInfoButton_Click(object sender, RoutedEventArgs e)
        {
            this.CurrentViewIndex = 11;
            DealDetailGrid.Visibility = Visibility.Collapsed;
            this.ClearTimeSpanButtonSelectedState();
            AppDataCenter.SharedInstance.KLineCtrl = null;
            TopGrid.Children.Clear();
            Frame mainFrame = new Frame();
            mainFrame.NavigationUIVisibility = NavigationUIVisibility.Hidden;
            mainFrame.Navigate(new TopMenu.Information.IPRShareInformationWindow());
            TopGrid.Children.Add(mainFrame);
        }

        /// <summary>
        /// The About window is modal and owned by this window.
        /// </summary>
        private void AboutButton_Click(object sender, RoutedEventArgs e)
        {
            this.CurrentViewIndex = 11;
            TopMenu.About.IPRAboutWindow aboutWindow = new TopMenu.About.IPRAboutWindow()
            {
                Owner = this
            };
            aboutWindow.ShowDialog();
        }

        /// <summary>
        /// Server time as an HHMMSS integer, for example 93005 for 09:30:05. It is set from
        /// AppDataCenter by UpdateQSTime and advanced by the timer.
        /// </summary>
        private int currentQSTime=0;

        internal void UpdateQSTime()
        {
            currentQSTime = AppDataCenter.SharedInstance.CurrentQSTime;
        }

		/// <summary>
		/// A DispatcherTimer raises Tick on the UI thread, so the clock state is only touched from
		/// that thread.
		/// </summary>
		private DispatcherTimer dTimer = new DispatcherTimer();
		//每秒+1
		void dTimer_Tick(object sender, EventArgs e)
		{
			// Adds one second and then carries. 95959 becomes 95960, read as "095960": ss 60 turns
			// into 0 and mm becomes 60, which turns into 0 and makes hh 10, giving 100000. 235959
			// wraps to 000000, which is 0.
			currentQSTime++;
			// D6 zero-pads, so times before 10:00 still split into two-digit fields.
			string qsTimeStr = String.Format("{0:D6}", currentQSTime);
			int hh = Int32.Parse(qsTimeStr.Substring(0, 2));
			int mm = Int32.Parse(qsTimeStr.Substring(2, 2));
			int ss = Int32.Parse(qsTimeStr.Substring(4, 2));
			if (ss == 60)
			{
				ss = 0;
				mm++;
			}
			if (mm == 60)
			{
				mm = 0;
				hh++;
			}
			if (hh == 24)
			{
				hh = 0;
			}
			// The fields are rebuilt into the HHMMSS integer. Leading zeros vanish, which the D6
			// format on the next tick restores.
			currentQSTime = Int32.Parse(String.Format("{0:D2}", hh) + String.Format("{0:D2}", mm) + String.Format("{0:D2}", ss));
			UpdateQSTimeLable();
		}
		//开始计时器
		private void InitDispatcherTimer()
		{
			// Attaches the tick handler and starts a one-second timer. Window_Loaded calls this
			// once.
			dTimer.Tick += new EventHandler(dTimer_Tick);
			dTimer.Interval = new TimeSpan(0, 0, 1);
			dTimer.Start();//开始
		}

        //更新标签
        private void UpdateQSTimeLable()
        {
			// The label text comes from IPRUtil.TimeToHHMMSSssFromUInt32 applied to the HHMMSS
			// integer.
			IPRUtil.MainThreadInvoke(()=> {
				CurrentQSTimeLabel.Content = IPRUtil.TimeToHHMMSSssFromUInt32((uint)currentQSTime);
			});
			
        }

        /// <summary>
        /// Swaps the status button's template for an image of the connection state. Window_Loaded
        /// passes 1 when the websocket is running and 2 otherwise.
        /// </summary>
        public void UpdateRunStatus(int run)
        {
            // Values outside 1 and 2 fall back to 1, so the image path always ends in status1 or
            // status2.
            if (run < 1 || run > 2)
                run = 1;

            // The template is built as XAML text and parsed at run time, with the state number
            // placed into the image path.
            string xaml = "<ControlTemplate xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' TargetType =\"Button\">"
                            + "<Border>"
                                + "<Grid>"
                                    + "<StackPanel> "
                                        + "<Image Source = '/Images/status" + run + ".png' Height = '25' Width = '20'  VerticalAlignment = 'Center' />"
                                    + "</StackPanel>" 
                                + "</Grid>"
                            + "</Border>"
                        + "</ControlTemplate>";

			// Parsing and assigning happen on the UI thread, so callers on other threads can
			// report a state change.
			IPRUtil.MainThreadInvoke(() =>
			{
                status.Template = (ControlTemplate)System.Windows.Markup.XamlReader.Parse(xaml);
			});
			
        }

    }
}
