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
        /// The target frame name and the POST body go straight to the browser control. The empty
        /// string adds no extra headers.
        /// </summary>
        public void PostNavigateUrl(string source, byte[] postData)
        {
            this.webBrowser.Navigate(source,"_blank" , postData, "");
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
