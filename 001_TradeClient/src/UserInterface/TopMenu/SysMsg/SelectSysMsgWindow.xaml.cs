/*
 * System message list window. When it loads, it fetches messages through DBServiceControl and
 * binds them to SysMsgDataGrid, with a busy indicator shown until the reply arrives.
 * Right-clicking a row selects it and attaches a context menu whose single entry opens a detail
 * window for that message. Closing returns focus to the main window given to the constructor, if
 * any.
 */
using System.Windows.Controls;
using System.Windows;
using System.Collections.Generic;
using DRAROVEX.CustomControl;
using System.Net.Sockets;
using TradeClient.Utils;
using TradeClient.Model;
using System.Windows.Input;
using TradeClient.UserInterface.CustomViews;
using TradeClient.Controllers;

namespace TradeClient.UserInterface.TopMenu.SysMsg
{
    /// <summary>
    /// SelectSysMsgWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SelectSysMsgWindow : CBHeaderWindow
    {
        /// <summary>
        /// This stays null when the parameterless constructor is used, and then nothing is
        /// refocused on close.
        /// </summary>
        public IPRMainWindow superWindow;

        /// <summary>
        /// Kept so that repeated menu clicks activate the open detail window instead of opening
        /// another one.
        /// </summary>
        private SysMsgDetailWindow sysMsgDetailWindow;
       
        public SelectSysMsgWindow()
        {
            InitializeComponent();
        }

        public SelectSysMsgWindow(IPRMainWindow superWindow)
        {
            InitializeComponent();
            this.superWindow = superWindow;
            
        }

     
        /// <summary>
        /// 加载窗口
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Closing += (closingSender, closingArgs) =>
            {
                if (superWindow != null) superWindow.Focus();
            };

            SelectSysMsgFromDB();
        }

        private void SelectSysMsgFromDB()
        {
            IPRUtil.RequestWaitLoading(busyCtrl, "正在加载...");

            DBServiceControl dbServeice = new DBServiceControl()
            {
                resultSelectMsgHandler = new ResultJsonStringHandler(jsonString =>
                {
                    // The busy indicator is cleared before the success check, so it also goes away
                    // on failed replies.
                    IPRUtil.HandlerResultWaitLoading(busyCtrl);
                    // On a failed reply the grid keeps whatever source it had. On success, parsing
                    // falls back to an empty list.
                    if (IPRUtil.IsJsonStringSuccess(jsonString))
                    {
                        SysMsgDataGrid.ItemsSource = IPRUtil.JsonToObject<List<NewSysMsg>>(jsonString, new List<NewSysMsg>());

                    }
                }),
            };

            dbServeice.AllHttpRequest(null, DBServiceControlSwitch.SelectMsg);
        }

        private void SysMsgDataGrid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Cleared first so that a right-click outside any row leaves no menu from the previous
            // row.
            SysMsgDataGrid.ContextMenu = null;
            var element = IPRUtil.GetElementFromPoint(sender as ItemsControl, e.GetPosition(sender as ItemsControl));
            if (null != element)
            {
                SysMsgDataGrid.SelectedItem = element;
                // Captured now, so the menu shows details for the row that was right-clicked even
                // if the selection changes later.
                var selectItem = SysMsgDataGrid.SelectedItem as NewSysMsg;
                Dictionary<string, RoutedEventHandler> intelProMenu = new Dictionary<string, RoutedEventHandler>();
                 
                // 信息
                intelProMenu.Add("系统消息详情", (menuSender, menuArgs) =>
                {
                    // A closed detail window is no longer loaded, so a new one is created in its
                    // place.
                    if (null == sysMsgDetailWindow || !sysMsgDetailWindow.IsLoaded)
                    {
                        this.sysMsgDetailWindow = new SysMsgDetailWindow(this,selectItem);
                        this.sysMsgDetailWindow.Owner = this;
                        this.sysMsgDetailWindow.Show();

                    }
                    else
                    {
                        sysMsgDetailWindow.Activate();
                    }
                });

                SysMsgDataGrid.ContextMenu = IPRUtil.CreateContextMenu(intelProMenu, true);

            }
        }
    }
}
