/*
 * Builds an about window that fills its version label from IPRUtil.GetEdition when constructed,
 * and gives it a home page button that starts a process on a fixed address string.
 */
using System.Diagnostics;
using System.Windows;
using TradeClient.UserInterface.CustomViews;
using TradeClient.Utils;

namespace TradeClient.UserInterface.TopMenu.About
{
    /// <summary>
    /// Interaction logic for IPRAboutWindow.xaml
    /// </summary>
    public partial class IPRAboutWindow : CBHeaderWindow
    {
        public IPRAboutWindow()
        {
            InitializeComponent();
            VersionLabel.Content = string.Format("版本号：{0}", IPRUtil.GetEdition());
        }

        private void HomePageBtn_Click(object sender, RoutedEventArgs e)
        {
           
            Process.Start("http://www.homepage.example");
        }
    }
}
