/*
 * Runs a simulated account sign-up in steps: request an SMS code for a Chinese mobile number,
 * verify the code, register a trading account, then send a second registration over HTTP and show
 * the result. A background worker blocks on the shared isWait flag until DidRegisterSuccess fills
 * traderId, user and passwd, and the later steps read those three fields. The busy overlay stays
 * on from code verification until the last step ends or fails. The OK button submits the code
 * first and returns to the login once the result grid is shown. Closing by either button opens a
 * new login window.
 */
using System;
using System.Windows;
using System.ComponentModel;
using System.Threading;
using TradeClient.Model;
using TradeClient.Controllers;
using TradeClient.Utils;
using LitJson;
using System.Text;
using TradeClient.NetWork;
using PELVONOR.Utils;
using TradeClient.UserInterface.CustomViews;


namespace TradeClient.UserInterface
{
    public partial class IPRSimulationRegWindow : CBHeaderWindow
    {
        //成员变量
        bool isWait;
        /// <summary>
        /// Seconds left before another code can be requested; BeginCountDown's worker counts it
        /// down and its label shows it.
        /// </summary>
        int secondTick;
        /// <summary>
        /// traderId, user and passwd stay 0 or null until DidRegisterSuccess runs; a zero id or a
        /// null user or password is treated as a failed trading registration.
        /// </summary>
        uint traderId;
        string user;
        string passwd;

        public IPRSimulationRegWindow()
        {
            InitializeComponent();

            IPRApp.SharedInstance.OwnerWindow = this;

            Loaded += (s, e) => { InitGridVisibility(); };
        }

        /// <summary>
        /// Puts the window back in its first step: Cancel and the result grid are hidden and the
        /// busy overlay is off. It is also used to reset the view after a failed trading
        /// registration.
        /// </summary>
        void InitGridVisibility()
        {
            CancelButton.Visibility = Visibility.Hidden;
            SuccessGrid.Visibility = Visibility.Hidden;
            StepGrid.Visibility = Visibility.Visible;

            busyCtrl.IsBusy = false;
        }
        /// <summary>
        /// Sends a request only for a number that passes IsMobilePhoneCN, and turns the busy
        /// overlay on until a callback answers.
        /// </summary>
        private void GetMessageVerfiyCodeButtonClick(object sender, RoutedEventArgs e)
        {
            string phonenumber = ValidatePhoneNumber.Text.Trim();
            if (ValidatorHelper.IsMobilePhoneCN(phonenumber))
            {
                this.busyCtrl.IsBusy = true;
                //获取手机验证码
                CoreLoginControl.SharedLoginControl.SendPhoneVerifyCode(phonenumber,
                    new PELVONORHttpManager.OnSuccessEventHandle((retMsg, bytes) =>
                    {
                        // The reply body is decompressed and then parsed to a JSON string; an
                        // empty result or the literal text "null" is reported as a failure
                        // together with retMsg.
                        bytes = IPRUtil.Decompress(bytes);
                        string jsonResult = IPRUtil.ParseBodyJsonString(bytes);
                        if(PELVONORUtil.IsStringValueNull(jsonResult)||jsonResult == "null")
                        {
                            IPRApp.SharedInstance.ShowAlert("获取验证码失败:[" + retMsg + "]");
                            this.busyCtrl.IsBusy = false;
                            return;
                        }
                      
                        JsonData jsonData = JsonMapper.ToObject(jsonResult);
                        // The key is found by a substring match on the raw JSON, and SuccMsg is
                        // checked before ErrMsg. The countdown starts only on success. If neither
                        // key appears, the overlay is left unchanged.
                        if (jsonResult.Contains("SuccMsg"))
                        {
                            //倒计时
                            BeginCountDown();

                            IPRApp.SharedInstance.ShowAlert(string.Format("{0}", jsonData["SuccMsg"]));
                            this.busyCtrl.IsBusy = false;
                        }
                        else if (jsonResult.Contains("ErrMsg"))
                        {
                            IPRApp.SharedInstance.ShowAlert(string.Format("{0}", jsonData["ErrMsg"]));
                            this.busyCtrl.IsBusy = false;
                        }

                        CCLog.Info(retMsg + " " + jsonResult);
                    }),
                    new PELVONORHttpManager.OnFailedEventHandle((failMsg) =>
                    {
                        // Failure callbacks are marshalled to the UI thread before they touch
                        // controls.
                        IPRUtil.DoActionInUIThread(() =>
                        {
                            IPRApp.SharedInstance.ShowAlert("获取验证码失败:[" + failMsg + "]");
                            this.busyCtrl.IsBusy = false;
                        });
                    })
                );
            }
            else
            {
                IPRApp.SharedInstance.ShowAlert("请输入正确的手机号");
            }
        }

