/*
 * A small modeless pop-up that shows the title and text of an order result and is owned by the
 * main window. The main window tracks one such pop-up in retHandleOrderWin. Each new pop-up
 * replaces the tracked one, and closing a pop-up clears the reference only while it is still the
 * tracked one. Enter and the button both close it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TradeClient.UserInterface.CustomViews;

namespace TradeClient.UserInterface.CommonTrade
{
    /// <summary>
    /// IPROrderResultWindow.xaml 的交互逻辑
    /// 电子盘订单返回处理
    /// </summary>
    public partial class IPROrderResultWindow : CBHeaderWindow
    {
        public IPROrderResultWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Show returns at once, so a pop-up opened earlier stays open but is no longer tracked
        /// once this one takes its place.
        /// </summary>
        public static void ShowMessageBox(String title, String msg)
        {
            IPROrderResultWindow messageBox = new IPROrderResultWindow();
            messageBox.titleLabel.Content = title;
            messageBox.msgLabel.Content = msg;
            messageBox.Owner = IPRMainWindow.SharedInstance;
            // The main window keeps this as its open order-result pop-up until it closes, unless a
            // newer pop-up has taken its place.
            IPRMainWindow.SharedInstance.retHandleOrderWin = messageBox;
            messageBox.Closed += (sender, e) =>
            {
                // The identity check keeps an older pop-up, when it closes, from clearing a newer
                // one.
                if (IPRMainWindow.SharedInstance.retHandleOrderWin == messageBox)
                {
                    IPRMainWindow.SharedInstance.retHandleOrderWin = null;
                }
            };
            messageBox.Show();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The reference is cleared here, before Close, so the Closed handler then finds a
            // different window or null and changes nothing.
            if (IPRMainWindow.SharedInstance.retHandleOrderWin == this)
            {
                IPRMainWindow.SharedInstance.retHandleOrderWin = null;
            }
            this.Close();
        }

        private void CBHeaderWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Focus starts on the button when the window opens.
            Sumit.Focus();
        }

        private void CBHeaderWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Return)
            {
                // Enter takes the same path as the button.
                Button_Click(null, null);
            }
        }
    }
}
