using System.Windows;
using TradeClient.UserInterface.CustomViews;

namespace TradeClient.UserInterface.InOutManager
{
    /// <summary>
    /// Confirmation of a subscription: shows what the page is about to subscribe and submits it
    /// through the page on confirm.
    /// </summary>
    public partial class OnlineBuyConfirmWindow : CBHeaderWindow
    {
        private OnlineBuyWarePage page;

        public OnlineBuyConfirmWindow(OnlineBuyWarePage page)
        {
            InitializeComponent();
            this.page = page;
            WareIdLabel.Content = page.info.Ware_id;
            WareNameLabel.Content = page.info.Ware_name;
            PriceLabel.Content = page.WarePriceText.Text;
            CountLabel.Content = page.buyCount;
        }

        private void ConfirmClick(object sender, RoutedEventArgs e)
        {
            this.Close();
            page.Submit();
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