        /// <summary>
        /// Disables the request button and counts 60 seconds on a worker, updating the label once
        /// per second. For example, the label shows 60 and secondTick drops to 59, and so on. After
        /// the label shows 1, the counter reaches 0, the loop sleeps once more and exits, and the
        /// completion handler re-enables the button and clears the label.
        /// </summary>
        void BeginCountDown()
        {
            secondTick = 60;
            GetMessageVerfiyCodeButton.IsEnabled = false;
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += (wsender, we) =>
            {
                do
                {
                    IPRUtil.DoActionInUIThread(() =>
                    {
                        this.waitTickText.Content = string.Format("还有{0}s可以再次获取验证码", secondTick);
                    });
                    secondTick--;
                    Thread.Sleep(1000);

                } while (secondTick > 0);
            };
            bw.RunWorkerCompleted += (wsender, we) =>
            {
                GetMessageVerfiyCodeButton.IsEnabled = true;
                this.waitTickText.Content = null;
            };

            bw.RunWorkerAsync();
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            // The same button does two jobs. Once the result grid is showing it goes back to the
            // login (CBClose); before that it submits the code.
            if (this.OkButton.Equals(sender))
            {
                if (this.SuccessGrid.Visibility == Visibility.Visible)
                {
                    this.CBClose();
                }
                else
                {
                    CheckMessageCodeIsValited();
                }
            }
        }

        /// <summary>
        /// 验证校验码正确性
        /// </summary>
        void CheckMessageCodeIsValited()
        {
            // The overlay is switched on before validation, so each rejected check switches it off
            // again before it returns. The number must have 11 characters and match the mobile
            // format. The code must have 6 characters and be numeric; for example, "12345" fails
            // the length check.
            this.busyCtrl.IsBusy = true;
            this.busyCtrl.Text = "正在注册...";
            string phonenumber = ValidatePhoneNumber.Text.Trim();
            string checkInMessageCode = ValidateCode.Text.Trim();
            if (string.IsNullOrEmpty(phonenumber) || phonenumber.Length != 11)
            {
                this.busyCtrl.IsBusy = false;
                IPRApp.SharedInstance.ShowAlert("请检查手机号长度");
                return;
            }
            if (!ValidatorHelper.IsMobilePhoneCN(phonenumber))
            {
                this.busyCtrl.IsBusy = false;
                IPRApp.SharedInstance.ShowAlert("手机号格式错误");
                return;
            }
            if (string.IsNullOrEmpty(checkInMessageCode) || checkInMessageCode.Length != 6)
            {
                this.busyCtrl.IsBusy = false;
                IPRApp.SharedInstance.ShowAlert("请检查校验码长度");
                return;
            }
            if (!ValidatorHelper.IsNumeric(checkInMessageCode))
            {
                this.busyCtrl.IsBusy = false;
                IPRApp.SharedInstance.ShowAlert("验证码格式错误");
                return;
            }
            CoreLoginControl.SharedLoginControl.VerifyPhoneCode(phonenumber, checkInMessageCode,
                new PELVONORHttpManager.OnSuccessEventHandle((retMsg, bytes) =>
                {
                    bytes = IPRUtil.Decompress(bytes);
                    string jsonResult = IPRUtil.ParseBodyJsonString(bytes);
                    if(PELVONORUtil.IsStringValueNull(jsonResult)||("null" == jsonResult))
                    {
                        IPRApp.SharedInstance.ShowAlert("验证码校验失败:[" + retMsg + "]");
                        this.busyCtrl.IsBusy = false;
                        return;
                    }
                    CCLog.Info(retMsg + " " + jsonResult);
                    JsonData jsonData = JsonMapper.ToObject(jsonResult);
                    // On success the overlay is left on, because RegisterToTraderServer continues
                    // the sign-up and clears it later.
                    if (jsonResult.Contains("SuccMsg"))
                    {
                        RegisterToTraderServer();
                        return;
                    }
                    else if (jsonResult.Contains("ErrMsg"))
                    {
                        IPRApp.SharedInstance.ShowAlert(string.Format("{0}", jsonData["ErrMsg"]));
                    }
                    this.busyCtrl.IsBusy = false;
                }),
                new PELVONORHttpManager.OnFailedEventHandle((failMsg) =>
                {
                    IPRUtil.DoActionInUIThread(() =>
                    {
                        IPRApp.SharedInstance.ShowAlert("获取验证码失败:[" + failMsg + "]");
                        this.busyCtrl.IsBusy = false;
                    });
                })
                );
        }

