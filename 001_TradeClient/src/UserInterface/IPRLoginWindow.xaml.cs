/*
 * Runs the login screen. It fills the account fields from a saved INI entry and checks the input.
 * If the app is not yet marked as updated, it asks the server for the latest version before
 * logging in. A full login first sends an HTTP login request; when that succeeds and trade service
 * routes exist, it passes the credentials to CoreLoginControl together with this window. A
 * quote-only path sets IsQuotLogin, so ShowMainWindow hides the trading panes and skips saving
 * credentials. The window registers itself in shared singletons when it is built, and
 * ShowMainWindow clears that reference before opening the main window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using TradeClient.Model;
using TradeClient.Controllers;
using TradeClient.Utils;
using PELVONOR.Utils;
using TradeClient.UserInterface.TopMenu.Settingz;
using TradeClient.DataCenter;
using System.Diagnostics;
using TradeClient.NetWork;
using BellaTix.DataSource;
using LitJson;

namespace TradeClient.UserInterface
{
    /// <summary>
    /// Interaction logic for IPRLoginWindow.xaml
    /// </summary>
    public partial class IPRLoginWindow : Window
    {
        /// <summary>
        /// Trimmed credentials copied from the input boxes by Login_Click. The later asynchronous
        /// callbacks in LoginServer and ShowMainWindow read these copies, not the boxes.
        /// </summary>
        private string _username = "";
        private string _password = "";
        /// <summary>
        /// Only quot_Click sets this true, and Login_Click resets it. ShowMainWindow reads it to
        /// pick the quote-only layout and to skip saving credentials.
        /// </summary>
        private bool IsQuotLogin = false;
        public IPRLoginWindow()
        {
            InitializeComponent();
            // From construction on, both shared references point at this window. ShowMainWindow
            // clears the AppDataCenter one before the window closes.
            IPRApp.SharedInstance.OwnerWindow = this;
            AppDataCenter.SharedInstance.IPRLoginWindow = this;
        }

        #region event

        /// <summary>
        /// Handlers are wired here rather than in XAML. Pressing Enter in either box runs
        /// Login_Click, which accepts the KeyEventArgs because it derives from RoutedEventArgs.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.AppName.Content = TradeClient.Properties.Resources.MyAppName;
            this.VersionLabel.Content = string.Format("客户端v{0}", IPRUtil.GetEdition());
            InitUserInfo();
            this.username.Focus();

            username.MouseEnter += (enterSender, enterArgs) =>
                {
                    // Caps lock is only checked when the mouse enters the box. Typing does not
                    // update the tooltip.
                    if (Console.CapsLock)
                        username.ToolTip = "大写已开";
                };

            password.MouseEnter += (enterSender, enterArgs) =>
                {
                    if (Console.CapsLock)
                        password.ToolTip = "大写已开";
                };

            username.KeyDown += (keySender, keyArgs) =>
            {
                if (keyArgs.Key == Key.Return)
                {
                    Login_Click(keySender, keyArgs);
                }
            };

            password.KeyDown += (keySender, keyArgs) =>
            {
                if (keyArgs.Key == Key.Return)
                {
                    Login_Click(keySender, keyArgs);
                }
            };

            this.MouseLeftButtonDown += (dragSender, dragArgs) =>
            {
                try
                {
                    // DragMove throws InvalidOperationException when the left button is no longer
                    // pressed. The empty catch keeps a quick click from ending the program.
                    this.DragMove();
                }
                catch
                {
                }
            };

            Close.Click += (closeSender, closeArgs) =>
            {
                    // The close button does not close the window itself. It shows ExitDialog
                    // modally, owned by this window.
                    ExitDialog dialog = new ExitDialog();
                    dialog.Owner = this;
                    dialog.ShowDialog();                
            };

            //代理服务器类别
            IPRUtil.InitComboxOfConfig(SericeTypeBox, IPRConfig.SERVER_TYPE, IPRConfig.SERVER_TYPE_NAME);
            // The second entry is the default. register_Click tests the selected item's integer
            // value, not this index.
            SericeTypeBox.SelectedIndex = 1;
        }

        internal void InitUserInfo()
        {

            // Reads the entries that ShowMainWindow writes after a successful full login. NAME
            // holds the Base64 form of the username, and PAS holds either a blank or the encrypted
            // password.
            IniFileConfig config = new IniFileConfig("LANRIVIK_client_True.ini");
            string name = config.IniReadValue("USER", "NAME");
            string code = config.IniReadValue("USER", "PAS");
            name = Encoding.Default.GetString(Convert.FromBase64String(name));
            // IsNullOrWhiteSpace already covers the empty case. A blank PAS means the password was
            // not remembered, so the box is unchecked and the blank value fills the password
            // field.
            if (String.IsNullOrEmpty(code) || String.IsNullOrWhiteSpace(code))
            {
                RemeberPasswdCheckBox.IsChecked = false;
            }
            else
            {
                RemeberPasswdCheckBox.IsChecked = true;
                // Trim removes NUL characters at both ends of the decrypted text before it goes
                // into the password box.
                code = PELVONORCipher.INBAES.DecryptWithBase64String(code).Trim("\0".ToCharArray());
            }

            this.username.Text = name;
            this.password.Password = code;

        }

        private void Login_Click(object sender, RoutedEventArgs e)
        {
            _username = username.Text.Trim();
            _password = password.Password.Trim();
            // A quote-only attempt before this one must not make this login quote-only.
            this.IsQuotLogin = false;

            
            // Both checks return before any request is made, so no spinner is started for empty
            // input.
            if (string.IsNullOrEmpty(_username.Trim()))
            {
                IPRApp.SharedInstance.ShowAlertNoMainWindow("请输入交易账号！");
                return;
            }
            if (string.IsNullOrEmpty(_password.Trim()))
            {
                IPRApp.SharedInstance.ShowAlertNoMainWindow("请输入登录密码！");
                return;
            }

            
            // When IsNormalUpdate is set, the version check is skipped. Otherwise
            // CheckVersionUpdate runs first and calls LoginServer itself only when no newer
            // version is found.
            if (AppDataCenter.SharedInstance.IsNormalUpdate)
            {
                LoginServer();
            }
            else
            {
                CheckVersionUpdate();
            }
        }

        private void LoginServer()
        {
            // The spinner started here stays on until an error branch below stops it or the core
            // login reaches ShowMainWindow, didFailLoginTradeServer or NetError.
            IPRUtil.RequestWaitLoading(busyCtrl, "正在加载...");
            DBServiceControl ds = new DBServiceControl();
            ds.resultLogin = (string jsonString) =>
            {
                JsonData joData = LitJson.JsonMapper.ToObject(jsonString);

                string UpdateAccountUrl = "";
                // Each optional key is read only after its name is found in the serialized JSON
                // text. String.Format then turns the JsonData value into a string.
                if (joData.ToJson().Contains("UpdateAccountUrl"))
                {
                    UpdateAccountUrl = String.Format("{0}", joData["UpdateAccountUrl"]);
                }
                string Err = "";
                if (joData.ToJson().Contains("ErrMsg"))
                {
                    Err = String.Format("{0}", joData["ErrMsg"]);
                }

                // A non-empty ErrMsg stops the login. If the server also sent UpdateAccountUrl,
                // the account page opens with the trader id as the traderid query value and this
                // window closes; otherwise the error text is shown.
                if (!string.IsNullOrEmpty(Err))
                {
                    IPRUtil.HandlerResultWaitLoading(busyCtrl);
                    if (!string.IsNullOrEmpty(UpdateAccountUrl))
                    {
                        NewRegisterWindow registerWindow = new NewRegisterWindow()
                        {
                            Url = UpdateAccountUrl + "?traderid=" + this._username,
                            Title = "开户申请"
                        };
                        registerWindow.Show();
                        this.Close();
                    }
                    else
                        IPRApp.SharedInstance.ShowAlertNoMainWindow(Err);
                }
                else
                {

                    if (joData.ToJson().Contains("First_login"))
                        AppDataCenter.SharedInstance.Is_First_Login = Boolean.Parse(joData["First_login"].ToString().ToLower().Trim());

                    if (joData.ToJson().Contains("First_inout"))
                        AppDataCenter.SharedInstance.Is_First_Inout = Boolean.Parse(joData["First_inout"].ToString().ToLower().Trim());

                    // A trade login needs at least one trade service entry. If there is none, the
                    // spinner is stopped and a busy message is shown instead.
                    if (AppDataCenter.SharedInstance.TSServiceInfoList == null ||
                        AppDataCenter.SharedInstance.TSServiceInfoList.Count <= 0)
                    {
                        IPRUtil.HandlerResultWaitLoading(busyCtrl);
                        IPRApp.SharedInstance.ShowAlertNoMainWindow("系统繁忙,请稍后再试...");
                        return;
                    }
                        

                    //添加登陆代理路线
                    IPRUtil.SetServiceConfig(1, true);

                    IPRRequstManager.SetIPRequestManagerNull();

               // This window is passed to the core login, which gives it access to ShowMainWindow,
               // didFailLoginTradeServer and NetError.
               CoreLoginControl.SharedLoginControl.CoreTradeLogin(this._username, this._password, this);             
                }
            };
            // The callback is assigned before the request is sent, so the handler is already in
            // place when the result arrives.
            ds.AllHttpRequest(new Dictionary<string, object>() { { "username", this._username }, { "password", this._password } },  DBServiceControlSwitch.Login);
        }

        public void ShowMainWindow(long traderId)
        {
            // Marshals onto the UI thread, so callers on other threads can safely touch the
            // controls.
            IPRUtil.MainThreadInvoke(() =>
            {
                //直接登录查询
                if (IsQuotLogin == false)
                {
                    IniFileConfig config = new IniFileConfig("LANRIVIK_client_True.ini");
                    config.IniWriteValue("USER", "NAME", PELVONORBase64.EncodeBase64(_username));
                    if (RemeberPasswdCheckBox.IsChecked == true)
                    {
                        config.IniWriteValue("USER", "PAS", PELVONORCipher.INBAES.EncryptToBase64String(_password));
                    }
                    else
                        config.IniWriteValue("USER", "PAS", "");
                }

                AppDataCenter.SharedInstance.IPRLoginWindow = null;

                IPRMainWindow win = IPRMainWindow.SharedInstance;
                AppDataCenter.SharedInstance.MainWindow = win;
                // Quote-only layout: the trade row is set to zero height, and the splitter, trade
                // grid and trader bar are collapsed in favour of the quote bar.
                if (IsQuotLogin)
                {
                    win.tradeRowDefinition.Height = new GridLength(0);
                    win.gridSplitter.Visibility = Visibility.Collapsed;
                    win.tradeGrid.Visibility = Visibility.Collapsed;
                    win.BottomTraderInfo.Visibility = Visibility.Collapsed;
                    win.BottomQuotGrid.Visibility = Visibility.Visible;
                }
                busyCtrl.IsBusy = false;
                // The main window is shown before this one closes.
                win.Show();
                this.Close();
            });
        }



        private void CheckVersionUpdate()
        {
            // When Login_Click arrives here, no spinner is running yet. The check prevents
            // starting the wait display twice.
            if (!busyCtrl.IsBusy)
            {
                IPRUtil.RequestWaitLoading(busyCtrl, "正在加载...");
            }
            string localVersion = IPRUtil.GetCurrentVersion();    
            DBServiceControl ds = new DBServiceControl();
            ds.resultCheckVersion = (jsonString) =>
            {
                IPRUtil.HandlerResultWaitLoading(busyCtrl);
                // An empty reply or any ErrMsg text ends the process with exit code 1, without
                // attempting a login.
                if (string.IsNullOrEmpty(jsonString) || jsonString.Contains("ErrMsg"))
                {
                    IPRApp.SharedInstance.ShowAlertNoMainWindow("获取更新信息失败");
                    Environment.Exit(1);
                }
                else
                {
                    // The base directory must be writable before an update can be applied.
                    // Otherwise the process exits with code 1.
                    if (!IPRUtil.HasWritePermissionOnDir(AppDomain.CurrentDomain.BaseDirectory))
                    {
                        IPRApp.SharedInstance.ShowAlertNoMainWindow("没有文件读写权限，请右键以管理员身份身份运行！");
                        Environment.Exit(1);
                        return;
                    }

                    JsonData joData = LitJson.JsonMapper.ToObject(jsonString);
                    string otaVersion = String.Format("{0}", joData["Ota_version"]);
                    string updateUrl = String.Format("{0}", joData["Update_url"]);
                    // int.Parse throws FormatException when Firmid, TradeDate or Date is missing
                    // or not numeric.
                    int firmid = int.Parse(String.Format("{0}", joData["Firmid"]));

                    int tradeData = int.Parse(String.Format("{0}", joData["TradeDate"]));//交易日期
                    int serverDate = int.Parse(String.Format("{0}", joData["Date"]));//服务器当前时间

                    AppDataCenter.SharedInstance.CurrentTradeDate = tradeData;
                    AppDataCenter.SharedInstance.CurrentDate = serverDate;
                    
                    //时间格式"20150107"
                    try
                    {
                        // Date is an eight-digit yyyyMMdd number, so "20150107" becomes 20150107.
                        // If parsing fails, TraderDate is set to 0.
                        PELVONORDataSourceCenter.SharedInstance.TraderDate = int.Parse(String.Format("{0}", joData["Date"]));
                    }
                    catch
                    {
                        PELVONORDataSourceCenter.SharedInstance.TraderDate = 0;
                    }
                    // A firm id mismatch stops here. The spinner is already off, no login is
                    // attempted, and the window stays open.
                    if (firmid != IPRConfig.CURRENT_UPDATE_FIRMER_ID)
                    {
                        IPRApp.SharedInstance.ShowAlertNoMainWindow("当前会员ID与更新会员ID不一致，更新失败");
                        return;
                    }
                    UpdateMainAppExeIfNeeded(localVersion, otaVersion, updateUrl);
                }
            };
            ds.AllHttpRequest(new Dictionary<string, object>() { { "version", localVersion },{"currentFirmId",(long)IPRConfig.CURRENT_UPDATE_FIRMER_ID} },  DBServiceControlSwitch.CheckSystemVersion);
        }

        private void UpdateMainAppExeIfNeeded(string localVersion, string otaVersion, string updateUrl)
        {
            // Clears the shared update-window reference before deciding.
            AppDataCenter.SharedInstance.CheckUpdateWindow = null;
            // System.Version compares each component as a number. For example, local "1.2.9"
            // against "1.2.10" gives 9 < 10, so an update is needed. Malformed version text throws
            // in the constructor.
            bool isNeedUpdate = (new Version(localVersion) < new Version(otaVersion));
            if (isNeedUpdate)
            {
                //强更，杀进程，新开更新窗口
                if (IPRUtil.IsConfirm("系统检测到有新版本:" + otaVersion + ",如果立即更新则会首先退出所有已打开的该客户端,然后执行更新,确定立即更新?", "更新提示"))
                {
                    try
                    {
                        // Every process with the configured name is killed except the current one,
                        // which is skipped by comparing Ids.
                        System.Diagnostics.Process[] ps = System.Diagnostics.Process.GetProcessesByName(IPRConfig.CHECK_UPDATE_KILL_APPNAME);
                        foreach (System.Diagnostics.Process p in ps)
                        {
                            int id = System.Diagnostics.Process.GetCurrentProcess().Id;
                            if (id != p.Id)
                                p.Kill();
                        }
                    }
                    catch (Exception ex)
                    {

                        // Any failure while killing is rethrown as a new Exception that carries
                        // the original message.
                        throw new Exception("清杀已打开该客户端出错：" + ex.Message);
                    }
                    // Opened before this closes: closing the last window ends the program.
                    AutoUpdateWindow updateWindow = new AutoUpdateWindow(updateUrl);
                    updateWindow.Show();
                    this.Close();
                }
                else
                {
                    //退出
                    Process.GetCurrentProcess().Kill();
                }
            }
            else
            {
                // When the local version is equal or newer, the login continues.
                LoginServer();
            }
        }

        private void quot_Click(object sender, RoutedEventArgs e)
        {
            // The quote-only login skips the credential checks and the version check. It only
            // needs at least one quote service entry.
            if (AppDataCenter.SharedInstance.QSServiceInfoList == null ||
                AppDataCenter.SharedInstance.QSServiceInfoList.Count <= 0)
            {
                IPRApp.SharedInstance.ShowAlertNoMainWindow("没有可以连接的行情服务器");
                return;
            }
            IPRUtil.SetServiceConfig(2, true);
            this.IsQuotLogin = true;

            CoreLoginControl.SharedLoginControl.CoreLoginOnlyQuot(this);

        }

        /// <summary>
        /// 开户申请 by the server type box: 模拟盘 opens the simulated account's form, 真实盘 the real
        /// account's. Both forms open the login window again when they go back.
        /// </summary>
        private void register_Click(object sender, RoutedEventArgs e)
        {
            // Any value other than 0 opens the real-account form.
            if (IPRUtil.GetComboBoxSelectItemIntValue(SericeTypeBox) == 0)
            {
                new IPRSimulationRegWindow().Show();
            }
            else
            {
                new IPRRegisterWindow().Show();
            }
            this.Close();
        }

        internal void didFailLoginTradeServer()
        {
            // Unlike NetError, this sets the control directly without MainThreadInvoke, so it must
            // be called on the UI thread.
            busyCtrl.IsBusy = false;
            IPRApp.SharedInstance.ShowAlertNoMainWindow("登录失败");
        }

        internal void NetError(string msg)
        {
            IPRUtil.MainThreadInvoke(() =>
                {
                    busyCtrl.IsBusy = false;
                    // Wrapped in MainThreadInvoke, so it can be called from any thread.
                    IPRApp.SharedInstance.ShowAlertNoMainWindow(msg);
                });
        }

        #endregion

        #region 忘记密码事件


        private void FirstLogin_MouseEnter(object sender, MouseEventArgs e)
        {
            // Hover highlight for the label links: blue on enter, white on leave.
            if (sender is Label)
                (sender as Label).Foreground = Brushes.Blue;
        }

        private void FirstLogin_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is Label)
                (sender as Label).Foreground = Brushes.White;
        }

        private void FirstLogin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Label)
            {
                // Opens the forgot-password page at the configured URL and closes the login
                // window.
                NewRegisterWindow registerWindow = new NewRegisterWindow()
                {
                    Url = IPRConfig.HTTP_FIRST_LOGIN_URL,
                    Title = "忘记密码"
                };
                registerWindow.Show();
                this.Close();
            }
        }

        #endregion

        private void AddressSet_Click(object sender, RoutedEventArgs e)
        {
            // Both the button and the label open the address settings modally, without setting an
            // owner.
            NetAddressSetWindow addressWindow = new NetAddressSetWindow();
            addressWindow.ShowDialog();
        }
        private void AddressSet_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is Label)
            {
                NetAddressSetWindow addressWindow = new NetAddressSetWindow();
                addressWindow.ShowDialog();
            }
        }
        private void AddressSet_MouseLeave(object sender, MouseEventArgs e)
        {
            if (sender is Label)
                (sender as Label).Foreground = Brushes.White;
        }
        private void AddressSet_MouseEnter(object sender, MouseEventArgs e)
        {
            if (sender is Label)
                (sender as Label).Foreground = Brushes.Blue;
        }
    }
}
