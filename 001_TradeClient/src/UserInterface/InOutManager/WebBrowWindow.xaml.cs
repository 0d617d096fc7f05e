using System.Windows;
using System.Windows.Controls;
using TradeClient.UserInterface.CustomViews;

namespace TradeClient.UserInterface.InOutManager
{
    /// <summary>
    /// WebBrowWindow.xaml 的交互逻辑
    /// </summary>
    public partial class WebBrowWindow : CBHeaderWindow
    {      

        public WebBrowWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The POST body goes straight to the browser control, and the page opens in it (no
        /// target frame). The empty string adds no extra headers.
        /// </summary>
        public void PostNavigateUrl(string source, byte[] postData)
        {
            this.webBrowser.Navigate(source, null, postData, "");
        }

        /// <summary>
        /// Returns the browser's CanGoBack state.
        /// </summary>
        internal bool IsBusy()
        {
            return this.webBrowser.CanGoBack;
        }
                    
    }

}
