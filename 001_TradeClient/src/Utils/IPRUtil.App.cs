using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DRAROVEX.CustomControl;
using PELVONOR.UI;
using TradeClient.DataCenter;
using TradeClient.Model;
using TradeClient.UserInterface;
using TradeClient.UserInterface.CustomViews;

namespace TradeClient.Utils
{
    /// <summary>
    /// The helpers of IPRUtil that work on the UI thread, on windows and controls, and on the
    /// program's server lists.
    /// </summary>
    public static partial class IPRUtil
    {
        #region UI线程 (UI thread)

        public static void DoActionInUIThread(Action action)
        {
            DRAROVEXHelper.RunOnUIThread(action);
        }

        public static void MainThreadInvoke(Action action)
        {
            DRAROVEXHelper.RunOnUIThread(action);
        }

        public static void RunOnUIThread(Action action)
        {
            DRAROVEXHelper.RunOnUIThread(action);
        }

        /// <summary>Queues the action on the UI thread and returns at once.</summary>
        public static void DoBeginInvokeInUIThread(Action action)
        {
            var dispatcher = Application.Current != null ? Application.Current.Dispatcher : null;
            if (dispatcher == null)
                action();
            else
                dispatcher.BeginInvoke(action);
        }

        #endregion

        #region 等待框 (busy overlay)

        /// <summary>
        /// Shows the overlay with text; if no reply clears it within IPRConfig.TIMEOUT seconds, the
        /// overlay goes and the time-out message is shown. A reply clears it by HandlerResultWaitLoading
        /// or, as the login's socket answers do, by setting IsBusy false.
        /// </summary>
        public static void RequestWaitLoading(BusyIndicator busy, string text)
        {
            busy.Text = text;
            busy.IsBusy = true;
            TimeOutBgWorker.GetInstance.StartTimoutTimer((sender, e) =>
            {
                if (!e.Cancelled && busy.IsBusy)
                {
                    busy.IsBusy = false;
                    MessageBox.Show(IPRConfig.TIMEOUTMESSAGE);
                }
            });
        }

        /// <summary>Clears the overlay when the reply came; failure handlers call it off the UI thread.</summary>
        public static void HandlerResultWaitLoading(BusyIndicator busy)
        {
            TimeOutBgWorker.GetInstance.CancelTimeOutBgWorker();
            DRAROVEXHelper.RunOnUIThread(() => busy.IsBusy = false);
        }

        #endregion

        #region 窗口与控件 (windows and controls)

        public static bool IsConfirm(string content, string title)
        {
            var box = new MessageBoxWindow(content, title);
            box.ShowDialog();
            return box.IsConfirm;
        }

        /// <summary>Shows window, first creating it from its class name with arg for its constructor.</summary>
        public static void ShowWindow<T>(ref T window, string className, object arg) where T : Window
        {
            if (window == null)
            {
                Type type = typeof(IPRUtil).Assembly.GetType(className);
                window = (T)(arg == null ? Activator.CreateInstance(type) : Activator.CreateInstance(type, arg));
            }
            window.Show();
            window.Activate();
        }

        /// <summary>One menu item per entry, its key as header and its handler on Click.</summary>
        public static ContextMenu CreateContextMenu(Dictionary<string, RoutedEventHandler> items, bool isEnabled)
        {
            ContextMenu menu = new ContextMenu();
            foreach (KeyValuePair<string, RoutedEventHandler> item in items)
            {
                MenuItem menuItem = new MenuItem();
                menuItem.Header = item.Key;
                menuItem.IsEnabled = isEnabled;
                menuItem.Click += item.Value;
                menu.Items.Add(menuItem);
            }
            return menu;
        }

        /// <summary>The data item of the row under point, or null for empty space.</summary>
        public static object GetElementFromPoint(ItemsControl itemsControl, Point point)
        {
            DependencyObject element = itemsControl.InputHitTest(point) as DependencyObject;
            while (element != null && element != itemsControl)
            {
                object item = itemsControl.ItemContainerGenerator.ItemFromContainer(element);
                if (item != DependencyProperty.UnsetValue)
                {
                    return item;
                }
                element = VisualTreeHelper.GetParent(element);
            }
            return null;
        }

        public static void InitComboxOfConfig(ComboBox comboBox, int[] values, string[] names)
        {
            for (int i = 0; i < values.Length; i++)
            {
                comboBox.Items.Add(new CustomComboBoxItem(names[i], values[i]));
            }
        }

        /// <summary>The value of the selected item as a number; 0 when nothing is selected.</summary>
        public static int GetComboBoxSelectItemIntValue(ComboBox comboBox)
        {
            int value;
            return int.TryParse(GetComboBoxSelectItemStringValue(comboBox), out value) ? value : 0;
        }

        public static string GetComboBoxSelectItemStringValue(ComboBox comboBox)
        {
            CustomComboBoxItem item = comboBox.SelectedItem as CustomComboBoxItem;
            return item == null ? "" : string.Format("{0}", item.Value);
        }

        #endregion

        #region 程序 (the program)

        public static bool IsResultStatusSuccess<T>(T status) where T : ResultStatus
        {
            return status != null && string.IsNullOrEmpty(status.ErrMsg);
        }

        /// <summary>
        /// Points the program at the next server not yet used from the lists the start-up fills:
        /// type 1 the trade server, 2 the quote server, any other the HTTP gateway. reset starts
        /// the list over, from the configured server (the site chosen under 线路设置) when it is
        /// listed; false means no server is left.
        /// </summary>
        public static bool SetServiceConfig(uint type = 0, bool reset = false)
        {
            if (type == 1 || type == 2)
            {
                List<ServiceInfo2> list = type == 1 ? AppDataCenter.SharedInstance.TSServiceInfoList : AppDataCenter.SharedInstance.QSServiceInfoList;
                ServiceInfo2 server = type == 1
                    ? ServiceInfo2.Next(list, reset, IPRConfig.SOCKET_SERVER_TRADE_URL, IPRConfig.SOCKET_PORT_TRADE)
                    : ServiceInfo2.Next(list, reset, IPRConfig.SOCKET_SERVER_QUOT_URL, IPRConfig.SOCKET_PORT_QUOT);
                if (server == null)
                {
                    return false;
                }
                if (type == 1)
                {
                    IPRConfig.SOCKET_SERVER_TRADE_URL = server.Host;
                    IPRConfig.SOCKET_PORT_TRADE = int.Parse(server.Port);
                }
                else
                {
                    IPRConfig.SOCKET_SERVER_QUOT_URL = server.Host;
                    IPRConfig.SOCKET_PORT_QUOT = int.Parse(server.Port);
                }
                return true;
            }

            List<ServiceInfo> frontList = AppDataCenter.SharedInstance.FontServiceInfoList;
            if (reset)
            {
                frontList.ForEach(s => s.IsUsed = false);
            }
            ServiceInfo front = frontList.Find(s => !s.IsUsed);
            if (front == null)
            {
                return false;
            }
            front.IsUsed = true;
            IPRConfig.HTTP_SERVER_IP = front.Host;
            IPRConfig.PORT_HTTP = front.HTTPPort;
            return true;
        }

        #endregion
    }
}
