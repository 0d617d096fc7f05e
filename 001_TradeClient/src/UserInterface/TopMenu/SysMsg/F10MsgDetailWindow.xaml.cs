/*
 * Shows a web page in a movable window that the user can drag with the left mouse button. The page
 * address comes from the constructor or the public Url field, and Window_Loaded navigates to it.
 * After each load completes, script error dialogs are suppressed by setting the browser's COM
 * Silent property through reflection.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Reflection;

namespace TradeClient.UserInterface.TopMenu.SysMsg
{
    public partial class F10MsgDetailWindow : Window
    {
        /// <summary>
        /// Starts empty; the one-argument constructor sets it, and it must hold the address before
        /// the window loads.
        /// </summary>
        public string Url = "";

        public F10MsgDetailWindow()
        {
            InitializeComponent();
        }
        public F10MsgDetailWindow(string url)
        {
            InitializeComponent();

            this.Url = url;
        }

        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WebViewCtrl.LoadCompleted += WebViewCtrl_LoadCompleted;
            WebViewCtrl.Navigate(Url);
        }

        public void LoadUrl(string url)
        {
        }

        void WebViewCtrl_LoadCompleted(object sender, NavigationEventArgs e)
        {
            this.SuppressScriptErrors((WebBrowser)sender, true);
        }

        public void SuppressScriptErrors(WebBrowser wb, bool Hide)
        {
            // Returns without change if the private _axIWebBrowser2 field is missing or has no COM
            // object yet. Otherwise it sets Silent to the Hide value.
            FieldInfo fiComWebBrowser = typeof(WebBrowser).GetField("_axIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic);
            if (fiComWebBrowser == null)
                return;
            object objComWebBrowser = fiComWebBrowser.GetValue(wb);
            if (objComWebBrowser == null)
                return;
            objComWebBrowser.GetType().InvokeMember("Silent", BindingFlags.SetProperty, null, objComWebBrowser, new object[] { Hide });
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
        private void Close_Win(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
