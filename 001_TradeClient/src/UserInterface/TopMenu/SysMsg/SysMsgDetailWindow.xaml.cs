/*
 * Shows the detail page of one system message in an embedded browser, opened from a
 * SelectSysMsgWindow. The detail URL is built from IPRConfig.SYS_MSG_DETAIL_URL and the message
 * id. Cancel hands focus back to the opening window before closing. Only the two-argument
 * constructor hooks Loaded, so a window made with the parameterless constructor loads no page.
 */
using System.Windows;
using System.Windows.Input;

namespace TradeClient.UserInterface.TopMenu.SysMsg
{
    /// <summary>
    /// SysMsgDetailWindow.xaml 的交互逻辑
    /// </summary>
    public partial class SysMsgDetailWindow : Window
    {
        /// <summary>
        /// The list window that opened this one; Cancel gives it focus again.
        /// </summary>
        private SelectSysMsgWindow superWindow;
         
        /// <summary>
        /// The message whose Id selects the page; it must be non-null by the time the window loads.
        /// </summary>
        private Model.NewSysMsg systemMsg;
        

        public SysMsgDetailWindow()
        {
            InitializeComponent();
        }

        public SysMsgDetailWindow(SelectSysMsgWindow superWindow, Model.NewSysMsg systemMsg)
        {
            InitializeComponent();
            this.Loaded += Window_Loaded;
            this.superWindow = superWindow;
            this.systemMsg = systemMsg;

        }

        /// <summary>
        /// 加载窗口
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
          
            // Focus is passed to the list window before closing, so the user returns to the list.
            this.Cancel.Click += (cancelSender, cancelArgs) =>
            {
                this.superWindow.Focus();
                this.Close();
            };

            this.WebViewCtrl.LoadCompleted += new System.Windows.Navigation.LoadCompletedEventHandler(this.WebViewCtrl_LoadCompleted);

            // The id is appended as a query string without encoding; for example, a message with
            // Id 15 adds "?id=15" to the configured detail URL.
            string newUrl = IPRConfig.SYS_MSG_DETAIL_URL + "?id=" + systemMsg.Id;

            this.WebViewCtrl.Navigate(newUrl);
             
        }

        private void WebViewCtrl_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            SuppressScriptErrors((System.Windows.Controls.WebBrowser)sender, true);
        }

        public void SuppressScriptErrors(System.Windows.Controls.WebBrowser wb, bool Hide)
        {
            // Sets the Silent property on the WebBrowser's COM object, reached through the private
            // _axIWebBrowser2 field, so that script errors raise no dialogs. The method returns
            // early if the field or the COM object is missing.
            System.Reflection.FieldInfo fiComWebBrowser = typeof(System.Windows.Controls.WebBrowser).GetField("_axIWebBrowser2", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (fiComWebBrowser == null)
                return;
            object objComWebBrowser = fiComWebBrowser.GetValue(wb);
            if (objComWebBrowser == null)
                return;
            objComWebBrowser.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.SetProperty, null, objComWebBrowser, new object[] { Hide });
        }


        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }


    }

}
