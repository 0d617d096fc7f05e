/*
 * Shows a web page in a window with a busy indicator. When the window loads, it sends its browser
 * to Url with Body as the request body. When the page finishes loading, it hides the indicator and
 * switches the browser to silent mode. Url and Body must be set before the window loads, because
 * they are read only at that point.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace TradeClient.UserInterface.InOutManager
{
    /// <summary>
    /// Interaction logic for TradeClient.UserInterface.InOutManager.InMoneyWebWindow.xaml
    /// </summary>
    public partial class InMoneyWebWindow : Window
    {
        public InMoneyWebWindow()
        {
            this.InitializeComponent();
            this.Loaded += new RoutedEventHandler(Window_Loaded);
        }

        #region PELVONOR.PELVONORInfomationControlLibrity.PELVONORInfomationDetailWindow
        public string Url
        {
            get;
            set;
        }

        public byte[] Body
        {
            get;
            set;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            busyCtrl.IsBusy = true;
            busyCtrl.Text = "正在加载...";
            this.WebViewCtrl.LoadCompleted += new LoadCompletedEventHandler(WebViewCtrl_LoadCompleted);
            // With a null target frame name the page loads into this control, and a non-null Body
            // is sent as post data.
            this.WebViewCtrl.Navigate(this.Url, null, this.Body, null);
        }

        private void WebViewCtrl_LoadCompleted(object sender, NavigationEventArgs e)
     {
            SuppressScriptErrors(this.WebViewCtrl, true);
            busyCtrl.IsBusy = false;

        }
        public void SuppressScriptErrors(WebBrowser wb, bool Hide) {
            // The WPF WebBrowser keeps its COM browser in this private field, and Silent is set on
            // that object through a late-bound call. If the field is missing or still unset, the
            // method returns without changing anything.
            System.Reflection.FieldInfo fiComWebBrowser = typeof(WebBrowser).GetField("_axIWebBrowser2", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (fiComWebBrowser == null)
            {
                return;
            }

            object objComWebBrowser = fiComWebBrowser.GetValue(wb);
            if (objComWebBrowser == null)
               return ;
            objComWebBrowser.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.SetProperty, null, objComWebBrowser, new object[] { Hide });
       }
        #endregion
    }
}