        //注册到交易服务器
        void RegisterToTraderServer()
        {
            // The worker polls isWait every 10 ms after starting CoreSimulateRegister with this
            // window. There is no timeout, so the worker completes only after DidRegisterSuccess
            // clears the flag.
            BackgroundWorker bw = new BackgroundWorker();
            bw.DoWork += (wsender, we) =>
            {
                // isWait is set before the registration is sent, so its answer (DidRegisterSuccess)
                // cannot come first and be overwritten.
                isWait = true;
                CoreLoginControl.SharedLoginControl.CoreSimulateRegister(this);
                while (isWait) // 挂起
                {
                    Thread.Sleep(10);
                }
            };
            bw.RunWorkerCompleted += (wsender, we) =>
            {
                // Continues only when the callback supplied a nonzero trader id, a user and a
                // password; otherwise it drops the overlay, returns to the step view and reports
                // the failure.
                if( traderId != 0 && user != null && passwd != null )
                {
                    RegAccountToHttpServer();
                }
                else
                {
                    this.busyCtrl.IsBusy = false;

                    InitGridVisibility();
                    IPRApp.SharedInstance.ShowAlert("模拟注册交易账号失败");
                }
            };
            bw.RunWorkerAsync();
        }

        //注册到身份验证服务器
        void RegAccountToHttpServer()
        {
            // Builds the request from the trader id (used both as the user code and as the true
            // name), the password (used twice, as password and confirmation) and the entered phone
            // number. Every other field gets a fixed default.
            RegisterSender sender = new RegisterSender();
            // In the default unchecked context, a trader id above int.MaxValue wraps to a negative
            // value; for example, 3000000000 becomes -1294967296.
            sender.Reg_usercode = (int)traderId;
            sender.Reg_passwd = passwd;
            sender.Reg_confirm_passwd = passwd;
            sender.Reg_true_name = this.traderId.ToString();
            sender.Reg_phone = ValidatePhoneNumber.Text.Trim();
            sender.Reg_email = "";
            sender.Reg_firmId = 1;
            sender.Reg_gender = 0;
            sender.Reg_id_type = 1;
            sender.Reg_id_no = "";
            sender.Reg_bank = "";
            sender.Reg_account = "";
            sender.Reg_open = "";
            sender.Reg_address = "暂无";
            sender.Reg_qq = "0";
            sender.Reg_msn = "";
            sender.Reg_broker = 0;
            sender.Reg_agent = "0";
            sender.Reg_postCode = "0";
            sender.Sys_type = 1;
            PELVONOR.PELVONORLog.Info("注册信息：" + sender.Reg_usercode);

            // The JSON body is serialised with the user name, wrapped with type byte 26 and an
            // empty string by BuildBodyAndAddPrefixWithDataAndType, and posted as a UTF-8 string.
            byte[] bodyBytes = sender.ToJsonBytes(user);
            PELVONOR.PELVONORLog.Info("Json字符长度：" + bodyBytes.Length);

            byte type = 26;
            byte[] buffers = IPRUtil.BuildBodyAndAddPrefixWithDataAndType(bodyBytes, type, "");

            PELVONORHttpManager.getHttpManager().startHttpRequest(IPRConfig.HTTP_SERVER_URL, Encoding.UTF8.GetString(buffers));
            // The handlers are attached to the shared HTTP manager after the request has started.
            // The manager's next request removes them.
            PELVONORHttpManager.getHttpManager().OnSuccess += new PELVONORHttpManager.OnSuccessEventHandle((retMsg, dataBytes) =>
            {
                dataBytes = IPRUtil.Decompress(dataBytes);
                string  body = IPRUtil.ParseBodyJsonString(dataBytes);
                CCLog.Info("注册http服务端" + body);
                this.busyCtrl.IsBusy = false;
                UpdateForRegisterSuccess();
            });
            // The failure path also shows the success screen, because the trading account already
            // exists at this point. Failures arrive off the UI thread.
            PELVONORHttpManager.getHttpManager().OnFailed += new PELVONORHttpManager.OnFailedEventHandle((failMsg) =>
            {
                IPRUtil.DoActionInUIThread(() =>
                {
                    this.busyCtrl.IsBusy = false;
                    UpdateForRegisterSuccess();
                });
            });
        }
        /// <summary>
        /// Switches to the result view showing the trader id, user name and password. It also
        /// relabels OK so that the next click goes back to the login.
        /// </summary>
        internal void UpdateForRegisterSuccess()
        {
            OkButton.Title = "返回登录";
            CancelButton.Visibility = Visibility.Visible;
            SuccessGrid.Visibility = Visibility.Visible;
            StepGrid.Visibility = Visibility.Hidden;
            traderIdLabel.Content = traderId;
            userNameLabel.Content = user;
            passwordLabel.Content = passwd;
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            this.CBClose();
        }
        /// <summary>
        /// Opens a fresh login window before the base close, so both OK on the result view and
        /// Cancel lead back to the login.
        /// </summary>
        protected override void CBClose()
        {
            new IPRLoginWindow().Show();
            base.CBClose();
        }

        /// <summary>
        /// The account data is stored before isWait is cleared, so when the polling loop exits, the
        /// completion handler sees all three values.
        /// </summary>
        internal void DidRegisterSuccess(uint m_nTrader, string user, string pw)
        {
            this.traderId = m_nTrader;
            this.user = user;
            this.passwd = pw;
            isWait = false;
        }
    }
}
