/*
 * Code-behind for a settings page with three panels: changing the login password, changing the
 * fund password, and editing the trader's bank and contact profile. On load it makes sure the
 * supported-bank list is present before it loads or fetches the profile, because filling the form
 * needs both. The password panels check their input locally and send the change through
 * DBServiceControl. The profile panel posts an edited copy of the cached UserInfo, and on success
 * stores the server's reply as the new cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Newtonsoft.Json;
using LitJson;
using TradeClient.NetWork;
using TradeClient.Model;
using TradeClient.DataCenter;
using TradeClient.Utils;
using TradeClient.UserInterface.CustomViews;
using TradeClient.Controllers;
using PELVONOR.Utils;

namespace TradeClient.UserInterface.ModifyInfo
{
    public partial class IPRModifyInfoPage : Page
    {
        /// <summary>
        /// Trimmed new login password, written by CheckTradePwdInput and read later by Submit_Click
        /// and by its success callback to update the cached password.
        /// </summary>
        private string newTradePassword;
        /// <summary>
        /// Trimmed new fund password, written by CheckFunPwdInput and sent by Submit_Click; it is
        /// never cached.
        /// </summary>
        private string newFunPassword;

        public IPRModifyInfoPage()
        {
            InitializeComponent();

            // Simulates a click on the login-password tab so the page opens on that panel with its
            // button marked.
            Modify_btn_Click(this.Modify_pwd, null);
        }

        /// <summary>
        /// Shared handler for the three tab buttons: it resets every panel and mark, then reveals
        /// one. Any sender that is neither password button falls to the profile panel.
        /// </summary>
        private void Modify_btn_Click(object sender, RoutedEventArgs e)
        {
            this.PwdGrid.Visibility = Visibility.Collapsed;
            this.InfoGrid.Visibility = Visibility.Collapsed;
            this.FunPwdGrid.Visibility = Visibility.Collapsed;

            this.Modify_pwd.Marked = false;
            this.Modify_info.Marked = false;
            this.Modify_Funpwd.Marked = false;

            if (this.Modify_pwd.Equals(sender))
            {
                this.PwdGrid.Visibility = Visibility.Visible;
            }
            else if (this.Modify_Funpwd.Equals(sender))
            {
                this.FunPwdGrid.Visibility = Visibility.Visible;
            }
            else
            {
                this.InfoGrid.Visibility = Visibility.Visible;

            }

            // The mark follows the sender, so a non-CBMarkButton sender shows the profile panel
            // with no tab marked.
            if (sender is CBMarkButton)
            {
                ((CBMarkButton)sender).Marked = true;
            }
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs on every load, so the form is refilled from the cache or the server each time
            // the page is shown.
            CheckIsHaveBankListInfoAndUpdate();
        }

        /// <summary>
        /// Ensures SupportBanks is filled before SelectUserInfo, since UpdateWithUserInfo can only
        /// select a bank present in that list. With a null or empty list it asks the main window to
        /// fetch it.
        /// </summary>
        private void CheckIsHaveBankListInfoAndUpdate()
        {
            var supportBanks = AppDataCenter.SharedInstance.SupportBanks;
            if (supportBanks == null || supportBanks.Count < 1)
            {
                // Both outcomes continue to the profile, so a failed bank fetch still fills the
                // text fields; the bank combobox then ends up empty.
                IPRMainWindow.SharedInstance.SelectSupportBank((succ_string, succ_data) =>
                {
                    this.SelectUserInfo();
                }, fail_string =>
                {
                    SelectUserInfo();
                });
            }
            else
            {
                this.SelectUserInfo();
            }
        }

        /// <summary>
        /// Fills the form from the cached profile or, when none is cached, requests it from the
        /// server and fills the form when the reply arrives.
        /// </summary>
        private void SelectUserInfo()
        {
            //如果没有用户信息就请求.
            if (AppDataCenter.SharedInstance.userInfo == null)
            {
                JsonData jsonData = new JsonData();
                jsonData["Traderid"] = AppDataCenter.SharedInstance.TraderId;
                // Message type 165 with the "TC" prefix; the body carries only the trader id.
                byte[] bytes = IPRUtil.BuildBodyAndAddPrefixWithDataAndType(Encoding.UTF8.GetBytes(jsonData.ToJson()), 165, "TC");
                PELVONORHttpManager.getHttpManager().startHttpRequest(IPRConfig.HTTP_SERVER_URL,Encoding.Default.GetString(bytes));
                // The handlers are attached to the shared manager returned by getHttpManager,
                // right after the request is started.
                PELVONORHttpManager.getHttpManager().OnSuccess += (string result, byte[] dataBytes) =>
                {
                    // The reply is decompressed before its JSON body is parsed. Only a reply
                    // judged successful replaces the cache, so a failed one leaves the form
                    // unchanged.
                    dataBytes = IPRUtil.Decompress(dataBytes);
                    string jsonString = IPRUtil.ParseBodyJsonString(dataBytes);
                    if (IPRUtil.IsJsonStringSuccess(jsonString))
                    {
                        AppDataCenter.SharedInstance.userInfo = IPRUtil.JsonToObject<UserInfo>(jsonString, typeof(UserInfo));
                        UpdateWithUserInfo();
                    }
                };

                // On a network failure the form is filled from whatever profile is cached. A null
                // cache clears every field. Failures arrive off the UI thread.
                PELVONORHttpManager.getHttpManager().OnFailed += ((string message) =>
                {
                    IPRUtil.DoActionInUIThread(() => this.UpdateWithUserInfo());
                    IPRApp.SharedInstance.ShowAlert("网络错误，请检查网络");
                }); 
            }
            else
            {
                this.UpdateWithUserInfo();
            }
            
        }
       
        /// <summary>
        /// Copies the cached profile into the controls. With no profile, every field and the bank
        /// list are cleared.
        /// </summary>
        private void UpdateWithUserInfo()
        {
            var modelInfo = AppDataCenter.SharedInstance.userInfo;
            if (modelInfo != null)
            {
                var supportBanks = AppDataCenter.SharedInstance.SupportBanks;
                // Stays null unless a supported bank's value matches the profile's bank name.
                CustomComboBoxItem bankItem = null;
                if (supportBanks != null)
                {
                    foreach (var itemBank in supportBanks)
                    {
                        // The match is exact and case-sensitive. Only surrounding whitespace is
                        // ignored. A profile with no bank name matches no bank.
                        if (modelInfo.Bank_name != null && itemBank.Value.ToString().Trim().Equals(modelInfo.Bank_name.Trim()))
                        {
                            bankItem = itemBank;
                            break;
                        }
                    }
                    if (bankItem != null)
                    {
                        // The combobox is rebuilt to hold only the matched bank, so the user
                        // cannot pick a different bank here. ModifyInfo_button_Click only checks
                        // that a bank is selected.
                        this.InOut_bank_combobox.Items.Clear();
                        this.InOut_bank_combobox.Items.Add(bankItem);
                        this.InOut_bank_combobox.SelectedIndex = 0;
                    }
                    else
                    {
                        //没有查询到银行就清理银行选择
                        this.InOut_bank_combobox.Items.Clear();
                    }
                }
                else
                {
                    this.InOut_bank_combobox.Items.Clear();
                }

                this.Bank_account_text.Text = modelInfo.Bank_no;
                this.InOutBankAccountNameTBX.Text = modelInfo.Account_name;
                this.Turename_text.Text = modelInfo.Username;
                this.Open_account_text.Text = modelInfo.Bank_address;
                this.Phone_text.Text = modelInfo.Phone;
                this.Postcode_text.Text = modelInfo.Postcode;
                this.Email_text.Text = modelInfo.Email;
                this.Address_text.Text = modelInfo.Address; 

            }
            else
            {
                this.Bank_account_text.Text = null;
                this.InOutBankAccountNameTBX.Text = null;
                this.InOut_bank_combobox.Items.Clear();
                this.Turename_text.Text = null;
                this.Open_account_text.Text = null;
                this.Phone_text.Text = null;
                this.Postcode_text.Text = null;
                this.Email_text.Text = null;
                this.Address_text.Text = null; 
            }
        }

        /// <summary>
        /// Validates the login-password panel and stops at the first failure, showing its alert.
        /// Every box is trimmed first, so "  abc " and "abc" count as equal.
        /// </summary>
        private bool CheckTradePwdInput()
        {
            string oldPassword = Old_password.Password.Trim();
            newTradePassword = New_password.Password.Trim();
            string confrimPwd = Confirm_password.Password.Trim();
           
            if (string.IsNullOrEmpty(oldPassword))
            {
                IPRApp.SharedInstance.ShowAlert("旧登录密码不能为空！");
                return false;
            }
            if (string.IsNullOrEmpty(newTradePassword))
            {
                IPRApp.SharedInstance.ShowAlert("新登录密码不能为空！");
                return false;
            }
            if (string.IsNullOrEmpty(confrimPwd))
            {
                IPRApp.SharedInstance.ShowAlert("确认登录密码不能为空！");
                return false;
            }
            if (!newTradePassword.Equals(confrimPwd))
            {
                IPRApp.SharedInstance.ShowAlert("新登录密码和确认登录密码不一致！");
                return false;
            }
            // The old password is checked locally against the password cached at login. A mismatch
            // is rejected before any request is sent.
            if (!oldPassword.Equals(AppDataCenter.SharedInstance.PassWord))
            {
                IPRApp.SharedInstance.ShowAlert("旧登录密码输入错误！");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Same checks as CheckTradePwdInput, without the local old-password comparison. For the
        /// fund password that check is left to the server.
        /// </summary>
        private bool CheckFunPwdInput()
        {
            string oldPassword = FunOld_password.Password.Trim();
            newFunPassword = FunNew_password.Password.Trim();
            string confrimPwd = FunConfirm_password.Password.Trim();

            if (string.IsNullOrEmpty(oldPassword))
            {
                IPRApp.SharedInstance.ShowAlert("旧资金密码不能为空！");
                return false;
            }
            if (string.IsNullOrEmpty(newFunPassword))
            {
                IPRApp.SharedInstance.ShowAlert("新资金密码不能为空！");
                return false;
            }
            if (string.IsNullOrEmpty(confrimPwd))
            {
                IPRApp.SharedInstance.ShowAlert("确认资金密码不能为空！");
                return false;
            }
            if (!newFunPassword.Equals(confrimPwd))
            {
                IPRApp.SharedInstance.ShowAlert("新资金密码和确认资金密码不一致！");
                return false;
            }
            return true;
        }
         
        /// <summary>
        /// Each submit button names its panel in Tag: "1" for the login password and "2" for the
        /// fund password. Any other integer leaves isPass false, so nothing is sent.
        /// </summary>
        private void Submit_Click(object sender, RoutedEventArgs e)
        {
            if (sender != null && sender is Button)
            {
                int index = int.Parse((sender as Button).Tag.ToString());
                bool isPass = false;
                if (index == 1)
                {
                    isPass = this.CheckTradePwdInput();
                }
                else if (index == 2)
                {
                    isPass = CheckFunPwdInput();
                }

                if (isPass)
                {
                    string nickName = AppDataCenter.SharedInstance.UserName;
                    long traderId = AppDataCenter.SharedInstance.TraderId;

                    DBServiceControl dbServiceControl = new DBServiceControl();
                    // The handler is set before AllHttpRequest so it is in place when the reply is
                    // delivered. A result that is not a success shows nothing here.
                    dbServiceControl.ResultModifyPWDHandler = jsonString =>
                    {
                        ResultStatus resultStatus = IPRUtil.JsonToObject<ResultStatus>(jsonString, new ResultStatus());
                        if (IPRUtil.IsResultStatusSuccess<ResultStatus>(resultStatus))
                        {
                            //修改密码成功.
                            if (index == 1)
                            {
                                // Only the login password is cached. Updating it keeps the local
                                // old-password check in CheckTradePwdInput correct for the next
                                // change.
                                AppDataCenter.SharedInstance.PassWord = newTradePassword;
                            }
                            IPRApp.SharedInstance.ShowAlert(resultStatus.SuccMsg);
                        }
                    };
                    Dictionary<string, object> dic = new Dictionary<string, object>();
                    dic.Add("traderId", traderId);
                    dic.Add("nickname", nickName);
                    if (index == 1)
                    {
                        // The old password is read from the box again and trimmed, which gives the
                        // same value the check just validated.
                        dic.Add("oldpwd", Old_password.Password.Trim());
                        dic.Add("pwd", newTradePassword);
                        // Optype tells the server which password changes: 0 for login and 1 for
                        // fund.
                        dic.Add("Optype", 0);
                    }
                    else if (index == 2)
                    {
                        dic.Add("oldpwd", FunOld_password.Password.Trim());
                        dic.Add("pwd", newFunPassword);
                        dic.Add("Optype", 1);
                    }
                    
                    dbServiceControl.AllHttpRequest(dic, DBServiceControlSwitch.ModifyTraderWindow);

                }
            }
        }
          
        /// <summary>
        /// Checks the profile panel in this order: bank selected, account number, account name,
        /// branch, phone length, then phone format. The first failure shows an alert and returns.
        /// </summary>
        private void ModifyInfo_button_Click(object sender, RoutedEventArgs e)
        {
            if (InOut_bank_combobox.SelectedValue == null)
            {
                IPRApp.SharedInstance.ShowAlert("银行名称不能为空!");
                return;
            }

            if (IPRUtil.IsStringValueNull(Bank_account_text.Text.Trim()))
            {
                IPRApp.SharedInstance.ShowAlert("银行账号不能为空!");
                return;
            }

            if (string.IsNullOrEmpty(InOutBankAccountNameTBX.Text.Trim()))
            {
                IPRApp.SharedInstance.ShowAlert("银行账户名称不能为空!");
                return;
            }

            if (PELVONORUtil.IsStringValueNull(Open_account_text.Text))
            {
                IPRApp.SharedInstance.ShowAlert("开户支行不能为空!");
                return;
            }

            String phone = Phone_text.Text.Trim();
            // Length is checked before format. For example, a 10-digit number gets the length
            // alert and never reaches IsMobilePhoneCN.
            if (String.IsNullOrEmpty(phone) || phone.Length != 11)
            {
                IPRApp.SharedInstance.ShowAlert("请检查手机号长度");
                return;
            }

            if (!ValidatorHelper.IsMobilePhoneCN(phone))
            {
                IPRApp.SharedInstance.ShowAlert("手机号格式错误");
                return;
            }
       
            // The changes go into a deep copy, so the cached profile stays the same until the
            // server confirms. The bank name is not taken from the combobox; the copy keeps the
            // cached Bank_name.
            UserInfo model = IPRUtil.DeepCopy(AppDataCenter.SharedInstance.userInfo);
            model.Nickname = AppDataCenter.SharedInstance.UserName;

            model.Phone = Phone_text.Text;
            model.Account_name = InOutBankAccountNameTBX.Text.Trim();
            model.Bank_address = Open_account_text.Text.Trim();
            model.Bank_no = Bank_account_text.Text.Trim();

            // Email, address and postcode are sent as typed, without trimming or validation.
            model.Email = Email_text.Text;
            model.Address = Address_text.Text;
            model.Postcode = Postcode_text.Text;
            model.Traderid = AppDataCenter.SharedInstance.TraderId;
             
            string json = JsonConvert.SerializeObject(model);

            // Message type 27 with the same "TC" framing used for the profile query.
            byte[] bytes = IPRUtil.BuildBodyAndAddPrefixWithDataAndType(Encoding.UTF8.GetBytes(json), 27, "TC");
            PELVONORHttpManager.getHttpManager().startHttpRequest(IPRConfig.HTTP_SERVER_URL,Encoding.Default.GetString(bytes));
            PELVONORHttpManager.getHttpManager().OnSuccess += (string result, byte[] dataBytes) =>
            {
                dataBytes = IPRUtil.Decompress(dataBytes);
                string jsonString = IPRUtil.ParseBodyJsonString(dataBytes);
                if (IPRUtil.IsJsonStringSuccess(jsonString))
                {
                    // The server's reply, not the local copy, becomes the cached profile, so the
                    // form shows what the server stored.
                    AppDataCenter.SharedInstance.userInfo = IPRUtil.JsonToObject<UserInfo>(jsonString, typeof(UserInfo));
                    UpdateWithUserInfo();
                    IPRApp.SharedInstance.ShowAlert("修改成功");
                }
            };

            // On failure the form is refilled from the unchanged cache, which throws away the
            // user's unsent edits.
            PELVONORHttpManager.getHttpManager().OnFailed += ((string message) =>
            {
                IPRUtil.DoActionInUIThread(() => this.UpdateWithUserInfo());
                IPRApp.SharedInstance.ShowAlert("网络错误，请检查网络");
            }); 
        }

    }
}
