/*
 * Builds the quote list area as a TabControl. There is one tab per market plus an all-wares tab,
 * and further tabs for the user's favourites and the composite index; each tab holds a
 * WareQuotListControl whose grid shows CoreWareModel rows. On the first load, the page asks
 * CoreQuotControl for quotes on every ware known to AppDataCenter and passes the main window
 * along. Quote data is then handed in through HandleSelectWareQuotInfo, HandlerUserFavWareQuotInfo
 * and HandlerTotalIndexQuotInfo. Selecting a row or tab updates superWindow.CurrentWare. A
 * double-click, Enter or a chart menu item replaces the main window's top grid with a K-line page
 * for the selected row.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PELVONOR.UI;
using TradeClient.Controllers;
using TradeClient.DataCenter;
using TradeClient.Model;
using TradeClient.UserInterface.KLine;

namespace TradeClient.UserInterface.TopMenu.Price
{
    /// <summary>
    /// IPRWareQuotListPage.xaml 的交互逻辑
    /// </summary>
    public partial class IPRWareQuotListPage 
    {
        /// <summary>
        /// This key in Markets holds the list of all wares. Because -1 sorts before any
        /// non-negative market id, the all-wares tab comes first after keys.Sort() unless some
        /// market id is also negative.
        /// </summary>
        private const int AllWareKey = -1;
        public List<CoreWareModel> coreWareList=new List<CoreWareModel>();
        public IPRMainWindow superWindow;
        /// <summary>
        /// The field is static, so the subscription request in Page_Loaded goes out only on the
        /// first load of any instance of this page. Later loads and newly constructed pages skip
        /// it.
        /// </summary>
        private static bool IsSubscribe=true;
        
        /// <summary>
        /// Maps each market id to the wares quoted in it, plus the AllWareKey entry.
        /// HandleSelectWareQuotInfo rebuilds it, and these same lists are the item sources of the
        /// market tabs' grids.
        /// </summary>
        private  Dictionary<int, List<CoreWareModel>> Markets = new Dictionary<int, List<CoreWareModel>>();

        /// <summary>
        /// This constructor leaves superWindow null; the selection handlers check for that before
        /// setting CurrentWare.
        /// </summary>
        public IPRWareQuotListPage()
        {
            
             InitializeComponent();
        }

        public IPRWareQuotListPage(IPRMainWindow superWindow)
        {
            this.InitializeComponent();
            this.superWindow = superWindow;
        }

        private  void Page_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsSubscribe)
            {
                
                CoreQuotControl.GetInstance.SelectWaresQuot(
              new List<string>(AppDataCenter.SharedInstance.WaresDic.Keys),
              superWindow);
                IsSubscribe = false;

            }
          
        }

        /// <summary>
        /// This Elapsed handler for a System.Timers timer sends the same request for every ware's
        /// quotes as the first page load. It runs on the timer's thread, not the UI thread.
        /// </summary>
        private void heatBeat(object sender, System.Timers.ElapsedEventArgs e)
        {
            CoreQuotControl.GetInstance.SelectWaresQuot(
            new List<string>(AppDataCenter.SharedInstance.WaresDic.Keys),
            superWindow);
        }

        

        public void HandleSelectWareQuotInfo(ObservableCollection<CoreWareModel> list)
        {
            // Markets is cleared first so that a repeated reply rebuilds the groups from scratch.
            // Without this, the Add of AllWareKey below would throw on a duplicate key.
            Markets.Clear();
            foreach (var coreWareModel in list)
            {

                // Wares are grouped by the market id that AppDataCenter reports. For example,
                // wares A and B in market 1 and C in market 2 give {1:[A,B], 2:[C]} before the
                // all-wares entry is added.
                int marketId = AppDataCenter.SharedInstance.GetWareMarketIdByWareId(coreWareModel.M_cWare);
                if (Markets.ContainsKey(marketId))
                {
                    Markets[marketId].Add(coreWareModel);
                }
                else
                {
                    Markets.Add(marketId, new List<CoreWareModel> { coreWareModel });
                }
            }
            // The all-wares entry is a new List copied from the incoming collection, so sorting it
            // never reorders the caller's collection. The row objects themselves are shared with
            // the per-market lists.
            Markets.Add(AllWareKey, new List<CoreWareModel>(list));

            // Markets is filled on the calling thread. The tab rebuilding touches WPF controls, so
            // it is passed to RunOnUIThread.
            DRAROVEXHelper.RunOnUIThread(() =>
            {
                // This removes every existing tab, including any favourites or composite index tab
                // added by the other two handlers. Those handlers must run again after this method
                // to bring those tabs back.
                MarketTabControl.Items.Clear();
                List<int> keys = Markets.Keys.ToList();
                // Sorting puts the tabs in ascending market id order. For example, keys {2, -1, 1}
                // become tabs for -1 (all wares), 1 and 2.
                keys.Sort();
                foreach (var keyMarketId in keys)
                {

                    var tabItem = new TabItem();
                    tabItem.Header = new TextBlock
                    {
                        Margin = new Thickness(0, 1, 0, 1),
                        Width = 60,
                        FontSize = 14,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        Text = (keyMarketId == AllWareKey)
                            ? "全部商品"
                            : AppDataCenter.SharedInstance.GetMarketNameByMarketId(keyMarketId)
                    };
                    tabItem.Height = 23;
                    tabItem.MaxWidth = 120;
                    tabItem.BorderThickness = new Thickness(1);
                    // FindResource throws if no resource with this key is found in the page or up
                    // its resource tree.
                    tabItem.Style = (Style)FindResource("CBIPRHorizortalTabItem");
                    var quotList = new WareQuotListControl(keyMarketId);
                    quotList.WareQuotDataGrid.MouseDoubleClick += wareQuotList_MouseDoubleClick;
                    quotList.WareQuotDataGrid.PreviewKeyDown += wareQuotList_PreviewKeyDown;
                    quotList.WareQuotDataGrid.SelectedCellsChanged += WareQuotDataGrid_SelectedCellsChanged;
                    quotList.ContextMenuOpening += quotList_ContextMenuOpening;
                    quotList.OnContexMenuItemClick = CTXMenuItemClick;
                    // The grid is bound straight to the Markets list. A plain List raises no
                    // change notifications, so every change to it, including RankWareRefresh's
                    // in-place sorts, needs an explicit Items.Refresh to show.
                    quotList.WareQuotDataGrid.ItemsSource = Markets[keyMarketId];
                    // Selecting the first row, when there is one, gives the selection handlers and
                    // the chart commands a current ware without a click.
                    quotList.WareQuotDataGrid.SelectedIndex = quotList.WareQuotDataGrid.HasItems ? 0 : -1;
                    tabItem.Content = quotList;
                    quotList.WareQuotDataGrid.Items.Refresh();
                    MarketTabControl.Items.Add(tabItem);
                    // The new-price column gets its ChangedCellStyle only once the control has
                    // loaded, and it is looked up through the control's own resources.
                    quotList.Loaded += (loadedSender, loadedArgs) =>
                    {
                        quotList.quotColumnNewPrice.CellStyle =
                            (Style)quotList.FindResource("ChangedCellStyle");
                    };

                }
                // Only the market with id 0 feeds the bottom panel. Every per-market list was
                // created with one ware already in it, so ElementAt(0) has an element to return.
                if (Markets.ContainsKey(0))
                {
                    BottomStackPanel.DataContext = Markets[0].ElementAt(0);

                }
                MarketTabControl.TabStripPlacement = Dock.Bottom;
                // keys always contains AllWareKey, so the count here is at least one and the first
                // tab is selected.
                MarketTabControl.SelectedIndex = keys.Count > 0 ? 0 : -1;
                MarketTabControl.SelectionChanged += MarketTabControl_SelectionChanged;
            });

        }

        /// <summary>
        /// 设置自选列表
        /// </summary>
        /// <param name="list"></param>
        public void HandlerUserFavWareQuotInfo(ObservableCollection<CoreWareModel> list, bool isUpdate = false)
        {
            // The first call creates the favourites tab, named UserFav. With isUpdate, the
            // existing tab is found by that name and only its grid's source is replaced, so an
            // update that arrives before the tab exists changes nothing.
            if (!isUpdate)
            {
                var tabItem = new TabItem();
                tabItem.Header = new TextBlock
                {
                    Margin = new Thickness(0, 1, 0, 1),
                    Width = 60,
                    FontSize = 14,
                    HorizontalAlignment = HorizontalAlignment.Left,
                    Text = "自选板块"
                };
                // The update path searches for this name, so it must match the string tested
                // below.
                tabItem.Name = "UserFav";
                tabItem.Height = 23;
                tabItem.MaxWidth = 120;
                tabItem.BorderThickness = new Thickness(1);
                tabItem.Style = (Style)FindResource("CBIPRHorizortalTabItem");

                var quotList = new WareQuotListControl(AllWareKey);
                quotList.WareQuotDataGrid.MouseDoubleClick += wareQuotList_MouseDoubleClick;
                quotList.WareQuotDataGrid.PreviewKeyDown += wareQuotList_PreviewKeyDown;
                quotList.WareQuotDataGrid.SelectedCellsChanged += WareQuotDataGrid_SelectedCellsChanged;
                quotList.ContextMenuOpening += quotList_ContextMenuOpening;
                quotList.OnContexMenuItemClick = CTXMenuItemClick;
                // Unlike the market tabs, this grid is bound to the caller's collection itself, so
                // RankWareRefresh does not sort it.
                quotList.WareQuotDataGrid.ItemsSource = list;
                quotList.WareQuotDataGrid.SelectedIndex = quotList.WareQuotDataGrid.HasItems ? 0 : -1;
                tabItem.Content = quotList;
                quotList.WareQuotDataGrid.Items.Refresh();
                MarketTabControl.Items.Add(tabItem);
            }
            else
            {
                if (MarketTabControl != null && MarketTabControl.Items.Count > 0)
                {
                    for(int i=0; i< MarketTabControl.Items.Count; i++)
                    {
                        TabItem item = (TabItem)MarketTabControl.Items[i];
                        // The tabs built by HandleSelectWareQuotInfo have no name, so the
                        // empty-name check skips them before the compare.
                        if (!string.IsNullOrEmpty(item.Name) && item.Name == "UserFav")
                        {
                            WareQuotListControl quotList = (WareQuotListControl)item.Content;
                            quotList.WareQuotDataGrid.ItemsSource = list;
                            quotList.WareQuotDataGrid.SelectedIndex = quotList.WareQuotDataGrid.HasItems ? 0 : -1;
                            quotList.WareQuotDataGrid.Items.Refresh();
                            break;
                        }
                    }
                }
            }

            

        }



        /// <summary>
        /// 设置综合指数
        /// </summary>
        /// <param name="list"></param>
        public void HandlerTotalIndexQuotInfo(ObservableCollection<CoreWareModel> list)
        {
            // Each call appends another composite index tab; unlike the favourites handler, this
            // method has no update path.
            var tabItem = new TabItem();
            tabItem.Header = new TextBlock
            {
                Margin = new Thickness(0, 1, 0, 1),
                Width = 60,
                FontSize = 14,
                HorizontalAlignment = HorizontalAlignment.Left,
                Text = "综合指数"
            };
            tabItem.Name = "TotalIndex";
            tabItem.Height = 23;
            tabItem.MaxWidth = 120;
            tabItem.BorderThickness = new Thickness(1);
            tabItem.Style = (Style)FindResource("CBIPRHorizortalTabItem");

            var quotList = new WareQuotListControl(AllWareKey);
            quotList.WareQuotDataGrid.MouseDoubleClick += wareQuotList_MouseDoubleClick;
            quotList.WareQuotDataGrid.PreviewKeyDown += wareQuotList_PreviewKeyDown;
            quotList.WareQuotDataGrid.SelectedCellsChanged += WareQuotDataGrid_SelectedCellsChanged;
            quotList.ContextMenuOpening += quotList_ContextMenuOpening;
            quotList.OnContexMenuItemClick = CTXMenuItemClick;
            quotList.WareQuotDataGrid.ItemsSource = list;
            quotList.WareQuotDataGrid.SelectedIndex = quotList.WareQuotDataGrid.HasItems ? 0 : -1;
            tabItem.Content = quotList;
            quotList.WareQuotDataGrid.Items.Refresh();
            MarketTabControl.Items.Add(tabItem);
        }

        /// <summary>
        /// Switching tabs reports the row already selected in the new tab's grid as the main
        /// window's current ware. If that grid has no selected row, CurrentWare is left unchanged.
        /// </summary>
        private void MarketTabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender != null && sender is TabControl)
            {
                var tabC = sender as TabControl;
                if (tabC != null)
                {
                    var selectItem = (TabItem)tabC.SelectedItem;
                    if (selectItem != null)
                    {
                        var curWareQuotListControl = selectItem.Content as WareQuotListControl;
                        DataGrid curWareDataGrid = curWareQuotListControl.WareQuotDataGrid;
                        if (curWareDataGrid.SelectedItem != null && curWareDataGrid.SelectedItem is CoreWareModel && superWindow != null)
                        {
                            superWindow.CurrentWare = curWareDataGrid.SelectedItem as CoreWareModel;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 涨跌排行刷新
        /// </summary>
        public void RankWareRefresh()
        {
            // The lists the tabs show are sorted in place, and every tab's grid reads its list
            // again.
            foreach (List<CoreWareModel> list in Markets.Values)
            {
                // Each List in Markets is sorted on its own by CompareWithIncrease, including the
                // all-wares copy; the order within each tab follows that comparer.
                list.Sort(CoreWareModel.CompareWithIncrease);
            }
            // Every tab holding a quote list is refreshed, but the favourites and composite index
            // grids are bound to collections outside Markets, so their order does not change.
            foreach (TabItem item in MarketTabControl.Items)
            {
                var objPanel = item.Content as WareQuotListControl;
                if (objPanel != null)
                {
                    objPanel.WareQuotDataGrid.Items.Refresh();
                }
            }
        }

        #region 当前选择的行情列表
        /// <summary>
        /// Only a double-click raised by a DataGrid opens the chart. The chart is built from the
        /// row selected in the current tab's grid.
        /// </summary>
        private void wareQuotList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

            if (sender is DataGrid)
            {
                ShowKLineOfCurrentSelectedWare();
            }
        }

        /// <summary>
        /// Enter on a row opens its chart as the double-click does. The key is marked handled
        /// before the grid moves to the next row; Up and Down still move the selection.
        /// </summary>
        private void wareQuotList_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                ShowKLineOfCurrentSelectedWare();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Every row selection in any grid becomes the main window's CurrentWare. Items that are
        /// not CoreWareModel, or a missing superWindow, are ignored.
        /// </summary>
        private void WareQuotDataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            if (sender != null && sender is DataGrid)
            {
                var selectDataGrid = sender as DataGrid;
                if (selectDataGrid.SelectedItem != null && selectDataGrid.SelectedItem is CoreWareModel && superWindow != null)
                {
                    superWindow.CurrentWare = selectDataGrid.SelectedItem as CoreWareModel;
                }
            }
        }
        #endregion



        #region 鼠标右键菜单
        /// <summary>
        /// The menu works on the selected tab's list and its selected row, not on the sender. It
        /// enables exactly one of the add and remove favourite items, depending on whether that
        /// ware is already a favourite. With no selected row, both items keep their previous state.
        /// </summary>
        private void quotList_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var curWareQuotListControl = GetCurrentWareQuotListControl();
            if (curWareQuotListControl != null)
            {
                CoreWareModel curWareModel = curWareQuotListControl.WareQuotDataGrid.SelectedItem as CoreWareModel;
                if (curWareModel != null)
                {
                    if (CoreQuotControl.GetInstance.IsUserFavWare(curWareModel.M_cWare))
                    {
                        curWareQuotListControl.AddUserFav.IsEnabled = false;
                        curWareQuotListControl.DelUserFav.IsEnabled = true;
                    }
                    else
                    {
                        curWareQuotListControl.AddUserFav.IsEnabled = true;
                        curWareQuotListControl.DelUserFav.IsEnabled = false;
                    }
                }
            }
        }

        /// <summary>
        /// Menu items are told apart by reference against the current tab control's items, and both
        /// the time-sharing and technical-analysis items open the same chart. Adding or removing a
        /// favourite only calls CoreQuotControl; this method does not touch the favourites tab
        /// itself.
        /// </summary>
        private void CTXMenuItemClick(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as MenuItem;
            var curWareQuotListControl = GetCurrentWareQuotListControl();
            if (curWareQuotListControl!=null)
            {
                CoreWareModel curWareModel = curWareQuotListControl.WareQuotDataGrid.SelectedItem as CoreWareModel;
                if (menuItem.Name != null && curWareModel != null)
                {
                    if (menuItem.Equals(curWareQuotListControl.Timesharing))
                    {
                        ShowKLineOfCurrentSelectedWare();
                                                
                    }
                    else if (menuItem.Equals(curWareQuotListControl.TechAnalysis))
                    {
                        ShowKLineOfCurrentSelectedWare();
                    }
                    else if (menuItem.Equals(curWareQuotListControl.AddUserFav))
                    {
                        CoreQuotControl.GetInstance.AddUserFavWare(curWareModel.M_cWare);
                    }
                    else if (menuItem.Equals(curWareQuotListControl.DelUserFav))
                    {
                        CoreQuotControl.GetInstance.DelUserFavWare(curWareModel.M_cWare);
                    }
                }
            }
        }
        #endregion

        #region 获取当前组件
        /// <summary>
        /// Returns null when no tab is selected or when the selected tab's content is not a quote
        /// list.
        /// </summary>
        internal WareQuotListControl GetCurrentWareQuotListControl()
        {
            object selectItem = MarketTabControl.SelectedContent;
            if (selectItem != null && selectItem is WareQuotListControl)
            {
                return selectItem as WareQuotListControl;
            }
            return null;
        }
        #endregion

        /// <summary>
        /// 分时，k线，技术分析
        /// </summary>
        private void ShowKLineOfCurrentSelectedWare()
        {
            // The K-line time-span button is marked as selected before the row check, so it
            // changes even when no row is selected and no chart opens.
            superWindow.ClearTimeSpanButtonSelectedState();
            superWindow.KLineTimeSpanButton.IsSelected = true;
            var curWareQuotListControl = GetCurrentWareQuotListControl();
            if (curWareQuotListControl != null)
            {
                if (curWareQuotListControl.WareQuotDataGrid.SelectedIndex != -1)
                {
                    var curSelectedWareModel = curWareQuotListControl.WareQuotDataGrid.SelectedItem as CoreWareModel;
                    superWindow.CurrentWare = curSelectedWareModel;
                    var quotKLinePage = new IPRQuotKLinePage(curSelectedWareModel);
                    AppDataCenter.SharedInstance.KLineCtrl = quotKLinePage;
                    // Everything in the main window's top grid is removed and replaced by a frame
                    // that hosts the new chart page, with the frame's navigation bar hidden.
                    superWindow.TopGrid.Children.Clear();
                    var controlFrame = new Frame();
                    controlFrame.NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden;
                    controlFrame.Navigate(quotKLinePage);
                    superWindow.TopGrid.Children.Add(controlFrame);
                }
            }
        }
    }
}
