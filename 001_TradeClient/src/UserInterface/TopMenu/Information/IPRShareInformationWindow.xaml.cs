/*
 * Loads share information from the server when the page loads and shows it in codeBox, with
 * SellLabel and BaseLabel bound to the selected entry. SelectShareInfo turns on the busy
 * indicator, creates a DBServiceControl with a result handler and sends the request. The handler
 * turns off the busy state, rebuilds BindingWares from the JSON reply and selects the first entry.
 * After that, codeBox_SelectionChanged keeps both labels on whatever entry the user picks.
 */
using PELVONOR.UI;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using TradeClient.Controllers;
using TradeClient.Model;
using TradeClient.Utils;

namespace TradeClient.UserInterface.TopMenu.Information
{
    /// <summary>
    /// Interaction logic for IPRShareInformationWindow.xaml
    /// </summary>
    public partial class IPRShareInformationWindow : Page
    {
        /// <summary>
        /// This is the source for codeBox. It is cleared on every reply, so it only ever holds the
        /// latest result.
        /// </summary>
        public ObservableCollection<ShareInfoModel> BindingWares = new ObservableCollection<ShareInfoModel>();

        public IPRShareInformationWindow()
        {
            InitializeComponent();
            Loaded += delegate
            {
                SelectShareInfo();
            };
        }


        public void SelectShareInfo()
        {
            this.busyCtrl.IsBusy = true;

            var dbService = new DBServiceControl
            {
                ResultSelectShareInfoHandler = delegate(string jsonString)
                {
                    busyCtrl.IsBusy = false;
                    BindingWares.Clear();
                    // Any reply that contains the text ErrMsg is treated as an error: its message
                    // is shown and the list stays empty, because it was already cleared above.
                    if (jsonString.Contains("ErrMsg"))
                    {
                        IPRApp.SharedInstance.ShowAlert(string.Format("{0}",
                                                                      LitJson.JsonMapper.ToObject(jsonString)["ErrMsg"]));
                        return;
                    }
                    this.codeBox.ItemsSource = this.BindingWares;
                    // The reply is converted into ShareInfoModel items through a BindingList and
                    // copied into the observable collection the list is bound to.
                    foreach (ShareInfoModel shareInfoModel in IPRUtil.JsonToObject(jsonString, new BindingList<ShareInfoModel>()))
                    {
                        this.BindingWares.Add(shareInfoModel);
                    }
                    // This guard is needed because First() throws on an empty collection, which
                    // happens when the reply holds no entries.
                    if (BindingWares.Count > 0)
                    {
                        codeBox.SelectedItem = BindingWares.First();
                        this.SellLabel.DataContext = BindingWares.First();
                        this.BaseLabel.DataContext = BindingWares.First();
                    }
                    

                }
            };
            dbService.AllHttpRequest(null, (int)DBServiceControl.WebMsg.MSG_MAS_SHAREINFO);

        }

        private void codeBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.SellLabel.DataContext = this.codeBox.SelectedItem;
            this.BaseLabel.DataContext = this.codeBox.SelectedItem;
        }

    }
}
