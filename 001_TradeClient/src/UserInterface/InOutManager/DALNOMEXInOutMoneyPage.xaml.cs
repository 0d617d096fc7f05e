/*
 * Drives a WPF page where a trader signs or unsigns a bank account, deposits, withdraws and views
 * deposit and withdrawal history. On construction it fills defaults, then chains requests: user
 * info, then the supported bank list, then UpdateUserView and a sign-state query, with each fetch
 * moving on even when it fails. Replies from CoreMoneyControl calls all arrive in
 * DidFinishedRequest, which branches on the type in the 8-byte header. Type 132 updates
 * signAccount and switches the visible tab, 145 fills the history list, and others show a success
 * message. Deposits and withdrawals are sent straight through the HTTP manager as type 137 JSON
 * bodies, gated by input checks and a 10-second throttle per direction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TradeClient.Controllers;
using TradeClient.DataCenter;
using TradeClient.Model;
using TradeClient.NetWork;
using TradeClient.Utils;
using TradeClient.UserInterface.CustomViews;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Input;
using System.Text;
using LitJson;
using System.Windows.Threading;
using System.Text.RegularExpressions;

namespace TradeClient.UserInterface.InOutManager
{
    public partial class DALNOMEXInOutMoneyPage : Page
    {

        WebBrowser browser = new WebBrowser();
        //签约账权限
        SignAccount signAccount = new SignAccount { Sign_type = 0, Sign_state = 0 };
        

        /// <summary>
        /// Shared by both grids: each reply clears and refills it, and DidFinishedRequest binds it
        /// to whichever grid is visible.
        /// </summary>
        BindingList<InOutMoneyModel> dataSourceDataList = new BindingList<InOutMoneyModel>();
        /// <summary>
        /// First page number sent to the server; more_Click counts up from the label, so pages are
        /// 1-based.
        /// </summary>
        private int DefultIdx = 1;
        /// <summary>
        /// Rows requested per page, and the divisor for the page count: 250 total rows give 3
        /// pages.
        /// </summary>
        private int DefultSize = 100;
        /// <summary>
        /// Fixed when the page is constructed; every today query and today paging call sends this
        /// same date as both start and end for as long as the page lives.
        /// </summary>
        private String CurrentDay = DateTime.Now.ToString("yyyy-MM-dd");    //当前日期
        /// <summary>
        /// Accepts digits with an optional one- or two-digit fraction: "12" and "12.5" pass, while
        /// "12.345", ".5" and "-1" fail. Zero passes here and is rejected by the separate positive
        /// check.
        /// </summary>
        private Regex regex = new Regex(@"^(\d+)(\.\d{1,2})?$");
        /// <summary>
        /// Time of the last accepted deposit; it starts at zero so the first deposit always clears
        /// the 10-second throttle.
        /// </summary>
        private TimeSpan currentInTime = new TimeSpan(0);
        /// <summary>
        /// Same role for withdrawals, but Submit_Out_Click2 stores it before validating the input.
        /// </summary>
        private TimeSpan currentTime = new TimeSpan(0);


        public DALNOMEXInOutMoneyPage()
        {
            InitializeComponent();
            // The default history range covers seven calendar days, today included.
            StartDate.Text = DateTime.Now.AddDays(-6).ToString("yyyy-MM-dd");
            EndDate.Text = DateTime.Now.ToString("yyyy-MM-dd");
            // This only clears the list and shows the today grid; no query is sent until a click
            // or a withdrawal reply.
            UpdateSelectTypeClickWithButton(Today_Inout);
            // With signAccount still at 0/0 this shows the sign form; the later 132 reply switches
            // to the matching tab.
            InOut_Click(signBankButton, null);

            // The numbers 3 and 12 match the pay type values that NewInMoneyOperate parses from
            // SelectedValue.
            In_Pay_type.Items.Add(new CustomComboBoxItem("快付通", 3));
            In_Pay_type.Items.Add(new CustomComboBoxItem("启付宝", 12));
            In_Pay_type.SelectedIndex = 0;

            Out_Pay_type.Items.Add(new CustomComboBoxItem("快付通", 3));
            Out_Pay_type.Items.Add(new CustomComboBoxItem("启付宝", 12));
            Out_Pay_type.SelectedIndex = 0;

            // Starts the user info, then bank list, then view and sign-state chain; the replies
            // come back asynchronously.
            this.CheckIsUserInfoAndUpdate();

            //请求刷新一下账户资金信息
            CoreMoneyControl.GetInstance.SelectMoneyByTraderId(AppDataCenter.SharedInstance.TraderId, null);

        }

        #region DALNOMEXInOutMoneyPage methods

        /// <summary>
        /// 更新选中的类型button
        /// </summary>
        /// <param name="sender"></param>
        private void UpdateSelectTypeClickWithButton(object sender)
        {
            // Both tab markers are cleared first so exactly one ends up marked, and the list is
            // emptied so old rows never show in the newly visible grid.
            Today_Inout.Marked = false;
            History_Inout.Marked = false;
            dataSourceDataList.Clear();
            // Any sender other than Today_Inout, null included, selects the history tab.
            if (Today_Inout.Equals(sender))
            {
                Today_Inout.Marked = true;
                HistoryGrid.Visibility = Visibility.Collapsed;
                TodayInoutDataGrid.Visibility = Visibility.Visible;
            }
            else
            {
                History_Inout.Marked = true;
                HistoryGrid.Visibility = Visibility.Visible;
                TodayInoutDataGrid.Visibility = Visibility.Collapsed;
                // Resetting both labels to 1 makes more_Click return at once until a history reply
                // sets the real page count.
                pageIndexLabel.Content = "1";
                totalCountLabel.Content = "1";
            }
        }

        private void UpdateButton_Click(object sender, RoutedEventArgs e)
        {
            // Refresh applies only to the today tab; on the history tab the user must press query.
            if (this.Today_Inout.Marked == true)
            {
                Inout_Type_Click(Today_Inout, null);
            }
        }

        /// <summary>
        /// Every grid and every tab marker is reset first, then the sender and signAccount decide
        /// which grid and which tab buttons show. A null or unknown sender leaves all grids hidden
        /// but still shows the terminate, deposit and withdraw buttons.
        /// </summary>
        private void InOut_Click(object sender, RoutedEventArgs e)
        {
            //默认会隐藏所有的编辑框
            this.signBankGrid.Visibility = Visibility.Collapsed;
            this.termBankGrid.Visibility = Visibility.Collapsed;
            this.OutMoneyGrid2.Visibility = Visibility.Collapsed;
            this.InMoneyGrid.Visibility = Visibility.Collapsed;
            this.signingBankGrid.Visibility = Visibility.Collapsed;
            this.termingBankGrid.Visibility = Visibility.Collapsed;

            this.signBankButton.Marked = false;
            this.termBankButton.Marked = false;
            this.inMoneyButton.Marked = false;
            this.outMoneyButton.Marked = false;
            // Sign tab: the other three buttons are hidden. A signed account (type 1, state 1)
            // shows the signed-status grid, and any other pair shows the sign form.
            if (signBankButton.Equals(sender))
            {
                signBankButton.Marked = true;
                signBankButton.Visibility = Visibility.Visible;
                termBankButton.Visibility = Visibility.Collapsed;
                inMoneyButton.Visibility = Visibility.Collapsed;
                outMoneyButton.Visibility = Visibility.Collapsed;
                if (signAccount.Sign_type == 1 && signAccount.Sign_state == 1)
                {
                    this.signingBankGrid.Visibility = Visibility.Visible;
                }
                else
                {
                    this.signBankGrid.Visibility = Visibility.Visible;
                }
            }
            else if (termBankButton.Equals(sender))
            {
                termBankButton.Marked = true;
                // Type 0 with state 1 shows the terminating-status grid and hides deposit and
                // withdraw. Otherwise the terminate form shows alongside the deposit and withdraw
                // buttons.
                if (signAccount.Sign_type == 0 && signAccount.Sign_state == 1)
                {
                    this.termingBankGrid.Visibility = Visibility.Visible;
                    signBankButton.Visibility = Visibility.Collapsed;
                    termBankButton.Visibility = Visibility.Visible;
                    inMoneyButton.Visibility = Visibility.Collapsed;
                    outMoneyButton.Visibility = Visibility.Collapsed;
                }
                else
                {
                    this.termBankGrid.Visibility = Visibility.Visible;
                    signBankButton.Visibility = Visibility.Collapsed;
                    termBankButton.Visibility = Visibility.Visible;
                    inMoneyButton.Visibility = Visibility.Visible;
                    outMoneyButton.Visibility = Visibility.Visible;
                }
            }
            else
            {
                if (inMoneyButton.Equals(sender))
                {
                    inMoneyButton.Marked = true;
                    this.InMoneyGrid.Visibility = Visibility.Visible;
                }
                else if (outMoneyButton.Equals(sender))
                {
                    outMoneyButton.Marked = true;
                    this.OutMoneyGrid2.Visibility = Visibility.Visible;
                }
                signBankButton.Visibility = Visibility.Collapsed;
                termBankButton.Visibility = Visibility.Visible;
                inMoneyButton.Visibility = Visibility.Visible;
                outMoneyButton.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 检查是否有个人信息并更新
        /// </summary>
        private void CheckIsUserInfoAndUpdate()
        {
            //如果用户信息为空则请求一次
            if (AppDataCenter.SharedInstance.userInfo == null)
            {
                // Both callbacks continue the chain, so the page proceeds even when this fetch
                // fails; UpdateUserView then changes nothing if user info is still null.
                IPRMainWindow.SharedInstance.SelectUserInfo((ret, data) =>
                {
                    this.CheckIsHaveBankListInfoAndUpdate();
                }, (ret) =>
                {
                    this.CheckIsHaveBankListInfoAndUpdate();
                });
            }
            else
            {
                this.CheckIsHaveBankListInfoAndUpdate();
            }
        }

        /// <summary>
        /// 检查是否有支持的列表
        /// </summary>
        private void CheckIsHaveBankListInfoAndUpdate()
        {
            //如果支持银行的列表为空则请求一次信息
            if (AppDataCenter.SharedInstance.SupportBanks == null || AppDataCenter.SharedInstance.SupportBanks.Count < 1)
            {
                // Same pattern: success and failure both go on to UpdateUserInfoAndRequestNewInfo.
                IPRMainWindow.SharedInstance.SelectSupportBank((ret, data) =>
                {
                    this.UpdateUserInfoAndRequestNewInfo();
                }, (ret) =>
                {
                    this.UpdateUserInfoAndRequestNewInfo();
                });
            }
            else
            {
                this.UpdateUserInfoAndRequestNewInfo();
            }
        }

        /// <summary>
        /// 更新个人信息并且请求签约账户信息
        /// </summary>
        private void UpdateUserInfoAndRequestNewInfo()
        {
            // The view is filled before the sign-state query, so the forms already hold user data
            // when the 132 reply switches tabs.
            this.UpdateUserView();
            CoreMoneyControl.GetInstance.SelectSignAccountState(DidFinishedRequest, DidFailRequest);
        }


        /// <summary>
        /// 更新出入金信息界面中的用户信息
        /// </summary>
        private void UpdateUserView()
        {
            // Rebuilds the combos and labels from the cached user info, clearing each combo before
            // adding, so repeated calls do not duplicate items. With null user info nothing
            // changes.
            UserInfo UserInfo = AppDataCenter.SharedInstance.userInfo;
            if (UserInfo != null)
            {
                //设置出金部分的用户银行信息，从银行数据中查找是否有对应的银行名称
               
                Out_bank2.Items.Clear();
                In_bank.Items.Clear();

                CustomComboBoxItem userBank = null;

                //出金
                if (AppDataCenter.SharedInstance.SupportBanks != null && AppDataCenter.SharedInstance.SupportBanks.Count > 0)
                {
                    foreach (CustomComboBoxItem item in AppDataCenter.SharedInstance.SupportBanks)
                    {
                        // The supported bank whose Value equals the user's Bank_name, after
                        // trimming, becomes the single deposit and withdraw bank. With no match,
                        // or no Bank_name, both bank combos stay empty and both submit handlers
                        // refuse to proceed.
                        if (UserInfo.Bank_name != null && item.Value.ToString().Trim().Equals(UserInfo.Bank_name.Trim()))
                        {
                            userBank = item;
                            Out_bank2.Items.Add(item);
                            Out_bank2.SelectedIndex = 0;
                            break;
                        }
                    }

                    // The sign combo lists every supported bank, while the deposit and withdraw
                    // bank combos get only the matched one.
                    this.signInBankCombox.Items.Clear();
                    foreach (CustomComboBoxItem item in AppDataCenter.SharedInstance.SupportBanks)
                    {
                        this.signInBankCombox.Items.Add(item);
                    }
                }

                // The deposit combo reuses the same matched item, so deposit and withdraw always
                // name the same bank.
                if (userBank != null)
                {
                    In_bank.Items.Add(userBank);
                    In_bank.SelectedIndex = 0;
                }

                //签约银行有名字
                this.signInBankUserNameTextBox.Text = UserInfo.Account_name;
                //出入金账户的银行账户只有一个
                In_account.Items.Clear();
                // Text and value are both the user's bank number, which the deposit request reads
                // back through SelectedValue as Account_no.
                In_account.Items.Add(new CustomComboBoxItem(UserInfo.Bank_no, UserInfo.Bank_no));
                In_account.SelectedIndex = 0;
                //签约银行账号是交易账户
                this.signInAccount.Content = UserInfo.Traderid;
                //签约银行姓名-交易账户姓名
                this.signInName.Content = UserInfo.Username;
                //签约银行证件号码
                this.signInCertNoTextBox.Text = UserInfo.Id_no;
                //默认选择
                this.signInBankCombox.SelectedIndex = 0;
                //默认选择账户类型
                this.signInAccountTypeComBox.Items.Clear();
                // Only the user's own account type is offered; SignInClick sends Account_type from
                // user info, not from this combo.
                this.signInAccountTypeComBox.Items.Add(new CustomComboBoxItem(UserInfo.Account_type_String, UserInfo.Account_type.ToString()));
                this.signInAccountTypeComBox.SelectedIndex = 0;
                //开户行
                this.signInBankCreateTextBox.Text = UserInfo.Bank_address;
                //默认客户信息
                this.signInBankDescTextBox.Text = UserInfo.Description;

                //解约账户
                //解约账户
                this.termAccountLabel.Content = UserInfo.Traderid;
                //解约姓名
                this.termNameLabel.Content = UserInfo.Username;

                //入金界面
                System.ComponentModel.BindingList<CustomComboBoxItem> m_accountTypeList = new BindingList<CustomComboBoxItem>();
                // Unlike the combos above, this one is bound through ItemsSource with a fresh list
                // on each call.
                m_accountTypeList.Add(new CustomComboBoxItem(UserInfo.Account_type_String, UserInfo.Account_type));
                In_money_card_type.ItemsSource = m_accountTypeList;
                In_money_card_type.Items.Refresh();
                In_money_card_type.SelectedIndex = 0;

                //出金界面
                Out_account2.Items.Clear();
                Out_account2.Items.Add(new CustomComboBoxItem(UserInfo.Bank_no, UserInfo.Bank_no));
                Out_account2.SelectedIndex = 0;

                //设置出金界面可用资金
                if (AppDataCenter.SharedInstance.AccountMoneyList != null && AppDataCenter.SharedInstance.AccountMoneyList.Count > 0 && AppDataCenter.SharedInstance.AccountMoneyList[0] != null)
                {
                    // Only the first money entry is shown, the same entry whose usable money
                    // Submit_Out_Click2 uses as the cap.
                    this.Out_money_Available2.Text = AppDataCenter.SharedInstance.AccountMoneyList[0].M_nCanUseMoney;
                }

            }
        }

        /// <summary>
        /// 数据成功获取
        /// </summary>
        /// <param name="result"></param>
        internal void DidFinishedRequest(string result, byte[] dataBytes)
        {
            // The first 8 bytes are read as the header before decompression, so dataBytes must
            // hold at least 8 bytes. The header's Type selects the branch below.
            Byte[] head = new Byte[8];
            Array.Copy(dataBytes, head, 8);

            IPRHttpStruct.HEAD header = (IPRHttpStruct.HEAD)IPRUtil.BytesToStruct(head, typeof(IPRHttpStruct.HEAD));

            dataBytes = IPRUtil.Decompress(dataBytes);

            String jsonString = IPRUtil.ParseBodyJsonString(dataBytes);
            // Replies that IsJsonStringSuccess rejects end here with no alert.
            if (IPRUtil.IsJsonStringSuccess(jsonString))
            {
                JsonData jd = JsonMapper.ToObject(jsonString);

                // 137 is the same type code the deposit and withdraw bodies are built with.
                if (header.Type == 137)
                {
                    #region 出入金申请
                    if (jsonString.Contains(@"SuccMsg"))
                    {
                        IPRApp.SharedInstance.ShowAlert(String.Format("{0}", jd["SuccMsg"]));
                    }
                    #endregion
                }
                else if (header.Type == 145)
                {
                    #region 查看历史出入金
                    // Each entry becomes one row: In_or_out 0 is labelled a deposit and any other
                    // value a withdrawal, and State is kept as an int.
                    IList data = jd["InoutHistory"];
                    dataSourceDataList.Clear();
                    for (int i = 0; i < data.Count; i++)
                    {
                        JsonData item = (JsonData)data[i];

                        InOutMoneyModel model = new InOutMoneyModel();
                        model.Serial = String.Format("{0}", item["Serial"]);
                        model.In_or_out = ((int)item["In_or_out"]) == 0 ? "存款" : "取款";
                        model.Apply_time = String.Format("{0}", item["Serial_time"]);
                        model.Amount = IPRUtil.GetShowPriceString(item["Amount"].ToString());
                        model.Trader = long.Parse(item["Trader"].ToString());
                        model.Bank_name = String.Format("{0}", item["Account_name"]);
                        model.Account_no =String.Format("{0}",  item["Account_no"]);
                        model.Status = (int)item["State"];
                        model.Description = String.Format("{0}", item["Check_msg"]);
                        model.Err_code = (item["Err_code"]).ToString();
                        model.Err_reason = (item["Err_reason"]).ToString();

                        dataSourceDataList.Add(model);
                    }

                    IDictionary page = jd["Page"];
                    pageIndexLabel.Content = string.Format("{0}", page["PageIndex"]);
                    int totalCount = int.Parse(string.Format("{0}", page["TotalCount"]));
                    // Ceiling division: 250 rows give 250 % 100 = 50 > 0, so 2 + 1 = 3 pages; 200
                    // rows give 2; 0 rows give 0.
                    int totalPage = totalCount % this.DefultSize > 0 ? totalCount / this.DefultSize + 1 : totalCount / this.DefultSize;
                    totalCountLabel.Content = string.Format("{0}", totalPage);
                    // The reply binds to whichever grid is visible now, not necessarily the one
                    // that sent the request.
                    if (this.TodayInoutDataGrid.Visibility == Visibility.Visible)
                    {
                        this.TodayInoutDataGrid.ItemsSource = this.dataSourceDataList;

                    }
                    else
                    {
                        this.HistoryInOutDataGrid.ItemsSource = this.dataSourceDataList;
                    }

                    #endregion
                }
                else if (header.Type == 132)
                {
                    #region 获取签约账户权限
                    JsonData indoutAccounInfo = JsonMapper.ToObject(jsonString);
                    // The int casts require both fields to be JSON integers.
                    signAccount.Sign_type = (int)indoutAccounInfo["Sign_type"];
                    signAccount.Sign_state = (int)indoutAccounInfo["Sign_state"];
                    //切换界面请先判断签约账户权限
                    if ((signAccount.Sign_type == 0 && signAccount.Sign_state == 0)
                               || (signAccount.Sign_type == 1 && signAccount.Sign_state != 0))
                    {
                        InOut_Click(signBankButton, null);
                    }
                    else if (signAccount.Sign_type == 0 && signAccount.Sign_state == 1)
                    {
                        InOut_Click(termBankButton, null);
                    }
                    else
                    {
                        InOut_Click(outMoneyButton, null);
                    }

                    //用户信息刷新
                    IPRMainWindow.SharedInstance.SelectUserInfo((ret, data) => { this.UpdateUserView(); }, null);
                    #endregion
                }
                else
                {
                    // Replies of any other type only raise an alert with SuccMsg when it is
                    // present.
                    if (jsonString.Contains(@"SuccMsg"))
                    {
                        IPRApp.SharedInstance.ShowAlert(String.Format("{0}", jd["SuccMsg"]));
                    }
                }

            }
        }


        /// <summary>
        /// 请求失败，记录错误原因
        /// </summary>
        /// <param name="error"></param>
        internal void DidFailRequest(string error)
        {
            // Failures are only logged; the user sees no alert.
            CCLog.Info(error);
        }

        private void Inout_Type_Click(object sender, RoutedEventArgs e)
        {
            // Choosing history only switches the view; its query needs Query_Click.
            this.UpdateSelectTypeClickWithButton(sender);
            // Today requests page 1, with CurrentDay as both ends of the range.
            if (Today_Inout.Equals(sender))
            {
                //当日
                CoreMoneyControl.GetInstance.ApplyInoutMoney(DefultIdx, DefultSize, CurrentDay, CurrentDay, DidFinishedRequest, DidFailRequest);
            }
        }

        private void Query_Click(object sender, RoutedEventArgs e)
        {
            // A cleared picker yields an empty string, which the check below catches.
            string strBeginDate = StartDate.SelectedDate.HasValue ? StartDate.SelectedDate.Value.ToString("yyyy-MM-dd") : "";
            string strEndDate = EndDate.SelectedDate.HasValue ? EndDate.SelectedDate.Value.ToString("yyyy-MM-dd") : "";
            // Both dates use the zero-padded yyyy-MM-dd form, so comparing the strings orders them
            // as dates. Equal dates, a one-day range, are allowed.
            if (IPRUtil.IsStringValueNull(strBeginDate) || IPRUtil.IsStringValueNull(strEndDate))
            {
                IPRApp.SharedInstance.ShowAlert("开始日期和结束日期不能为空!");
            }
            else if (strBeginDate.CompareTo(strEndDate) > 0)
            {
                IPRApp.SharedInstance.ShowAlert("开始日期不能大于结束日期!");
            }
            else
            {
                // A new query always starts from page 1, and more_Click advances from there.
                CoreMoneyControl.GetInstance.ApplyInoutMoney(DefultIdx, DefultSize, strBeginDate, strEndDate, DidFinishedRequest, DidFailRequest);
            }
        }

        private void more_Click(object sender, RoutedEventArgs e)
        {
            // Stops once the next page would pass the page count: labels 3 and 3 return here,
            // while 2 and 3 request page 3. Both labels must hold integers, which the tab switch
            // and each history reply write.
            if (int.Parse(pageIndexLabel.Content.ToString()) + 1 > int.Parse(totalCountLabel.Content.ToString()))
            {
                return;
            }
            int p_nPageIndex = int.Parse(pageIndexLabel.Content.ToString()) + 1;

            // The grid's visibility tells today paging apart from history paging.
            if (this.TodayInoutDataGrid.Visibility == Visibility.Visible)
            {
                CoreMoneyControl.GetInstance.ApplyInoutMoney(p_nPageIndex, DefultSize, CurrentDay, CurrentDay, DidFinishedRequest, DidFailRequest);
            }
            else
            {
                // The history branch reads the pickers' current dates. If the pickers changed
                // since the last query, later pages come from the new range; a cleared picker
                // sends nothing, as in Query_Click.
                if (!StartDate.SelectedDate.HasValue || !EndDate.SelectedDate.HasValue)
                {
                    IPRApp.SharedInstance.ShowAlert("开始日期和结束日期不能为空!");
                    return;
                }
                string strBeginDate = StartDate.SelectedDate.Value.ToString("yyyy-MM-dd");
                string strEndDate = EndDate.SelectedDate.Value.ToString("yyyy-MM-dd");
                CoreMoneyControl.GetInstance.ApplyInoutMoney(p_nPageIndex, DefultSize, strBeginDate, strEndDate, DidFinishedRequest, DidFailRequest);
            }
        }

        #region 贵金属相关
        /// <summary>
        /// 签约
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SignInClick(object sender, RoutedEventArgs e)
        {
            // Checks run in order and stop at the first failure: a bank item must be selected, the
            // trader label must be numeric, and the account number must be present.
            Object selectedItem = this.signInBankCombox.SelectedItem;
            if (selectedItem == null || !(selectedItem is CustomComboBoxItem))
            {
                IPRApp.SharedInstance.ShowAlert("签约银行信息错误");
                return;
            }

            String accoutMsg = this.signInAccount.Content.ToString();
            if (String.IsNullOrEmpty(accoutMsg) || !IPRUtil.IsNumber(accoutMsg))
            {
                IPRApp.SharedInstance.ShowAlert("交易账户信息未正确获取");
                return;
            }

            String bankNo = signInBankNoTextBox.Text.Trim();

            String bankName = selectedItem.ToString();
            // These two names accept any non-empty account text; every other bank needs a numeric
            // account number.
            if (bankName.Equals("微信") || bankName.Equals("支付宝"))
            {
                if (String.IsNullOrEmpty(bankNo))
                {
                    IPRApp.SharedInstance.ShowAlert("签约" + bankName + "帐号不能为空");
                    return;
                }
            }
            else
            {
                if (String.IsNullOrEmpty(bankNo) || !IPRUtil.IsNumber(bankNo))
                {
                    IPRApp.SharedInstance.ShowAlert("签约银行帐号不能为空且必须为数字");
                    return;
                }
            }

            //签约银行ID
            SigningIn signingIn = new SigningIn();
            signingIn.Account_name = this.signInBankUserNameTextBox.Text.Trim();
            // No_type and Account_type come from the cached user info, so user info must already
            // be loaded. The name, branch, note and ID fields come from the editable form.
            signingIn.No_type = AppDataCenter.SharedInstance.userInfo.Id_type;
            signingIn.Account_no = bankNo;
            signingIn.Account_open = this.signInBankCreateTextBox.Text;
            signingIn.Account_type = AppDataCenter.SharedInstance.userInfo.Account_type;
            // The bank code sent is the item's Value, the same property UpdateUserView compares
            // with Bank_name.
            signingIn.Bank_code = ((CustomComboBoxItem)selectedItem).Value.ToString();
            signingIn.Trader = long.Parse(accoutMsg);
            signingIn.Description = this.signInBankDescTextBox.Text;
            signingIn.No_id = this.signInCertNoTextBox.Text;
            signingIn.Reason = "";
            // Type 1, state 0 is what a signing request carries; the server's later 132 reply
            // decides which tab shows.
            signingIn.Sign_state = 0;
            signingIn.Sign_type = 1;

            // The reply first goes through DidFinishedRequest for its alert. A fresh sign-state
            // query then lets the 132 branch switch tabs.
            CoreMoneyControl.GetInstance.SigningIn(signingIn, (string ret, byte[] data) =>
            {
                this.DidFinishedRequest(ret, data);
                CoreMoneyControl.GetInstance.SelectSignAccountState(this.DidFinishedRequest, this.DidFailRequest);
            }, this.DidFailRequest);
        }

        /// <summary>
        /// 解约
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TermClik(object sender, RoutedEventArgs e)
        {
            // The password is trimmed here, unlike the deposit and withdraw password fields.
            String nickPassword = termPasswdTextBox.Password.Trim();
            if (String.IsNullOrEmpty(nickPassword))
            {
                IPRApp.SharedInstance.ShowAlert("请输入资金密码！");
                return;
            }
            //解约请求
            TermReq termReq = new TermReq();

            // Parses the trader id that UpdateUserView put in the label; an empty label throws.
            termReq.Trader = long.Parse(this.termAccountLabel.Content.ToString());
            // The password is not sent as typed: ToMD5Encrypt16 is applied first, then INBAES
            // produces the Base64 text.
            termReq.Nickpwd = PELVONORCipher.INBAES.EncryptToBase64String(EncryptUtils.ToMD5Encrypt16(nickPassword));
            termReq.Reason = this.termDescTextBox.Text;
            // Type 0, state 0 is what a termination request carries.
            termReq.Sign_state = 0;
            termReq.Sign_type = 0;

            // As with signing, the reply is handled first and the sign-state query that follows
            // drives the tab switch.
            CoreMoneyControl.GetInstance.Termination(termReq, (string ret, byte[] data) =>
            {
                this.DidFinishedRequest(ret, data);
                CoreMoneyControl.GetInstance.SelectSignAccountState(this.DidFinishedRequest, this.DidFailRequest);

            }, this.DidFailRequest);
        }

        #endregion
        //在线入金
        private void Submit_In_Click(object sender, RoutedEventArgs e)
        {
            // The first-time flag is cleared before returning, so the first click only shows the
            // reminder and the next click proceeds.
            if (AppDataCenter.SharedInstance.Is_First_Inout)
            {
                AppDataCenter.SharedInstance.Is_First_Inout = false;
                IPRApp.SharedInstance.ShowAlert("尊敬的客户,系统检查到您是第一次出入金,为了您的账户安全，请及时在信息栏修改资金密码");
                return;
            }
            // In_bank is empty when no supported bank matched the user's bank name, which stops
            // the deposit here.
            if (In_bank.SelectedValue == null)
            {
                IPRApp.SharedInstance.ShowAlert("请确认入金银行名称!");
                return;
            }
            if (In_account.SelectedValue == null)
            {
                IPRApp.SharedInstance.ShowAlert("请确认入金银行账号!");
                return;
            }
            String col_req_in_money = Req_in_money.Text.Trim();
            if (String.IsNullOrEmpty(col_req_in_money))
            {
                IPRApp.SharedInstance.ShowAlert("入金金额请输入正整数或保留两位小数!");
                return;
            }

            // "100.5" passes; "0" and "0.00" match the regex but fail the positive check.
            if (!String.IsNullOrEmpty(col_req_in_money))
            {
                if (!regex.IsMatch(col_req_in_money) || Double.Parse(col_req_in_money) <= 0)
                {
                    IPRApp.SharedInstance.ShowAlert("入金金额请输入正整数或保留两位小数!");
                    return;
                }
            }

            if (String.IsNullOrEmpty(InNickPasswd.Password.ToString()))
            {
                IPRApp.SharedInstance.ShowAlert("请输入资金密码！");
                return;
            }


            // The current time, as a TimeSpan of ticks, is compared in seconds with the last
            // accepted deposit. A gap under 10 is refused, and only an attempt that passes updates
            // currentInTime.
            TimeSpan currentInTmepSpan = new TimeSpan(DateTime.Now.Ticks);//获取当前时间。
            if ((currentInTmepSpan.TotalSeconds - this.currentInTime.TotalSeconds) < 10)
            {
                IPRApp.SharedInstance.ShowAlert("入金操作太频繁，请10秒后再试");
                return;
            }

            this.currentInTime = currentInTmepSpan;

            // Deposits here always go out with pay type 3 on the first URL; the pay type combo is
            // not read on this path.
            this.OldInMoneyOperate();
        }

        //只允许打开网页地址
        private static bool IsWebUrl(String url)
        {
            // Only absolute http or https addresses pass; any other reply text goes to the
            // callers' error handling.
            Uri uri;
            return Uri.TryCreate(url, UriKind.Absolute, out uri)
                && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        //使用新的入金方式
        private void NewInMoneyOperate()
        {
            String col_req_in_money = Req_in_money.Text.Trim();
            String nickPassword = InNickPasswd.Password.ToString();

            // The combo value must parse as an int. 3, 7 and 12 each pick a URL below, and any
            // other value stops with an alert.
            int pay_type = int.Parse(In_Pay_type.SelectedValue.ToString());

            JsonData jdRequestData = new JsonData();
            jdRequestData["Bank_name"] = In_bank.SelectedValue.ToString();
            jdRequestData["Account_no"] = In_account.SelectedValue.ToString();
            jdRequestData["In_or_out"] = 0;    //先查看可否入金，再决定
            // Amounts go out as integers scaled by 1000: "12.34" becomes 12340. Convert.ToInt64
            // rounds the product, so a tiny floating-point error still lands on 12340.
            jdRequestData["Amount"] = Convert.ToInt64(Double.Parse(col_req_in_money) * 1000);
            jdRequestData["Trader"] = AppDataCenter.SharedInstance.TraderId;
            jdRequestData["Apply_from"] = 0;
            jdRequestData["Nickpwd"] = PELVONORCipher.INBAES.EncryptToBase64String(EncryptUtils.ToMD5Encrypt16(nickPassword));
            jdRequestData["Pay_type"] = pay_type;

            String request = jdRequestData.ToJson();
            // The UTF-8 JSON is wrapped with type 137 and the TC tag, then turned into a string
            // with Encoding.Default for the HTTP manager.
            byte[] bufferArray = IPRUtil.BuildBodyAndAddPrefixWithDataAndType(Encoding.UTF8.GetBytes(request), 137, "TC");

            String urlToRequest;
            if (pay_type == 3)
            {
                urlToRequest = IPRConfig.HTTP_IN_MONEY_URL;
            }
            else if (pay_type == 7)
            {
                urlToRequest = IPRConfig.HTTP_IN_MONEY_URL2;
            }
            else if (pay_type == 12)
            {
                urlToRequest = IPRConfig.HTTP_IN_MONEY_URL3;
            }
            else
            {
                IPRApp.SharedInstance.ShowAlert("暂不支持的支付类型");
                return;
            }

            IPRMainWindow.SharedInstance.busyCtrl.IsBusy = true;
            IPRMainWindow.SharedInstance.busyCtrl.Text = "正在交易...";

            PELVONORHttpManager.getHttpManager().startHttpRequest(urlToRequest, Encoding.Default.GetString(bufferArray));
            // A success reply is first read as a payment URL and opened with Process.Start.
            // Anything that is not an http or https URL, or fails to open, falls into the catch,
            // which decompresses and parses the body and raises an alert with ErrMsg when present.
            PELVONORHttpManager.getHttpManager().OnSuccess += (ioRetMsg, ioDataBytes) =>
            {
                IPRMainWindow.SharedInstance.busyCtrl.IsBusy = false;

                try
                {
                    String payUrl = Encoding.Default.GetString(ioDataBytes);
                    if (!IsWebUrl(payUrl))
                    {
                        throw new UriFormatException();
                    }
                    System.Diagnostics.Process.Start(payUrl);
                }
                catch
                {
                    if (IPRUtil.ParseBodyJsonString(IPRUtil.Decompress(ioDataBytes)).Contains(@"ErrMsg"))
                    {
                        string bodyString = IPRUtil.ParseBodyJsonString(IPRUtil.Decompress(ioDataBytes));
                        JsonData jsonData = JsonMapper.ToObject(bodyString);

                        IPRApp.SharedInstance.ShowAlert(String.Format("{0}", jsonData["ErrMsg"]));
                    }
                }
            };

            // Failures are raised on the network thread.
            PELVONORHttpManager.getHttpManager().OnFailed += (ioErrorMsg) =>
            {
                // The failure message itself is not shown; only the busy indicator is released.
                IPRUtil.DoActionInUIThread(() => IPRMainWindow.SharedInstance.busyCtrl.IsBusy = false);
            };
        }


        //使用老的入金方式
        private void OldInMoneyOperate()
        {
            // Same flow as NewInMoneyOperate, except the pay type is fixed at 3, the first URL is
            // always used, and Phone from user info is added to the body.
            String col_req_in_money = Req_in_money.Text.Trim();
            String nickPassword = InNickPasswd.Password.ToString();

            JsonData jdRequestData = new JsonData();
            jdRequestData["Bank_name"] = In_bank.SelectedValue.ToString();
            jdRequestData["Account_no"] = In_account.SelectedValue.ToString();
            jdRequestData["In_or_out"] = 0;    //先查看可否入金，再决定
            // Same scaling: "50" becomes 50000.
            jdRequestData["Amount"] = Convert.ToInt64(Double.Parse(col_req_in_money) * 1000);
            jdRequestData["Trader"] = AppDataCenter.SharedInstance.TraderId;
            jdRequestData["Apply_from"] = 0;
            jdRequestData["Nickpwd"] = PELVONORCipher.INBAES.EncryptToBase64String(EncryptUtils.ToMD5Encrypt16(nickPassword));
            jdRequestData["Phone"] = AppDataCenter.SharedInstance.userInfo.Phone;
            jdRequestData["Pay_type"] = 3;

            String request = jdRequestData.ToJson();
            byte[] bufferArray = IPRUtil.BuildBodyAndAddPrefixWithDataAndType(Encoding.UTF8.GetBytes(request), 137, "TC");

            String urlToRequest = IPRConfig.HTTP_IN_MONEY_URL;

            IPRMainWindow.SharedInstance.busyCtrl.IsBusy = true;
            IPRMainWindow.SharedInstance.busyCtrl.Text = "正在交易...";

            PELVONORHttpManager.getHttpManager().startHttpRequest(urlToRequest, Encoding.Default.GetString(bufferArray));
            // Same handling as in NewInMoneyOperate: open the returned http or https URL, or raise
            // an alert with ErrMsg from the decompressed body.
            PELVONORHttpManager.getHttpManager().OnSuccess += (ioRetMsg, ioDataBytes) =>
            {
                IPRMainWindow.SharedInstance.busyCtrl.IsBusy = false;

                try
                {
                    String payUrl = Encoding.Default.GetString(ioDataBytes);
                    if (!IsWebUrl(payUrl))
                    {
                        throw new UriFormatException();
                    }
                    System.Diagnostics.Process.Start(payUrl);
                }
                catch
                {
                    if (IPRUtil.ParseBodyJsonString(IPRUtil.Decompress(ioDataBytes)).Contains(@"ErrMsg"))
                    {
                        string bodyString = IPRUtil.ParseBodyJsonString(IPRUtil.Decompress(ioDataBytes));
                        JsonData jsonData = JsonMapper.ToObject(bodyString);

                        IPRApp.SharedInstance.ShowAlert(String.Format("{0}", jsonData["ErrMsg"]));
                    }
                }
            };

            // Failures are raised on the network thread.
            PELVONORHttpManager.getHttpManager().OnFailed += (ioErrorMsg) =>
            {
                IPRUtil.DoActionInUIThread(() => IPRMainWindow.SharedInstance.busyCtrl.IsBusy = false);
            };
        }

        //出金申请
        private void Submit_Out_Click2(object sender, RoutedEventArgs e)
        {
            // The timestamp is stored before any other check, so a withdrawal rejected for bad
            // input still blocks another try for 10 seconds.
            TimeSpan currentTmepSpan = new TimeSpan(DateTime.Now.Ticks);//获取当前时间。
            if ((currentTmepSpan.TotalSeconds - this.currentTime.TotalSeconds) < 10)
            {
                IPRApp.SharedInstance.ShowAlert("操作频繁,出金正在处理中,请稍后再试");
                return;
            }
            this.currentTime = currentTmepSpan;

            // As with deposits, the first-time reminder clears the flag and ends this click.
            if (AppDataCenter.SharedInstance.Is_First_Inout)
            {
                AppDataCenter.SharedInstance.Is_First_Inout = false;
                IPRApp.SharedInstance.ShowAlert("尊敬的客户,系统检查到您是第一次出入金,为了您的账户安全，请及时在信息栏修改资金密码");
                return;
            }
            if (Out_bank2.SelectedValue == null)
            {
                IPRApp.SharedInstance.ShowAlert("请选择出金银行!");
                return;
            }

            // The cached money list must have a first entry whose usable money parses as a double;
            // otherwise the request is refused as insufficient funds.
            List<AccountMoneyResult> result = AppDataCenter.SharedInstance.AccountMoneyList;
            if (result == null || result.Count < 1)
            {
                IPRApp.SharedInstance.ShowAlert("账户资金不足!");
                return;
            }
            AccountMoneyResult aMoney = result[0];
            double canUseMoney = 0;
            if (!double.TryParse(aMoney.M_nCanUseMoney, out canUseMoney))
            {
                IPRApp.SharedInstance.ShowAlert("账户资金不足!");
                return;
            }

            String col_req_out_money = Req_out_money2.Text.Trim();
            if (String.IsNullOrEmpty(col_req_out_money))
            {
                IPRApp.SharedInstance.ShowAlert("申请金额请输入正整数或保留两位小数!");
                return;
            }

            if (!String.IsNullOrEmpty(col_req_out_money))
            {
                // "10" passes here; with usable money of 8.5, the next check then rejects it.
                if (!regex.IsMatch(col_req_out_money) || Double.Parse(col_req_out_money) <= 0)
                {
                    IPRApp.SharedInstance.ShowAlert("申请金额请输入正整数或保留两位小数!");
                    return;
                }
            }
            // The cap is the usable money of the first account entry, parsed above.
            if (!String.IsNullOrEmpty(col_req_out_money) && Double.Parse(col_req_out_money) > canUseMoney)
            {
                IPRApp.SharedInstance.ShowAlert("申请金额不能大于账户余额!");
                return;
            }
            String nickPassword = OutNickPasswd2.Password.ToString();
            if (String.IsNullOrEmpty(nickPassword))
            {
                IPRApp.SharedInstance.ShowAlert("请输入资金密码！");
                return;
            }

            this.Out_bank2.Focus();


            // OutMoneyRequest builds the body from the amount text, trader id, password, user
            // info, selected bank and pay type values.
            JsonData jdRequestData = OutMoneyRequest(col_req_out_money, AppDataCenter.SharedInstance.TraderId, nickPassword,
                AppDataCenter.SharedInstance.userInfo, Out_bank2.SelectedValue, Out_Pay_type.SelectedValue);

            String request = jdRequestData.ToJson();
            byte[] bufferArray = IPRUtil.BuildBodyAndAddPrefixWithDataAndType(Encoding.UTF8.GetBytes(request), 137, "TC");

            // This path uses the page's own busy control, not the main window's.
            IPRUtil.RequestWaitLoading(this.busyCtrl, "正在交易...");
            PELVONORHttpManager.getHttpManager().startHttpRequest(IPRConfig.HTTP_OUT_MONEY_URL, Encoding.Default.GetString(bufferArray));
            PELVONORHttpManager.getHttpManager().OnSuccess += (ioRetMsg, ioDataBytes) =>
            {
                IPRUtil.HandlerResultWaitLoading(this.busyCtrl);
                //处理信息返回刷新账号金额
                string bodyString = IPRUtil.ParseBodyJsonString(IPRUtil.Decompress(ioDataBytes));
                // On success the funds are re-queried, and the view switches to today and
                // re-queries, so the new request appears in the list.
                if (IPRUtil.IsJsonStringSuccess(bodyString))
                {
                    JsonData jd = JsonMapper.ToObject(bodyString);
                    if (bodyString.Contains(@"SuccMsg"))
                    {
                        IPRApp.SharedInstance.ShowAlert(string.Format("{0}", jd["SuccMsg"]));
                    }

                    CoreMoneyControl.GetInstance.SelectMoneyByTraderId(AppDataCenter.SharedInstance.TraderId, null);

                    //出入金信息刷新
                    this.Inout_Type_Click(Today_Inout, null);
                }
                else if (bodyString.Contains(@"ErrMsg"))
                {
                    // An error alert appears only when the body carries ErrMsg.
                    string bufferString = IPRUtil.ParseBodyJsonString(IPRUtil.Decompress(ioDataBytes));

                    JsonData jsonData = JsonMapper.ToObject(bufferString);

                    IPRApp.SharedInstance.ShowAlert(String.Format("{0}", jsonData["ErrMsg"]));
                }
            };

            PELVONORHttpManager.getHttpManager().OnFailed += (ioErrorMsg) =>
            {
                // A failed request only releases the busy control.
                IPRUtil.HandlerResultWaitLoading(this.busyCtrl);
            };
        }

        //过滤非法输入
        private void Req_money_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Only insertions are checked. If the whole text no longer parses as a double, the
            // inserted span is removed and the caret returns to the insert point. For example,
            // "12" plus "a" at offset 2 gives "12a", which fails, so the text reverts to "12" with
            // the caret at 2.
            if (sender != null && sender is TextBox)
            {
                int max_length = 20;//最大长度

                TextBox textBox = sender as TextBox;

                //索引是从0开始的~
                TextChange[] change = new TextChange[e.Changes.Count];
                e.Changes.CopyTo(change, 0);

                // Only the first change in the event is examined.
                int offset = change[0].Offset;
                //仅作用于插入的情况，如果是删除的情况下处理会出现文本顺序错乱
                if (change[0].AddedLength > 0)
                {
                    double number = 0;
                    //判断是否是数字，包含小数点的,如果不是数字则删除并且停留在原位置，这样看起来就是禁止输入了
                    if (!double.TryParse(textBox.Text, out number))
                    {
                        textBox.Text = textBox.Text.Remove(offset, change[0].AddedLength);

                        //并且鼠标停留在原来的位置
                        textBox.Select(offset, 0);
                    }
                }

                //长度控制
                if (textBox.Text.Length > max_length)
                {
                    // Text over 20 characters is cut to 20 and the caret moves to the end; this
                    // runs for deletions as well as insertions.
                    textBox.Text = textBox.Text.Substring(0, max_length);
                    textBox.SelectionStart = textBox.Text.Length;
                }

            }
        }

        /// <summary>
        /// Lets through digits and one decimal point, from the number pad or the main row. Every
        /// other key, and a second point, is marked handled.
        /// </summary>
        private void Money_textBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (sender != null && sender is TextBox)
            {
                TextBox textBox = sender as TextBox;

                if ((e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9) || e.Key == Key.Decimal)
                {
                    if (textBox.Text.Contains(".") && e.Key == Key.Decimal)
                    {
                        e.Handled = true;
                    }
                    else
                    {
                        e.Handled = false;
                        return;
                    }
                }
                else if ((e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key == Key.OemPeriod))
                {
                    // Main-row digits and the period pass only when the modifiers are not exactly
                    // Shift, which blocks the shifted symbols on those keys.
                    if (e.KeyboardDevice.Modifiers != ModifierKeys.Shift)
                    {
                        if (textBox.Text.Contains(".") && e.Key == Key.OemPeriod)
                        {
                            e.Handled = true;
                        }
                        else
                        {
                            e.Handled = false;
                            return;
                        }
                    }
                }
                e.Handled = true;
            }
        }

        /// <summary>
        /// Only the two special names relabel the account fields and hide the account type panel,
        /// branch panel and pay type labels. Any other choice leaves the current labels and panels
        /// as they are.
        /// </summary>
        private void selected()
        {
            object selectedItem = this.signInBankCombox.SelectedItem;
            if (selectedItem == null || !(selectedItem is CustomComboBoxItem))
            {
                return;
            }

            // The name is the item's ToString text, the same text SignInClick compares.
            string name = selectedItem.ToString();
            if (name.Equals("支付宝"))
            {
                this.bankaccountTypepanel.Visibility = Visibility.Collapsed;
                this.InBankCreatePanel.Visibility = Visibility.Collapsed;

                //解绑
                this.accouttxt.Content = name + "帐号";
                //出入金
                this.Out_account2txt.Content = "出金" + name + "账号";
                this.In_accounttxt.Content = "入金" + name + "账号";

                //出入金方式隐藏
                this.Out_Pay_type_txt.Visibility = Visibility.Collapsed;
                this.In_Pay_type_txt.Visibility = Visibility.Collapsed;

                this.nametxt.Content = name + "姓名";
            }
            else if (name.Equals("微信"))
            {
                this.bankaccountTypepanel.Visibility = Visibility.Collapsed;

                //解绑
                this.accouttxt.Content = name + "帐号";
                this.nametxt.Content = name + "姓名";

                this.InBankCreatePanel.Visibility = Visibility.Collapsed;

                //出入金
                this.Out_account2txt.Content = "出金" + name + "账号";
                this.In_accounttxt.Content = "入金" + name + "账号";

                this.In_Pay_type_txt.Visibility = Visibility.Collapsed;
                this.Out_Pay_type_txt.Visibility = Visibility.Collapsed;
            }
        }

        private void SignInBankCombox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Runs on every selection change, including the clear and the SelectedIndex = 0 in
            // UpdateUserView; a cleared selection returns early in selected.
            selected();
        }



        #endregion

    }
}
