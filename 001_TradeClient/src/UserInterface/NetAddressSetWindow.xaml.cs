/*
 * Lists front-end service entries taken from AppDataCenter and lets the user apply one of them to
 * IPRConfig. The user can apply an entry through the row's right-click "连接" menu, or by checking
 * its radio button and pressing the use button. Both paths write the same six settings: trade and
 * quote hosts and ports, plus the HTTP host and port. A ping button fills every entry's Status
 * with its round-trip time or a timeout text.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Runtime.Serialization;
using TradeClient.Utils;
using TradeClient.Controllers;
using PELVONOR.UI;
using TradeClient.DataCenter;
using TradeClient.Model;

namespace TradeClient.UserInterface
{
    class MyMenuClass
    {
        public string ContentName
        {
            get;
            set;
        }
        public string ImageUri
        {
            get;
            set;
        }
        public string TagInfo
        {
            get;
            set;
        }
    }

    public partial class NetAddressSetWindow : Window
    {
        /// <summary>
        /// Set on load from AppDataCenter's FontServiceInfoList and bound as the grid's items.
        /// </summary>
        List<ServiceInfo> serviceList;
        /// <summary>
        /// Holds the CommandParameter of the last checked radio button; it stays null until one is
        /// checked, and Used_Click refuses to act while it is null.
        /// </summary>
        ServiceInfo currentSelected;
        public NetAddressSetWindow()
        {
            InitializeComponent();
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //从app缓存获取
            serviceList = AppDataCenter.SharedInstance.FontServiceInfoList;

            this.NetAddressDataGrid.ItemsSource = serviceList;
        }

        private void NetAddressDataGrid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The menu is cleared first, so a right-click on empty space shows no menu. A hit on a
            // row selects that row and builds a one-item menu.
            this.NetAddressDataGrid.ContextMenu = null;
            object element = IPRUtil.GetElementFromPoint((ItemsControl)sender, e.GetPosition((ItemsControl)sender));
            if (element != null)
            {
                this.NetAddressDataGrid.SelectedItem = element;
                ServiceInfo selectItem = NetAddressDataGrid.SelectedItem as ServiceInfo;

                var menuItems = new Dictionary<string, RoutedEventHandler>();
                menuItems.Add("连接", (a, b) =>
                {
                    // The lambda captures selectItem, so the menu applies the row that was
                    // right-clicked even if the selection changes later.
                    IPRConfig.SOCKET_SERVER_TRADE_URL = selectItem.Host;
                    // int.Parse throws FormatException on a non-numeric port, which stops the
                    // assignments at that point; HTTPPort is copied without parsing.
                    IPRConfig.SOCKET_PORT_TRADE = int.Parse(selectItem.TradePort);
                    IPRConfig.SOCKET_SERVER_QUOT_URL = selectItem.Host;
                    IPRConfig.SOCKET_PORT_QUOT = int.Parse(selectItem.QuotPort);
                    IPRConfig.HTTP_SERVER_IP = selectItem.Host;
                    IPRConfig.PORT_HTTP = selectItem.HTTPPort;
                });
                this.NetAddressDataGrid.ContextMenu = IPRUtil.CreateContextMenu(menuItems, true);
            }
        }

        //将列表所有IP测试一次
        private void CButton_Click(object sender, RoutedEventArgs e)
        {
            // Pings run synchronously in the click handler, each taking up to 3000 ms. For
            // example, four unreachable hosts can hold the window for about 12 seconds. The
            // payload is the bytes of an empty string.
            Ping ping = new Ping();
            PingOptions options = new PingOptions();
            // 设置一些数据传输的选项
            options.DontFragment = true;
            // 创建一个字符串发送到主机
            string data = "";
            Byte[] byteBuffer = Encoding.ASCII.GetBytes(data);
            // 设置主机响应的超时时间
            int timeout = 3000;
            foreach (ServiceInfo serviceInfoItem in AppDataCenter.SharedInstance.FontServiceInfoList)
            {
                PingReply reply = null;
                try
                {
                    reply = ping.Send(serviceInfoItem.Host, timeout, byteBuffer, options);
                }
                catch (PingException)
                {
                }
                // A PingException, for example from a host name that cannot be resolved, leaves
                // reply null, so that entry gets the timeout text. A reply of 42 ms gives the text
                // "42ms".
                if (reply != null && reply.Status == IPStatus.Success)
                {
                    serviceInfoItem.Status = reply.RoundtripTime + "ms";
                }
                else
                {
                    serviceInfoItem.Status = "超时";
                }
            }
            ping.Dispose();
        }

        
        private void button_Back_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            currentSelected = (ServiceInfo)((RadioButton)sender).CommandParameter;
        }

        /// <summary>
        /// 使用
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Used_Click(object sender, RoutedEventArgs e)
        {
            if (currentSelected == null)
            {
                IPRApp.SharedInstance.ShowAlertNoMainWindow("请先选择站点");
                return;
            }
            // These are the same six assignments as the context-menu action; afterwards the window
            // closes.
            IPRConfig.SOCKET_SERVER_TRADE_URL = currentSelected.Host;
            IPRConfig.SOCKET_PORT_TRADE = int.Parse(currentSelected.TradePort);
            IPRConfig.SOCKET_SERVER_QUOT_URL = currentSelected.Host;
            IPRConfig.SOCKET_PORT_QUOT = int.Parse(currentSelected.QuotPort);
            IPRConfig.HTTP_SERVER_IP = currentSelected.Host;
            IPRConfig.PORT_HTTP = currentSelected.HTTPPort;
            this.Close();
        }
    }
}
