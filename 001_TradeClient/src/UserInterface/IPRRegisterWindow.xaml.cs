/*
 * Drives an account-registration window: on load it fills the ID-type and bank-account-type combo
 * boxes, then requests the member list and, only after that succeeds, the bank list. Each server
 * call builds a JSON body, wraps it with IPRUtil under a numeric command type and sends it through
 * PELVONORHttpManager. Each call then attaches OnSuccess and OnFailed handlers that decompress and
 * parse the reply and update controls and the busy indicator. Registration runs CheckUserTypeInfo
 * first and only then RegHttpServer, which copies the form into the RegisterSender that is also
 * the window's DataContext. Requesting a phone verification code starts a 60-second countdown that
 * disables its button, and a successful registration returns to the login window.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using PELVONOR;
using TradeClient.NetWork;
using PELVONOR.UI;
using PELVONOR.Utils;
using DRAROVEX.CustomControl;
using TradeClient.Utils;
using TradeClient.Model;
using TradeClient.Controllers;


namespace TradeClient.UserInterface
{
    /// <summary>
    /// IPRRegisterWindow.xaml 的交互逻辑
    /// </summary>
    public partial class IPRRegisterWindow : Window
    {
        private RegisterSender RegBindingData
        {
            get
            {
                return _regBindingData;
            }
        }
        /// <summary>
        /// The concrete sender is a RegisterRealSender; RegHttpServer fills its fields and
        /// serialises it, and the same instance is the DataContext, so XAML bindings and the
        /// request see one object.
        /// </summary>
        private RegisterSender _regBindingData = new RegisterRealSender();

        /// <summary>
        /// 总计时数
        /// </summary>
        private int secondTick = 0;
        /// <summary>
        /// Holds the full FirmModel records from the member reply, while FirmerCombox only carries
        /// each member's Username as label and Firmid as value.
        /// </summary>
        private BindingList<FirmModel> firmerList = new BindingList<FirmModel>(); //所属会员列表
        public IPRRegisterWindow()
        {
            InitializeComponent();
            IPRApp.SharedInstance.OwnerWindow = this;
            // Binds the form to the same sender object that RegHttpServer later fills.
            this.DataContext = RegBindingData;
        }


        private void RealityRegisterWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The window can be dragged by pressing the left mouse button anywhere on it.
            this.MouseLeftButtonDown += delegate
            {
                this.DragMove();
            };
            // 默认只支持身份证
            for (int i = 0; i < IPRConfig.ID_TYPE.Length; i++)
            {
                // Only ID type code 10 is offered, so with SelectedIndex 0 below that entry
                // becomes the default selection.
                if (IPRConfig.ID_TYPE[i] == 10)
                {
                    this.IdTypeCombox.Items.Add(new CustomViews.CustomComboBoxItem(IPRConfig.ID_TYPE_NAME[i], IPRConfig.ID_TYPE[i]));
                }
            }
            this.IdTypeCombox.SelectedIndex = 0;
            IPRUtil.InitComboxOfConfig(this.Reg_BankAccountTypeCBox, IPRConfig.BANK_ACCOUNT_TYPE, IPRConfig.BANK_ACCOUNT_TYPE_NAME);
            // Starts the load chain: ReqFirmerInfo calls ReqBankInfo from its success handler, so
            // the bank list is requested only after a successful member reply.
            this.ReqFirmerInfo();
        }

        #region 请求所属会员信息
        /// <summary>
        /// 请求所属会员信息
        /// </summary>
        private void ReqFirmerInfo()
        {
            var request = new LitJson.JsonData();
            request["Choosed"] = true;
            string json = request.ToJson();
            // The UTF-8 JSON is wrapped under command type 146 with an empty third argument, then
            // the wrapped bytes are turned into a string with Encoding.Default for
            // startHttpRequest.
            byte[] dataBytes = IPRUtil.BuildBodyAndAddPrefixWithDataAndType(Encoding.UTF8.GetBytes(json), 146, "");
            PELVONORHttpManager.getHttpManager().startHttpRequest(IPRConfig.HTTP_SERVER_URL, Encoding.Default.GetString(dataBytes));
            PELVONORHttpManager.getHttpManager().OnSuccess += delegate(string ret,byte[] data)
            {
                // Replies arrive compressed; only a body that IPRUtil.IsJsonStringSuccess accepts
                // is used, and other replies leave the lists unchanged.
                data = IPRUtil.Decompress(data);
                string body = IPRUtil.ParseBodyJsonString(data);
                if (IPRUtil.IsJsonStringSuccess(body))
                {
                   firmerList.Clear();
                   // The body is read as an array of member records; each element is re-serialised
                   // and mapped onto FirmModel.
                   var infoObject  =  LitJson.JsonMapper.ToObject(body);
                   for(int i=0;i<infoObject.Count;i++)
                   {
                        var firmerData = LitJson.JsonMapper.ToObject<FirmModel>(infoObject[i].ToJson());
                        this.firmerList.Add(firmerData);
                        // The combo value is Firmid, which CheckUserTypeInfo reads as an int and
                        // rejects when it is 0 or less.
                        this.FirmerCombox.Items.Add(new CustomViews.CustomComboBoxItem(firmerData.Username, firmerData.Firmid));
                   }
                   // The busy indicator is not cleared here; it is cleared in the bank handler
                   // started by this call.
                   this.ReqBankInfo();
                }                
            };
            PELVONORHttpManager.getHttpManager().OnFailed += delegate(string msg)
            {
                // A failed member request only clears the busy indicator, marshalled to the UI
                // thread; no alert is shown and no bank request follows.
                IPRUtil.DoActionInUIThread(() => this.busyCtrl.IsBusy = false);
            };
        }
        #endregion

        #region 请求银行信息
        /// <summary>
        /// 请求银行信息
        /// </summary>
        private void ReqBankInfo()
        {
            var request = new LitJson.JsonData();
            request["Choosed"] = true;
            string json = request.ToJson();
            // Same request shape as the member request, under command type 75.
            byte[] dataBytes = IPRUtil.BuildBodyAndAddPrefixWithDataAndType(Encoding.UTF8.GetBytes(json), 75, "");
            PELVONORHttpManager.getHttpManager().startHttpRequest(IPRConfig.HTTP_SERVER_URL, Encoding.Default.GetString(dataBytes));
            PELVONORHttpManager.getHttpManager().OnSuccess += delegate(string ret, byte[] data)
            {
                // Cleared before parsing, so the indicator stops even when the reply is not a
                // success.
                this.busyCtrl.IsBusy = false;
                data = IPRUtil.Decompress(data);
                string body = IPRUtil.ParseBodyJsonString(data);
                if (IPRUtil.IsJsonStringSuccess(body))
                {
                    // Expects an object with a "Banks" array, such as
                    // {"Banks":[{"Bank_name":…,"Bank_code":…}]}; entries that are null or not
                    // objects are skipped.
                    var bankDic = LitJson.JsonMapper.ToObject(body);
                    if (bankDic.IsObject)
                    {
                        var bankObjectList = bankDic["Banks"];
                        if (bankObjectList != null && bankObjectList.IsArray)
                        {
                            BindingList<CustomViews.CustomComboBoxItem> comboboxItemList = new BindingList<CustomViews.CustomComboBoxItem>();
                            for (int i = 0; i < bankObjectList.Count; i++)
                            {
                                var bankItem = bankObjectList[i];
                                if ((bankItem != null) && (bankItem.IsObject))
                                {
                                    // The item value is the Bank_code JSON node itself, which
                                    // RegHttpServer later reads back as a string.
                                    comboboxItemList.Add(new CustomViews.CustomComboBoxItem(bankItem["Bank_name"].ToString(), bankItem["Bank_code"]));
                                }
                            }
                            // A new list replaces ItemsSource on each successful reply, so earlier
                            // bank entries are dropped.
                            this.BankTypeCombox.ItemsSource = comboboxItemList;
                            this.BankTypeCombox.Items.Refresh();
                        }
                    }
                }
            };
            PELVONORHttpManager.getHttpManager().OnFailed += delegate(string msg)
            {
                IPRUtil.DoActionInUIThread(() => this.busyCtrl.IsBusy = false);
            };
        }
        #endregion
        
        #region 检查登录名称是否重复
        private void ChecUserNameButton_Click(object sender, RoutedEventArgs e)
        {
            // Only the trimmed name is sent, so a name of spaces counts as empty.
            string loginStrigNo = this.UserNameText.Text.Trim();
            if (string.IsNullOrEmpty(loginStrigNo))
            {
                IPRApp.SharedInstance.ShowAlert("请输入登录名!");
                return;
            }
            #region 向服务器发送数据
            var request = new LitJson.JsonData();            
            request["Nickname"] = loginStrigNo;
            string json = request.ToJson();
            // Name-availability lookup under command type 30 with the "search" argument; the
            // server's SuccMsg is shown as the result.
            byte[] dataBytes = IPRUtil.BuildBodyAndAddPrefixWithDataAndType(Encoding.UTF8.GetBytes(json), 30, "search");
            PELVONORHttpManager.getHttpManager().startHttpRequest(IPRConfig.HTTP_SERVER_URL, Encoding.Default.GetString(dataBytes));
            PELVONORHttpManager.getHttpManager().OnSuccess += delegate(string retMsg, byte[] dataBytes2)
            {
                this.busyCtrl.IsBusy = false;
                dataBytes2 = IPRUtil.Decompress(dataBytes2);
                string body = IPRUtil.ParseBodyJsonString(dataBytes2);
                if (IPRUtil.IsJsonStringSuccess(body))
                {                   
                        var dic = LitJson.JsonMapper.ToObject(body);
                        IPRApp.SharedInstance.ShowAlert(string.Format("{0}",dic["SuccMsg"]));
                }
            };
            PELVONORHttpManager.getHttpManager().OnFailed += delegate(string failMsg)
            {
                IPRUtil.DoActionInUIThread(() => this.busyCtrl.IsBusy = false);
            };
            #endregion
            // The busy indicator is raised after the request is started and the handlers attached;
            // both handlers lower it.
            busyCtrl.IsBusy = true;
        }

        #endregion

        #region 检查注册账户时的信息
        /// <summary>
        /// 检查注册账户时的信息
        /// </summary>
        /// <returns></returns>
        private bool CheckUserTypeInfo()
        {
            #region 注册表单的检查
            // Checks run in a fixed order, and the first failing one shows its alert and returns
            // false. A member value of 0 or less means no member is chosen.
            if (IPRUtil.GetComboBoxSelectItemIntValue(this.FirmerCombox) <= 0)
            {
                IPRApp.SharedInstance.ShowAlert("请首选选择所属会员!");
                return false;
            }

            if (string.IsNullOrEmpty(this.UserNameText.Text.Trim()))
            {
                IPRApp.SharedInstance.ShowAlert("请输入登录名!");
                return false;
            }

            if (this.Reg_true_nameTBX.Text.IsStringValueNull())
            {
                IPRApp.SharedInstance.ShowAlert("客户名称不能为空!");
                return false;
            }
            if (this.Reg_passwd.Password.IsStringValueNull())
            {
                IPRApp.SharedInstance.ShowAlert("登录密码不能为空!");
                return false;
            }
            // Letters and digits are checked on the raw password, but the minimum length is
            // checked on the trimmed one; for example "abc12" passes here and fails the next check
            // with length 5.
            if (!PELVONORUtil.IsNumOrAZ(this.Reg_passwd.Password))
            {
                IPRApp.SharedInstance.ShowAlert("登录密码只能为数字和字母!");
                return false;
            }
            if (this.Reg_passwd.Password.Trim().Length < 6)
            {
                IPRApp.SharedInstance.ShowAlert("登录密码不能小于6位!");
                return false;
            } 
            if (this.Reg_confirm_passwd.Password.IsStringValueNull())
            {
                IPRApp.SharedInstance.ShowAlert("确认密码不能为空!");
                return false;
            }
            // The confirmation must equal the raw password exactly, including case.
            if (!this.Reg_confirm_passwd.Password.Equals(this.Reg_passwd.Password))
            {
                IPRApp.SharedInstance.ShowAlert("登录密码和确认密码不一致!");
                return false;
            }


            if (this.FunReg_passwd.Password.IsStringValueNull())
            {
                IPRApp.SharedInstance.ShowAlert("资金密码不能为空!");
                return false;
            }
            if (!PELVONORUtil.IsNumOrAZ(this.FunReg_passwd.Password))
            {
                IPRApp.SharedInstance.ShowAlert("资金密码只能为数字和字母!");
                return false;
            }
            if (this.FunReg_passwd.Password.Trim().Length < 6)
            {
                IPRApp.SharedInstance.ShowAlert("资金密码不能小于6位!");
                return false;
            }
            if (this.FunReg_confirm_passwd.Password.IsStringValueNull())
            {
                IPRApp.SharedInstance.ShowAlert("资金确认密码不能为空!");
                return false;
            }

            if (!this.FunReg_confirm_passwd.Password.Equals(this.FunReg_passwd.Password))
            {
                IPRApp.SharedInstance.ShowAlert("资金密码和资金确认密码不一致!");
                return false;
            }

            // Email is checked for format, so it must be filled in for the form to pass.
            if (!PELVONORUtil.IsEmailFormat(this.Reg_emailTBX.Text))
            {
                IPRApp.SharedInstance.ShowAlert("Email格式不正确!");
                return false;
            }
            // Both the QQ number and the postal code are validated with PELVONORUtil.CheckPhoneNo.
            if (!PELVONORUtil.CheckPhoneNo(this.QQTBX.Text))
            {
                IPRApp.SharedInstance.ShowAlert("QQ格式不正确!");
                return false;
            }
            if (!PELVONORUtil.CheckPhoneNo(this.PostCodeTB.Text))
            {
                IPRApp.SharedInstance.ShowAlert("邮政编码格式不正确!");
                return false;
            }
            if (this.Reg_IdTBX.Text.IsStringValueNull())
            {
                IPRApp.SharedInstance.ShowAlert("证件号码不能为空!");
                return false;
            }

            // A bank account type needs both a selected value and non-blank combo text.
            if ((this.Reg_BankAccountTypeCBox.SelectedValue == null) || (string.IsNullOrEmpty(this.Reg_BankAccountTypeCBox.Text.Trim())))
            {
                IPRApp.SharedInstance.ShowAlert("请选择您的银行账户类型!");
                return false;
            }
            if ((this.BankTypeCombox.SelectedValue == null) || (string.IsNullOrEmpty(this.BankTypeCombox.Text.Trim())))
            {
                IPRApp.SharedInstance.ShowAlert("银行名称不能为空!");
                return false;
            }
            if (string.IsNullOrEmpty(this.Reg_OpenNameTBX.Text.Trim()))
            {
                IPRApp.SharedInstance.ShowAlert("银行账户客户名称不能为空!");
                return false;
            }
       
            if (this.Reg_AccountTBX.Text.Trim().IsStringValueNull())
            {
                IPRApp.SharedInstance.ShowAlert("银行账号不能为空!");
                return false;
            }
           
         

            if (this.Reg_OpenTBX.Text.IsStringValueNull())
            {
                IPRApp.SharedInstance.ShowAlert("开户行不能为空!");
                return false;
            }
            string mobleNo = this.Reg_phoneTBX.Text.Trim();
            string verifyCode = this.Reg_verify_codeTBX.Text.Trim();
            // Length is tested before the pattern, so "1380000000" (10 digits) gets the length
            // alert rather than the format alert.
            if (string.IsNullOrEmpty(mobleNo) || mobleNo.Length != 11)
            {
                // These phone and code checks also lower the busy indicator before returning
                // false.
                busyCtrl.IsBusy = false;
                IPRApp.SharedInstance.ShowAlert("请检查手机号长度");
                return false;
            }
            if (!ValidatorHelper.IsMobilePhoneCN(mobleNo))
            {
                busyCtrl.IsBusy = false;
                IPRApp.SharedInstance.ShowAlert("手机号格式错误");
                return false;
            }
            // The code must be exactly 6 characters and numeric; "12a456" passes the length test
            // and fails IsNumeric.
            if (string.IsNullOrEmpty(verifyCode) || verifyCode.Length != 6)
            {
                busyCtrl.IsBusy = false;
                IPRApp.SharedInstance.ShowAlert("请检查验证码长度");
                return false;
            }
            if (!ValidatorHelper.IsNumeric(verifyCode))
            {
                busyCtrl.IsBusy = false;
                IPRApp.SharedInstance.ShowAlert("验证码格式错误");
                return false;
            }
            #endregion
            return true;
        }

        #endregion

        #region 进行注册账户
        private void button_Reg_Click(object sender, RoutedEventArgs e)
        {
            if (CheckUserTypeInfo())
            {
                this.RegHttpServer();
            }
        }

        private void RegHttpServer()
        {
            #region 设置表单的数据
            // Copies every form field into the bound sender. User code, MSN, broker, agent and
            // system type are fixed values, not form input.
            RegBindingData.Reg_usercode = 0;
            RegBindingData.Reg_passwd = Reg_passwd.Password;
            RegBindingData.FunReg_passwd = this.FunReg_passwd.Password;
            RegBindingData.Reg_confirm_passwd = Reg_confirm_passwd.Password;
            RegBindingData.Reg_true_name = Reg_true_nameTBX.Text.Trim();
            RegBindingData.Reg_phone = Reg_phoneTBX.Text.Trim();
            RegBindingData.Reg_email = Reg_emailTBX.Text.Trim();
            RegBindingData.Reg_firmId = IPRUtil.GetComboBoxSelectItemIntValue(this.FirmerCombox);
            // Gender is 0 only when the male button is checked; unchecked or null both give 1.
            RegBindingData.Reg_gender = ((Reg_genderMan.IsChecked == true)?0:1);

            RegBindingData.Reg_id_type = IPRUtil.GetComboBoxSelectItemIntValue(this.IdTypeCombox);
            RegBindingData.Reg_id_no = Reg_IdTBX.Text.Trim();
            // Bank reads the string form of the Bank_code stored in the combo item; the ID type,
            // member and account type are read as ints.
            RegBindingData.Reg_bank = IPRUtil.GetComboBoxSelectItemStringValue(this.BankTypeCombox);
            RegBindingData.Reg_account = Reg_AccountTBX.Text.Trim();
            RegBindingData.Reg_BankAccountName = this.Reg_OpenNameTBX.Text.Trim();
            RegBindingData.Reg_BankAccountType = IPRUtil.GetComboBoxSelectItemIntValue(this.Reg_BankAccountTypeCBox);


            RegBindingData.Reg_open = Reg_OpenTBX.Text;
            RegBindingData.Reg_address = AddressTB.Text;
            RegBindingData.Reg_qq = this.QQTBX.Text;
            RegBindingData.Reg_msn = "";
            RegBindingData.Reg_broker = 0;
            RegBindingData.Reg_agent = "0";
            RegBindingData.Sys_type = 0;
            
            RegBindingData.Reg_postCode = this.PostCodeTB.Text;
            RegBindingData.Reg_verify_code = this.Reg_verify_codeTBX.Text.Trim();
            #endregion

            busyCtrl.IsBusy = true;
            busyCtrl.Text = "正在注册...";
            PELVONORLog.Info("注册信息："+RegBindingData.Description());
            // The login name is passed to ToJsonBytes separately instead of being stored on the
            // sender.
            byte[] jsonBytes = RegBindingData.ToJsonBytes(this.UserNameText.Text.Trim());
            PELVONORLog.Info("Json字符长度："+jsonBytes.Length);
            #region 向服务器发送数据
            // Command type 26 submits the registration; unlike the other requests, the wrapped
            // bytes are turned into a string with UTF8 here.
            byte cmd = 26;
            byte[] dataBytes = IPRUtil.BuildBodyAndAddPrefixWithDataAndType(jsonBytes, cmd, "");
            PELVONORHttpManager.getHttpManager().startHttpRequest(IPRConfig.HTTP_SERVER_URL, Encoding.UTF8.GetString(dataBytes));
            PELVONORHttpManager.getHttpManager().OnSuccess += delegate(string retMsg, byte[] dataBytes2)
            {
                dataBytes2 = IPRUtil.Decompress(dataBytes2);
                busyCtrl.IsBusy = false;
                string body = IPRUtil.ParseBodyJsonString(dataBytes2);
                if (IPRUtil.IsJsonStringSuccess(body))
                {
                    var dic = LitJson.JsonMapper.ToObject(body);
                    IPRApp.SharedInstance.ShowAlert(string.Format("{0}", dic["SuccMsg"]));
                    // After the server's message is shown, the same path as the Back button opens
                    // the login window and closes this one.
                    this.button_Back_Click(null, null);//成功之后到登录界面
                }
            };
            PELVONORHttpManager.getHttpManager().OnFailed += delegate(string failMsg)
            {
                IPRUtil.DoActionInUIThread(() => this.busyCtrl.IsBusy = false);
                // Registration failure shows the server failure text after the busy indicator is
                // lowered.
                IPRApp.SharedInstance.ShowAlert("注册失败，"+failMsg);
            };
            #endregion
        }
        #endregion

        /// <summary>
        /// 后台请求数据，发去手机语音验证信息
        /// </summary>
        private void GetMessageVerfiyCodeButtonClick(object sender, RoutedEventArgs e)
        {
            string phoneNO = Reg_phoneTBX.Text.Trim();
            // The code request is sent only for a number accepted by IsMobilePhoneCN; otherwise
            // only an alert is shown.
            if (ValidatorHelper.IsMobilePhoneCN(phoneNO))
            {
                busyCtrl.IsBusy = true;
               
                CoreLoginControl.SharedLoginControl.SendPhoneVerifyCode(phoneNO,delegate(string retMsg, byte[] dataBytes)
                {
                    busyCtrl.IsBusy = false;
                    dataBytes = IPRUtil.Decompress(dataBytes);
                    // The countdown starts on any success callback, before the body is checked, so
                    // the button is disabled even when the reply reports no success.
                    BeginCountDown();//开始倒数

                    string body = IPRUtil.ParseBodyJsonString(dataBytes);
                    if (IPRUtil.IsJsonStringSuccess(body))
                    {
                        var dic = LitJson.JsonMapper.ToObject(body);
                        IPRApp.SharedInstance.ShowAlert(string.Format("{0}", dic["SuccMsg"]));
                    }
               }, delegate (string failMsg)
               {              
                   // Failure shows the message and lowers the busy indicator together on the UI
                   // thread.
                   IPRUtil.DoActionInUIThread(() => {
                       IPRApp.SharedInstance.ShowAlert("请求失败:["+failMsg+"]");
                       busyCtrl.IsBusy = false;
                   });
               });
            }
            else
            {
                IPRApp.SharedInstance.ShowAlert("请输入正确的手机号");
            }
        }


        /// <summary>
        /// 发送获取手机语音验证码成功之后，开始计时
        /// </summary>
        private void BeginCountDown()
        {
            // Starting at 60, the loop runs 60 times, decrementing to 0 with a one-second sleep
            // each pass, so the button stays disabled for about 60 seconds.
            secondTick = 60;
            GetMessageVerfiyCodeButton.IsEnabled = false;
            //获取验证码成功之后的60秒倒计时
            var bg = new BackgroundWorker();
            bg.DoWork += delegate (object wsender, DoWorkEventArgs we) {
                do
                {
                    // DoWork runs on a worker thread, so the label update is passed to the UI
                    // thread.
                    IPRUtil.DoActionInUIThread(() =>
                    {
                        waitTickText.Content = string.Format("还有{0}s可以再次获取验证码", secondTick);
                    });
                    secondTick--;
                    Thread.Sleep(1000);
                } while (secondTick > 0);
            };
            bg.RunWorkerCompleted += delegate (object wsender, RunWorkerCompletedEventArgs we) {
                // Completion re-enables the button and clears the countdown label once the loop
                // has ended.
                GetMessageVerfiyCodeButton.IsEnabled = true;
                waitTickText.Content = null;
            };
            bg.RunWorkerAsync();
        }

        /// <summary>
        /// 返回到登录界面
        /// </summary>
        private void button_Back_Click(object sender, RoutedEventArgs e)
        {

            // Runs through RunOnUIThread because it is also called from the registration success
            // handler. The login window is shown before this one closes.
            DRAROVEXHelper.RunOnUIThread(delegate() 
            {
                var win = new IPRLoginWindow();
                win.Show();
                this.Close();
            });
        }

        private void button_UploadCert_Click(object sender, RoutedEventArgs e)
        {
        }

        private void button_UploadFile_Click(object sender, RoutedEventArgs e)
        {
        }
    }
}
