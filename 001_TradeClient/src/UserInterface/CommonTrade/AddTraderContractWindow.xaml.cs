/*
 * Collects a new contact's name, address, phone and remark for the current trader, checks them,
 * and sends them to the server as a WarePickup through DBServiceControl. On success it asks the
 * owning control's parent to reload its contact list, shows the server's message and closes. The
 * success path reaches the list through superWindow, so the window must be built with the
 * one-argument constructor for that path to work.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using TradeClient.Utils;
using TradeClient.Model;
using TradeClient;
using TradeClient.Controllers;


namespace TradeClient.UserInterface.CommonTrade
{
    /// <summary>
    /// AddTraderContractWindow.xaml 的交互逻辑
    /// </summary>
    public partial class AddTraderContractWindow : UserInterface.CustomViews.CBHeaderWindow
    {
        /// <summary>
        /// Owning control, set only by the one-argument constructor; its own superWindow is where
        /// the reload after a successful add is triggered.
        /// </summary>
        PackTraderContractControl superWindow;

        public AddTraderContractWindow()
        {
            InitializeComponent();
        }

        public AddTraderContractWindow(PackTraderContractControl superWindow)
        {
            InitializeComponent();
            this.superWindow = superWindow;
        }

        /// <summary>
        /// Cancel closes the window only after this Loaded handler has run and attached the click
        /// delegate.
        /// </summary>
        private void CBHeaderWindow_Loaded(object sender, RoutedEventArgs e)
        {
            Cancel.Click += delegate
            {
                this.Close();
            };
        }

        /// <summary>
        /// The checks run in order name, address, phone, and phone format, and each failure alerts
        /// and returns before any request is built. So an empty phone reports emptiness, not
        /// format.
        /// </summary>
        private void Confirm_Click(object sender, RoutedEventArgs e)
        {
            string username = this.UsernameText.Text.Trim();
            if (string.IsNullOrEmpty(username))
            {
                IPRApp.SharedInstance.ShowAlert("联系人名称不能为空");
                return;
            }
            string address = this.AddressText.Text.Trim();
            if (string.IsNullOrEmpty(address))
            {
                IPRApp.SharedInstance.ShowAlert("联系人地址不能为空");
                return;
            }
            string phone = this.PhoneText.Text.Trim();
            if (string.IsNullOrEmpty(phone))
            {
                IPRApp.SharedInstance.ShowAlert("联系人电话不能为空");
                return;
            }
            // The phone must pass IPRUtil.IsNumber and be exactly 11 characters long, so a
            // 10-character value such as 1380013800 is rejected.
            if (!IPRUtil.IsNumber(phone) || phone.Length != 11)
            {
                IPRApp.SharedInstance.ShowAlert("联系人电话格式不正确");
                return;
            }
            // The remark is optional and may be an empty string after trimming.
            string remark = this.RemarkText.Text.Trim();

            WarePickup contact = new WarePickup()
            {
                Traderid = DataCenter.AppDataCenter.SharedInstance.TraderId,
                Username = username,
                Phone = phone,
                Address = address,
                Remark = remark
            };
            new DBServiceControl()
            {
                // The handler only acts when the status is a success. On any other status nothing
                // is shown and the window stays open, so the user can edit and submit again.
                resultAddTraderContractHandler = delegate(string jsonString)
                {
                    ResultStatus status = IPRUtil.JsonToObject<ResultStatus>(jsonString, new ResultStatus());
                    if (IPRUtil.IsResultStatusSuccess(status))
                    {
                        this.superWindow.superWindow.SelectPackTraderContract();
                        IPRApp.SharedInstance.ShowAlert(status.SuccMsg);
                        this.Close();
                    }
                }
            }.AllHttpRequest(new Dictionary<string, Object>() { { "WarePickup", contact } }, DBServiceControlSwitch.AddTraderContact);
        }
    }
}
