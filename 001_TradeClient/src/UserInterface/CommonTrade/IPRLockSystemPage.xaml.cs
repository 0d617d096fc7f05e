/*
 * Lock page that makes the trader log in again: it fills the account box, and on confirm (the
 * button, or Enter in either field) it checks the input and sends a login request to the login
 * server. A reply without an error message starts the trade-server login through CoreLoginControl,
 * with this page passed along. _account and _password are set by CheckInput and read again when
 * the reply arrives, so both servers get the credentials of the last confirm. A successful trade
 * login switches the main window back to its trading layout and starts account and money queries.
 * Exit only restores the quotation layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Windows.Media.Animation;
using TradeClient.DataCenter;
using TradeClient.Model;
using TradeClient.Utils;
using TradeClient.Controllers;
using TradeClient.UserInterface.SelectFunction;
using LitJson;
using System.Net.NetworkInformation;
using System.Windows.Threading;
using System.Net.Sockets;
using System.Security.Cryptography;
using TradeClient.UserInterface;


namespace TradeClient.UserInterface.CommonTrade
{
    /// <summary>
    /// IPRLockSystemPage.xaml 的交互逻辑
    /// </summary>
    public partial class IPRLockSystemPage : Page
    {
        /// <summary>
        /// The flag only makes the trader id panel visible; false leaves it as the XAML sets it.
        /// </summary>
        public IPRLockSystemPage(bool isShowTraderId = false)
        {
            InitializeComponent();

            if (isShowTraderId)
            {
                TraderIdStackPanel.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Filled by CheckInput and read later by ServerLogConfimSuccess when the login reply comes
        /// back.
        /// </summary>
        string _account = null;
        string _password = null;

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            InitUserInfo();
        }

        internal void InitUserInfo()
        {
            // A user name already held in AppDataCenter wins; the ini file is read only when that
            // name is null or empty.
            var userName = AppDataCenter.SharedInstance.UserName;
            if (!string.IsNullOrEmpty(userName))
            {
                account.Text = userName;
                return;
            }

            IniFileConfig iniFileEntity = new IniFileConfig(IPRConfig.USER_INFO_FILE_NAME);
            //获取账户名+密码
            string name = iniFileEntity.IniReadValue("USER", "NAME");

            iniFileEntity.IniReadValue("USER", "PAS");
            // The NAME value is Base64 text of the name's bytes, decoded here with the system
            // default encoding.
            byte[] temp_userName = Convert.FromBase64String(name);
            name = System.Text.Encoding.Default.GetString(temp_userName);

            account.Text = name;
        }

        private void confirm_Click(object sender, RoutedEventArgs e)
        {
            if (CheckInput() == false) return;

            //发DB登录请求
            DBServiceControl dbRequest = new DBServiceControl();
            // The result handler is set before the request is sent, so the reply is routed to
            // ServerLogConfimSuccess.
            dbRequest.resultLogin = new ResultJsonStringHandler(ServerLogConfimSuccess);
            Dictionary<string, object> parms = new Dictionary<string, object>();
            parms.Add("username", _account);
            parms.Add("password", _password);
            dbRequest.AllHttpRequest(parms, (byte)SERVERCONFIGTYPE.LOGIN_SERVER);
        }
        private void ServerLogConfimSuccess(String jsonString)
        {
            JsonData json = JsonMapper.ToObject(jsonString);

            string err = "";
            // The reply counts as a failure when it carries an ErrMsg whose text is not empty;
            // that text is shown as the alert.
            if (json.ToJson().Contains("ErrMsg"))
            {
                err = string.Format("{0}", json["ErrMsg"]);
            }

            if (!string.IsNullOrEmpty(err))
            {//错误
                //提示错误
                IPRApp.SharedInstance.ShowAlertNoMainWindow(err);
            }
            else
            {//正确
                //登录请求交易指令
                if (AppDataCenter.SharedInstance.TSServiceInfoList == null ||
                    AppDataCenter.SharedInstance.TSServiceInfoList.Count <= 0)
                {
                    IPRApp.SharedInstance.ShowAlert("系统繁忙,请稍后再试...");
                    return;
                }

                // The trade-server configuration is selected before the trade login that follows.
                IPRUtil.SetServiceConfig((uint)SERVERCONFIGTYPE.TS_SERVER, true);
                CoreLoginControl.SharedLoginControl.CoreTradeLoginFromLockWindow(_account, _password, this);
            }
        }

        #region 交易服务器登录逻辑处理

        //交易系统登录返回

        public void HandlerTradeLogin(uint errorType, string errMsg)
        {
            // Only errorType 0 changes anything; any other value leaves the page as it is. On
            // success the status label reads, for example with TraderId "1001", " 客户 1001 登录", and
            // the bottom trader info is shown while the quotation grid is collapsed.
            if (errorType == 0)
            { // 判断是否登陆成功
                // 登陆成功
                // The menu, the order panel and the top bar stay where the main window lays them
                // out (they already have their parents there); the lock page leaves the trade row,
                // which closes again.
                AppDataCenter.SharedInstance.MainWindow.tradeGrid.Children.Clear();
                AppDataCenter.SharedInstance.MainWindow.tradeRowDefinition.Height = new GridLength(0);

                //显示用户登录成功
                AppDataCenter.SharedInstance.MainWindow.Login_user_label.Content = " 客户 " +
                     AppDataCenter.SharedInstance.TraderId + " 登录";

                //客户资金账号信息
                AppDataCenter.SharedInstance.MainWindow.BottomTraderInfo.Visibility = Visibility.Visible;

                //隐藏行情表格，显示交易界面
                //MainPage就是报价界面
                AppDataCenter.SharedInstance.MainWindow.BottomQuotGrid.Visibility = Visibility.Collapsed;

                //查询客户当前客户账户
                AppDataCenter.SharedInstance.MainWindow.SelectUserInfo(AppDataCenter.SharedInstance.MainWindow.sbSuccHander, AppDataCenter.SharedInstance.MainWindow.sbFailHander);
                //查询资金情况
                CoreMoneyControl.GetInstance.SelectMoneyByTraderId(AppDataCenter.SharedInstance.TraderId, null);
            }
        }

        #endregion

        /// <summary>
        /// No logout or request is sent: the trade row gets zero height, the splitter, trade grid
        /// and trader info are hidden, and the quotation grid is shown again.
        /// </summary>
        private void exit_Click(object sender, RoutedEventArgs e)
        {
            AppDataCenter.SharedInstance.MainWindow.tradeRowDefinition.Height = new GridLength(0);
            AppDataCenter.SharedInstance.MainWindow.gridSplitter.Visibility = Visibility.Collapsed;
            AppDataCenter.SharedInstance.MainWindow.tradeGrid.Visibility = Visibility.Collapsed;
            AppDataCenter.SharedInstance.MainWindow.BottomTraderInfo.Visibility = Visibility.Collapsed;
            AppDataCenter.SharedInstance.MainWindow.BottomQuotGrid.Visibility = Visibility.Visible;
        }

        private void password_KeyDown(object sender, KeyEventArgs e)
        {//回车登录
            // Enter in either field submits, the same as the confirm button, and is marked handled
            // so that the main window's Enter action does not also take it.
            if (e.Key == Key.Return)
            {
                // The sender here is the password box, not the button; confirm_Click does not use
                // it.
                confirm_Click(sender, e);
                e.Handled = true;
            }
        }

        private void account_KeyDown(object sender, KeyEventArgs e)
        {//回车登录
            // Same submit path as Enter in the password box.
            if (e.Key == Key.Return)
            {
                confirm_Click(sender, e);
                e.Handled = true;
            }
        }

        private bool CheckInput()
        {
            // Both values are trimmed, so a password of only spaces counts as empty; the account
            // is checked first, so only one alert shows.
            _account = account.Text.Trim();
            _password = password.Password.Trim();

            //参数判断
            if (_account == "")
            {
                IPRApp.SharedInstance.ShowAlert("请输入交易账号！");
                return false;
            }

            if (_password == "")
            {
                IPRApp.SharedInstance.ShowAlert("请输入密码！");
                return false;
            }
            return true;
        }
    }
}
