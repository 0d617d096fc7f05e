/*
 * Hosts a price chart for one ware, with a quote panel bound to the ware and a tick list beside
 * it. The constructors record the ware and period and hook the tick list. On Loaded the page wires
 * the draw toolbar, the arrow keys and the context menu. It then calls ShowWithWareId, which
 * builds a chart view, adds it to the grid, and either draws the intraday trend and requests trend
 * and tick data or switches to candles for the period. Later data comes in through
 * UpdateKLineControl and UpdateTickControl, which read the shared data center caches. The menu,
 * toolbar and key handlers call the chart view's drawing methods directly.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using TradeClient.Model;
using PELVONOR.Views.Custom;
using TradeClient.DataCenter;
using BellaTix;
using BellaTix.DataSource;
using System.ComponentModel;
using TradeClient.NetWork;
using BellaTix.Constant;

namespace TradeClient.UserInterface.KLine
{
    /// <summary>
    /// IPRQuotKLinePage.xaml 的交互逻辑
    /// </summary>
    public partial class IPRQuotKLinePage : Page, INotifyPropertyChanged
    {
        #region tech*,cm*
        /// <summary>
        /// Each Tech* string is both the text of a context menu item and the case label that
        /// onContextMenu matches, so editing a value changes the item and its handler together.
        /// </summary>
        private const string TechDEL = "删除";
        private const string TechTab = "缩进";
        private const string TechCross = "十字线";
        private const string TechGrid = "背景网格线";
        private const string TechArea = "分析区域";
        private const string TechMagify = "放大";
        private const string TechMinimise = "缩小";

        private const string TechTrendType = "分时图";

        private const string TechKLineType = "K线形态";
        private const string TechCandle = "蜡烛图";
        private const string TechAmerica = "美国线";

        private const string TechBeeLine = "直线";
        private const string TechLine = "趋势线";
        private const string TechHLine = "横线";
        private const string TechVLine = "竖线";
        private const string TechGoldLine = "黄金分割线";
        private const string TechLabel = "标签";


        /// <summary>
        /// Parent of the indicator submenu. ConfigContextMenu attaches each indicator under this
        /// name, so it must already exist as a top-level entry; it is the last element of ctxmenus.
        /// </summary>
        private const string TechBeeTech = "技术指标";
        private const string TechMACD ="移动平均线(MACD)";
        private const string TechKDJ = "随机震荡指标(KDJ)";
        private const string TechBOLL = "布林通道(BOLL)";
        private const string TechMA = "移动均线(MA)";
        private const string TechRSI = "相对强弱指标(RSI)";
        private const string TechVolume = "成交量(Volume)";
        private const string TechPSY = "心理线(PSY)";
        private const string TechBIAS = "乖离率(BIAS)";
        private const string TechWR = "威廉(WR)";
        private const string TechBRAR = "情绪指标(BRAR)";
        private const string TechCCI = "顺势指标(CCI)";
        private const string TechDMI = "动向指标(DMI)";
        private const string TechCR = "能量指标(CR)";
        private const string TechDMA = "平行线差指标(DMA)";
        private const string TechTRIX = "三重指数平均线(TRIX)";
        #endregion
        #region vars and propertys

        /// <summary>
        /// Code of the ware shown here. The constructors and ShowWithWareId set it, and
        /// UpdateTickControl uses it to ignore other wares.
        /// </summary>
        public string WareId;

        /// <summary>
        /// Chart view for the current ware. It is null until ShowWithWareId runs and is replaced by
        /// a new instance on each call; UpdateKLineControl returns early while it is null.
        /// </summary>
        public BellaTix.INBKLineView kLineView;
        private TradeClient.Model.CoreWareModel _currentWare;

        /// <summary>
        /// Setting the ware also rebinds the quote panel, so the panel follows whichever model was
        /// assigned last.
        /// </summary>
        internal TradeClient.Model.CoreWareModel CurrentWare
        {
            get { return _currentWare; }
            set
            {
                _currentWare = value;
                this.quotPanel.DataContext = _currentWare;
                //更新上部分UI事件通知
                OnChangedProperties("CurrentWare");
            }
        }
        #endregion

        //时间周期
        private short period = 1;
        /// <summary>
        /// Chooses the display mode in ShowWithWareId: true draws the intraday trend, and false
        /// draws candles for the period through TrendPeriodChange.
        /// </summary>
        public bool IsTrend = true;
        /// <summary>
        /// Offset of the next tick page. RequestTrendData resets it to 1000 after asking for the
        /// first page from 0, and SelectWareTickByPage advances it by 1000 per page.
        /// </summary>
        private uint reqCount = 1000;

        #region Init(auxiliary)
        //右键功能菜单
        PELVONOR.Views.Custom.StockContextMenu ctxmenu = new PELVONOR.Views.Custom.StockContextMenu();
        string[] teches = new string[] { "成交量", "MACD", "KDJ", "均线差" };
        /// <summary>
        /// Top-level menu entries in display order, "-" entries included. TechBeeTech must be in
        /// this list before the indicator items are attached to it.
        /// </summary>
        string[] ctxmenus = new string[] { TechDEL, TechTab, TechGrid, "-", TechMagify, TechMinimise, "-", TechTrendType, "-", TechBeeTech };
        int[] ctxmenuvals = new int[] { 5, 10, 20 };

        /// <summary>
        /// Leaves WareId null and hooks no tick list events; only Loaded is subscribed.
        /// </summary>
        public IPRQuotKLinePage()
        {
            InitializeComponent();

            //绑定视图加载事件
            this.Loaded += new RoutedEventHandler(TechAnalyzeWindow_Loaded);
        }

        /// <summary>
        /// Takes the ware id from the model's M_cWare, so a null model throws here; the period
        /// stays at its default of 1.
        /// </summary>
        public IPRQuotKLinePage(TradeClient.Model.CoreWareModel coreWareModel)
        {
            InitializeComponent();
            CurrentWare = coreWareModel;
            this.WareId = coreWareModel.M_cWare;

            quotPanel.TicksListGrid.MouseLeftButtonDown += new MouseButtonEventHandler(tickListGrid_MouseLeftButtonDown);
            quotPanel.TicksListGrid.SizeChanged += new SizeChangedEventHandler(tickListGrid_SizeChanged);

            //绑定视图加载事件
            this.Loaded += new RoutedEventHandler(TechAnalyzeWindow_Loaded);
        }

        /// <summary>
        /// Same as the previous constructor, but also sets the period that the loaded handler
        /// passes to ShowWithWareId.
        /// </summary>
        public IPRQuotKLinePage(TradeClient.Model.CoreWareModel coreWareModel, short period)
        {
            InitializeComponent();
            CurrentWare = coreWareModel;
            this.WareId = coreWareModel.M_cWare;
            this.period = period;

            quotPanel.TicksListGrid.MouseLeftButtonDown += new MouseButtonEventHandler(tickListGrid_MouseLeftButtonDown);
            quotPanel.TicksListGrid.SizeChanged += new SizeChangedEventHandler(tickListGrid_SizeChanged);

            //绑定视图加载事件
            this.Loaded += new RoutedEventHandler(TechAnalyzeWindow_Loaded);
        }

        /// <summary>
        /// 视图加载初始化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TechAnalyzeWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //画线工具栏绑定事件
            DrawToolBar.DrawUtilToolBarDelegate += new PELVONOR.Views.Custom.DrawUtilToolBar.DrawUtilToolBarHandler(DrawAction);
            //快捷键
            this.KeyDown += new KeyEventHandler(KLineControl_KeyDown);
            //右键菜单
            ConfigContextMenu();
            // Runs chart setup with the ware and period captured by the constructor, after the
            // toolbar, keys and menu are wired.
            ShowWithWareId(WareId, period);
        }
        #endregion
        /// <summary>
        /// 股票详情
        /// </summary>
        /// <param name="wareId">商品代码</param>
        /// <param name="period">周期</param>
        public void ShowWithWareId(string wareId, short period = 1)
        {
            // The flag is read before it is cleared below. When it is set, the current view index
            // is assigned its own value; otherwise index 10 is selected.
            if (TradeClient.DataCenter.AppDataCenter.SharedInstance.MainWindow.IsDownSectionDown)//恢复合约下方的详情,图表上方的选项
            {
                IPRMainWindow.SharedInstance.CurrentViewIndex = IPRMainWindow.SharedInstance.CurrentViewIndex;
            }
            else//全屏
            {
                IPRMainWindow.SharedInstance.CurrentViewIndex = 10;
            }

            // Cleared on every call, so a later call takes the index-10 branch unless the flag is
            // set again in between.
            TradeClient.DataCenter.AppDataCenter.SharedInstance.MainWindow.IsDownSectionDown = false;

            TradeClient.NetWork.IPRRequstManager.SharedQuotRequestManager.SendGetQSTime();
            // The flag lives on the shared data source singleton, so every user of that instance
            // sees it.
            BellaTix.DataSource.PELVONORDataSourceCenter.SharedInstance.IsIPR = true;

            WareId = wareId;

            // Replaces the constructor's model with the data center's copy, which also rebinds the
            // quote panel. The quote model fetched next must not be null, because its fields seed
            // the chart view.
            CurrentWare = TradeClient.DataCenter.AppDataCenter.SharedInstance.GetWareModelWithWareId(wareId);
            TradeClient.Model.WareQuotModel model = TradeClient.DataCenter.AppDataCenter.SharedInstance.GetWareQuotByWareId(wareId);

            //股票信号界面
            kLineView = new INBKLineView
            {
                VerticalAlignment = VerticalAlignment.Stretch,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Background = Brushes.Black,
                TimeSpan = period,
                WareId = wareId,
                IsShowPriceLab = false,
                PreClose = (int)model.m_nPrePrice,
                LastContQty = model.m_nContQty,
                LastContMoney = model.m_nMoney,
            };
            // The data source center gets the same money and quantity the view was given, so both
            // start from the same last contract figures.
            TradeClient.DataCenter.AppDataCenter.SharedInstance.CurrentShowWareId = wareId;
            PELVONORDataSourceCenter.SharedInstance.nLastContMoney = model.m_nMoney;
            PELVONORDataSourceCenter.SharedInstance.nLastContQty = model.m_nContQty;

            //股票信号界面
            this.KLineGrid.Children.Add(kLineView);

            // Of these three handlers, only RequestHistoryDataDelegate does any work; the
            // mouse-stay and label handlers have empty bodies.
            kLineView.MouseStayKlineModelDelegate += new INBKLineView.MouseStayKLineModelHandler(MouseStayKlineModelDelegate);
            kLineView.RequestHistoryDataDelegate += new INBKLineView.RequestHistoryDataHandler(RequestHistoryDataDelegate);
            kLineView.DrawLabelDelegate += new INBKLineView.DrawLabelHandler(DrawLabelDelegate);

            // Loaded has subscribed DrawAction already; it is taken off first so that one click
            // runs it once.
            DrawToolBar.DrawUtilToolBarDelegate -= new PELVONOR.Views.Custom.DrawUtilToolBar.DrawUtilToolBarHandler(DrawAction);
            DrawToolBar.DrawUtilToolBarDelegate += new PELVONOR.Views.Custom.DrawUtilToolBar.DrawUtilToolBarHandler(DrawAction);
            // Period picks on the time span toolbar reach TrendPeriodChange through
            // TimeSpanSelectAction.
            TimeSpanSelectBar.TimeSpanSelectedDelegate += new PELVONOR.Views.Custom.TimeSpanToolBar.ToolBarSelectedTimeSpanHandler(TimeSpanSelectAction);

            // Trend path: draw the intraday view, fetch ticks only if none are cached, then
            // subscribe to the trend with start 0 and count 1000.
            if (IsTrend)
            {
                kLineView.DrawTrend();

                RequestTrendData();
                TradeClient.DataCenter.AppDataCenter.SharedInstance.QuotOnlyWareTrend(this.WareId, period, 0u, 1000);
            }
            else
            {
                // Candle path for the chosen period.
                TrendPeriodChange(period);
            }
        }
        /// <summary>
        /// 分时显示
        /// </summary>
        public void ShowTrend()
        {
            // Same steps as the trend branch of ShowWithWareId, applied to the existing chart
            // view, so ShowWithWareId must have run first.
            kLineView.DrawTrend();
            RequestTrendData();
            TradeClient.DataCenter.AppDataCenter.SharedInstance.QuotOnlyWareTrend(this.WareId, period, 0u, 1000);
        }


        /// <summary>
        /// 请求分时数据
        /// </summary>
        private void RequestTrendData()
        {
            // The ware is read from the chart view rather than from WareId; the two match after
            // ShowWithWareId.
            string wareId = kLineView.WareId;

            if (wareId == null)
            {
                return;
            }
            TradeClient.Model.WareTickListModel tickList = TradeClient.DataCenter.AppDataCenter.SharedInstance.GetWareTickListOfWare(wareId);
            // Any cached tick for this ware means the first page was already fetched, so no
            // request is sent and reqCount keeps its value.
            if (tickList != null && tickList.Count > 0)
            {
                return;
            }
            // The first page starts at offset 0, so the next page asked for by
            // SelectWareTickByPage starts at 1000.
            reqCount = 1000;
            TradeClient.DataCenter.AppDataCenter.SharedInstance.SelectWareTick(wareId, 1, 0, IPRConfig.DEAL_DETAIL_REQ_NUM);
        }

        /// <summary>
        /// Requests the next tick page while the offset is below total. With total 2500, two calls
        /// request offsets 1000 and 2000 and leave reqCount at 3000, and a third call sends
        /// nothing. The step is a fixed 1000, whatever IPRConfig.DEAL_DETAIL_REQ_NUM holds.
        /// </summary>
        internal void SelectWareTickByPage(string wareid, uint total)
        {
            if (reqCount < total)
            {
                TradeClient.DataCenter.AppDataCenter.SharedInstance.SelectWareTick(wareid, 1, reqCount, IPRConfig.DEAL_DETAIL_REQ_NUM);
                reqCount += 1000;
            }
        }

        /// <summary>
        /// 更新图表
        /// </summary>
        /// <param name="wareId">商品代码</param>
        public void UpdateKLineControl(string wareId)
        {
            // Calls made before ShowWithWareId has built the chart do nothing.
            if (kLineView == null)
            {
                return;
            }
           
            UpdateKLineViewWareQuot(wareId);
            string kLineViewWareId = kLineView.WareId;
            // Local copy of the view's own period, shadowing the page field, so the view's state
            // decides which bars are fetched.
            short period = kLineView.TimeSpan;
            //股价曲线 行情推送数据都为当天得数据不用判断请求日期,自动添加到最后
            if (kLineView.KlneViewLineType == INBKLineConstant.KLineType.KLineTrendType)
            {
                // Intraday data is always read with period 1, whatever the view's TimeSpan is.
                List<INBKLineItemModel> listKLine = PELVONORDataSourceCenter.SharedInstance.GetCurrentDayTrend(kLineViewWareId, 1);
                List<INBKLineItemModel> newList = new List<INBKLineItemModel>();
                foreach (var item in listKLine)
                {
                    // Keeps the first item for each Date and Time pair, so times 09:30, 09:30 and
                    // 09:31 on one day yield two items. The Exists scan makes this quadratic in
                    // the list length.
                    if (newList.Exists(x => x.Date == item.Date && x.Time == item.Time))//去重
                    {
                        continue;
                    }
                    else
                    {
                        newList.Add(item);
                    }
                }
                // The whole model list is replaced, and the return skips the candle path.
                kLineView.KlinesModels = newList;
                return;
            }

            //获取最后一根K线的数据
            List<INBKLineItemModel> kLineList = PELVONORDataSourceCenter.SharedInstance.GetTrend(kLineViewWareId, period);
            // A null or empty result leaves the bars already shown in place.
            if (kLineList != null && kLineList.Count > 0)
            {
                kLineView.KlinesModels = kLineList;
            }
        }


        /// <summary>
        /// 根据商品行情，更新k线图中的商品数据
        /// </summary>
        /// <param name="WareId"></param>
        public void UpdateKLineViewWareQuot(string WareId)
        {

        }

        //周期发生变化
        public void TrendPeriodChange(int period)
		{
            //股价曲线
            kLineView.DrawCandle();
            // Candles always come with the moving average line and the volume indicator switched
            // on.
            kLineView.ShowEMALine(true);
            kLineView.DrawTechVolume();
			// The int from the toolbar is narrowed to short here.
			kLineView.TimeSpan = (short)period;
            
            // Subscribes with this.WareId rather than the view's ware id, with start 0 and count
            // 0; the trend path uses a count of 1000.
            TradeClient.DataCenter.AppDataCenter.SharedInstance.QuotWareTrend(this.WareId, (short)period, 0u, 0);
      
        }

        #region right mouse menu
        /// <summary>
        /// 创建右键菜单 
        /// </summary>
        public void ConfigContextMenu()
        {
            // FindResource throws if the key is missing, and a resource of another type leaves
            // Style null.
            ctxmenu.Style = Application.Current.FindResource("MyContextMenu") as Style;
            ctxmenu.ApplyTemplate();
            ctxmenu.SnapsToDevicePixels = true;
            double width = 30;
            double height = 12;
            // Entries are added with a null parent, in ctxmenus order, all at the same size.
            foreach (string name in ctxmenus)
            {
                ctxmenu.addMenu(name, null, width, height);
            }
            // Each indicator is attached under TechBeeTech, and its label must equal a case in
            // onContextMenu for a click to do anything.
            ctxmenu.addMenu(TechMACD, TechBeeTech, width, height);
            ctxmenu.addMenu(TechKDJ, TechBeeTech, width, height);
            ctxmenu.addMenu(TechBOLL, TechBeeTech, width, height);
            ctxmenu.addMenu(TechMA, TechBeeTech, width, height);
            ctxmenu.addMenu(TechRSI, TechBeeTech, width, height);
            ctxmenu.addMenu(TechVolume, TechBeeTech, width, height);
            ctxmenu.addMenu(TechPSY, TechBeeTech, width, height);
            ctxmenu.addMenu(TechBIAS, TechBeeTech, width, height);
            ctxmenu.addMenu(TechWR, TechBeeTech, width, height);
            ctxmenu.addMenu(TechBRAR, TechBeeTech, width, height);
            ctxmenu.addMenu(TechCCI, TechBeeTech, width, height);
            ctxmenu.addMenu(TechDMI, TechBeeTech, width, height);
            ctxmenu.addMenu(TechCR, TechBeeTech, width, height);
            ctxmenu.addMenu(TechDMA, TechBeeTech, width, height);
            ctxmenu.addMenu(TechTRIX, TechBeeTech, width, height);

            // Removing before adding keeps a single handler, even though ConfigContextMenu runs on
            // each Loaded.
            ctxmenu.OnMenuItemClicked -= onContextMenu;
            ctxmenu.OnMenuItemClicked += onContextMenu;


            this.ContextMenu = ctxmenu;
        }

        public void onContextMenu(string name)
        {
            // Matches by label text. Names with no case, such as "-" and TechBeeTech, fall to
            // default and do nothing.
            switch (name)
            {
                #region case
                case TechDEL:
                    {
                        // Same dialog as toolbar button 3 opens.
                        TradeClient.UserInterface.CustomViews.DeleteSketchWindow delWin = new TradeClient.UserInterface.CustomViews.DeleteSketchWindow();
                        delWin.ShowWinDialog();
                    }
                    break;
                case TechTab:
                    kLineView.ShrinkageIn();
                    break;
                case TechCross:
                    kLineView.DrawCrossLine();
                    break;
                case TechGrid:
                    kLineView.DrawGrid();
                    break;
                case TechArea:
                    break;
                case TechMagify:
                    kLineView.EnlargeKLine();
                    break;
                case TechMinimise:
                    kLineView.LessenKLine();
                    break;
                case TechCandle:
                    {	//如果是分時總量圖那麼直接無視请求
                        // In trend mode a candle request is ignored and the intraday view stays.
                        if (kLineView.KlneViewLineType == INBKLineConstant.KLineType.KLineTrendType)
                        {
                            break;
                        }

                        kLineView.DrawCandle();
                    }
                    break;
                case TechAmerica:
                    {
                        kLineView.DrawAmericaLine();
                    }
                    break;
                case TechLine:
                    kLineView.DrawTrendLine();
                    break;
                case TechHLine:
                    kLineView.DrawHorizontalLine();
                    break;
                case TechVLine:
                    kLineView.DrawVerticalLine();
                    break;
                case TechGoldLine:
                    kLineView.DrawGoldenSectionLine();
                    break;
                case TechLabel:
                    kLineView.DrawLabel();
                    break;
                case TechMACD:
                    kLineView.DrawTechMACD();
                    break;
                case TechKDJ:
                    kLineView.DrawTechKDJ();
                    break;
                case TechMA:
                    kLineView.ShowEMALine();
                    break;
                case TechRSI:
                    kLineView.DrawTechRSI();
                    break;
                case TechVolume:
                    kLineView.DrawTechVolume();
                    break;
                case TechPSY:
                    kLineView.DrawTechPSY();
                    break;
                case TechBIAS:
                    kLineView.DrawTechBIAS();
                    break;
                case TechWR:
                    kLineView.DrawTechWR();
                    break;
                case TechBOLL:
                    kLineView.DrawTechBOLL();
                    break;
                case TechBRAR:
                    kLineView.DrawTechBRAR();
                    break;
                case TechCCI:
                    kLineView.DrawTechCCI();
                    break;
                case TechDMI:
                    kLineView.DrawTechDMI();
                    break;
                case TechCR:
                    kLineView.DrawTechCR();
                    break;
                case TechDMA:
                    kLineView.DrawTechDMA();
                    break;
                case TechTRIX:
                    kLineView.DrawTechTRIX();
                    break;
                case TechTrendType:
                    kLineView.DrawTrend();
                    // Index -1 clears the period selection, so the toolbar shows no period while
                    // the trend is shown.
                    TimeSpanSelectBar.SelectedIndexAt(-1);
                    // Subscribes through QuotWareTrend with period 1 and count 1000, whereas
                    // ShowWithWareId uses QuotOnlyWareTrend with the page's period.
                    TradeClient.DataCenter.AppDataCenter.SharedInstance.QuotWareTrend(WareId, 1, 0u, 1000);
                    break;
                #endregion
                default:
                    break;
            }
        }
        #endregion

        #region kLine delegate
        //鼠标停留在某个形态上的委托(包括十字线停留在某个形态上委托)
        public void MouseStayKlineModelDelegate(INBKLineItemModel model)
        {
        }

        /// <summary>
        /// 向左拖动请求历史数据
        /// </summary>
        public void RequestHistoryDataDelegate()
        {
            string wareId = kLineView.WareId;
            short period = kLineView.TimeSpan;
            // A converted market id, when set, replaces the view's ware id for both the cache
            // lookup and the request.
            if (kLineView.ConvertMarketWareId != null)
            {
                wareId = kLineView.ConvertMarketWareId;
            }
            List<INBKLineItemModel> kLineList = PELVONORDataSourceCenter.SharedInstance.GetTrend(wareId, period);
            // History is requested only when some bars are cached and the period is non-zero, so a
            // period of 0 never asks for history.
            if (kLineList != null && kLineList.Count > 0 && period != 0)
            {
                // The start offset and count come from the chart view. The count is narrowed to
                // short, and this local shadows the reqCount field.
                uint startIdx = (uint)kLineView.GetStartReqIndex(period);
                short reqCount = (short)kLineView.ReqKlineCount;
                AppDataCenter.SharedInstance.QuotWareTrendHistory(wareId, period, startIdx, reqCount);
            }
        }
        //画标签的时候联动买卖委托的右侧委托
        private void DrawLabelDelegate(INBKLineView view)
        {
        }
        /// <summary>
        /// Writes the ware, quantity and side to the log and does nothing else.
        /// </summary>
        private void DoOrder(string wareId, float qty, int buyOrsell)
        {
            PELVONOR.PELVONORLog.Info(String.Format("wareId = {0} ,qty = {1} , buyOrSell = {2}", wareId, qty, buyOrsell));
        }
        #endregion

        /// <summary>
        /// 画线工具
        /// </summary>
        /// <param name="idx">按钮index</param>
        public void DrawAction(int idx)
        {
            // Each case is a toolbar button index, so reordering the buttons changes which action
            // runs. Index 14 does nothing, 15 and 16 repeat 12 and 13, and any other index is
            // ignored.
            switch (idx)
            {
                case 0:
                    //分时图缩进
                    kLineView.ShrinkageIn();
                    break;
                case 1:
                    //十字线
                    kLineView.DrawCrossLine();
                    break;
                case 2:
                    //背景栅格线
                    kLineView.DrawGrid();
                    break;
                case 3:
                    // Opens the same sketch deletion dialog as the context menu's TechDEL entry.
                    TradeClient.UserInterface.CustomViews.DeleteSketchWindow delWin = new TradeClient.UserInterface.CustomViews.DeleteSketchWindow();
                    delWin.ShowWinDialog();
                    break;
                case 4:
                    //放大(分时图)
                    kLineView.EnlargeKLine();
                    break;
                case 5:
                    //缩小(分时图)
                    kLineView.LessenKLine();
                    break;
                case 6:
                    //直线 有标的线 有止损线 有止盈线
                    kLineView.DrawTrendLine();
                    break;
                case 7:
                    //通道线
                    kLineView.DrawChannelLine();
                    break;
                case 8:
                    //水平线 描述无限，水平方向一条线 既有波动幅度 有止损线 有止盈线
                    kLineView.DrawHorizontalLine();
                    break;
                case 9:
                    //垂直线
                    kLineView.DrawVerticalLine();
                    break;
                case 10:
                    //黄金分割线 有波动线
                    kLineView.DrawGoldenSectionLine();
                    break;
                case 11:
                    //标签
                    kLineView.DrawLabel();
                    break;
                case 12:
                    //蜡烛形态
                    kLineView.DrawCandle();
                    break;
                case 13:
                    //美国线形态
                    kLineView.DrawAmericaLine();
                    break;
                case 14:
                    break;
                case 15:
                    kLineView.DrawCandle();
                    break;
                case 16:
                    kLineView.DrawAmericaLine();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 周期选择
        /// </summary>
        /// <param name="timeSpan"></param>
        private void TimeSpanSelectAction(int timeSpan)
        {
            // The toolbar's value becomes the new period directly.
            TrendPeriodChange(timeSpan);
        }

        /// <summary>
        /// 快捷键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void KLineControl_KeyDown(object sender, KeyEventArgs e)
        {

            if (e.Key == Key.Up) //放大
            {
                kLineView.EnlargeKLine();
            }
            else if (e.Key == Key.Down)// 缩小
            {
                kLineView.LessenKLine();
            }
            else if (e.Key == Key.Left) //左移
            {
                kLineView.MoveLeft();
            }
            else if (e.Key == Key.Right) //右移
            {
                kLineView.MoveRight();
            }
            // Set for every key, not just the arrows, so no key press bubbles past this page to
            // handlers that skip handled events.
            e.Handled = true;
        }

        internal void UpdateTickControl(string wareId)
        {
            // Ignores updates for other wares and does nothing while WareId is null; the
            // comparison is ordinal and case-sensitive.
            if (WareId != null && WareId.Equals(wareId))
            {
                TradeClient.Model.WareTickListModel tickList = TradeClient.DataCenter.AppDataCenter.SharedInstance.GetWareTickListOfWare(wareId);

                if (tickList != null)
                {
                    // The grid reports how many rows fit, and only that many of the latest ticks
                    // are passed to it, so a taller grid shows more.
                    int canShowCount = quotPanel.TicksListGrid.CanShowCount;
                    quotPanel.TicksListGrid.ShowTickList(wareId, tickList.GetLastTicks(canShowCount));
                }
            }
        }

        /// <summary>
        /// Runs the refresh again so the row count follows the grid's new height.
        /// </summary>
        private void tickListGrid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateTickControl(WareId);
        }

        public void tickListGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double click resets the main window's start index to 0 before opening the full
            // tick list for this ware.
            if (e.ClickCount == 2)
            {
                IPRMainWindow.SharedInstance.startIdx = 0;
                IPRMainWindow.SharedInstance.ShowTickListPanel(WareId);
            }
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The CurrentWare setter raises this with the name "CurrentWare"; nothing happens when no
        /// handler is attached.
        /// </summary>
        public void OnChangedProperties(string propertyName)
        {
            if (PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
