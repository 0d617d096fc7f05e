/*
 * Drives the client's login sequence through one shared controller. A trade login, started from
 * the login window, the lock page or a simulated registration, connects to the trade server. Its
 * answer either ends the sequence with an alert, hands the result back to the lock page, or goes
 * on to log in to the quote server and request initial market data, after which the main window
 * opens. Each step only starts a connection and returns; the server's answer arrives later in a
 * Handle method, so the windows, credentials and loginType kept in fields link one step to the
 * next. When either server reports its user limit, the controller closes that connection, switches
 * the service configuration and reconnects; it also sends a few JSON requests through the shared
 * HTTP manager and turns login error codes into display text.
 */
using System;
using System.Text;
using TradeClient.NetWork.IPRCommunication;
using TradeClient.Utils;
using TradeClient.NetWork;
using TradeClient.Model;
using System.Windows.Controls;
using TradeClient.Interface;
using TradeClient.UserInterface.ModifyInfo;
using TradeClient.DataCenter;
using System.Net.Sockets;
using LitJson;
using TradeClient.UserInterface.CommonTrade;

using PELVONOR.UI;




namespace TradeClient.Controllers
{
    public class CoreLoginControl
    {
        public IPRModifyInfoPage modifyinfoWindow;
        
        /// <summary>
        /// Normal (1) and TradeOnly (2) are sent as integers with the trade login; SimulateRegister
        /// only steers onConnectedCoreTrade to a registration request and is never sent as a login
        /// type.
        /// </summary>
        public enum TradeLoginType
        {
            Normal = 1,
            TradeOnly = 2,
            SimulateRegister = 4
        }
        /// <summary>
        /// Private, so the only instance is the one SharedLoginControl hands out.
        /// </summary>
        private CoreLoginControl() { }

        private static CoreLoginControl _getInstance;
     
        /// <summary>
        /// Creates the instance on first access and returns the same one afterwards; every login
        /// step reads and writes the fields below, so request and answer must go through this one
        /// instance.
        /// </summary>
        public static CoreLoginControl SharedLoginControl
        {
            get
            {
                if (_getInstance == null)
                {
                    _getInstance = new CoreLoginControl();
                }
                return _getInstance;
            }
        }


        /// <summary>
        /// Window waiting on the current login; each method sets it to null once it has reported to
        /// it, so a later answer finds nothing to report to and leaves that window alone.
        /// </summary>
        private UserInterface.IPRLoginWindow loginWindow;
        /// <summary>
        /// Set only by CoreTradeLoginFromLockWindow; while non-null, HandleCoreTradeLogin reports
        /// to the lock page instead of going on to the quote login.
        /// </summary>
        private UserInterface.CommonTrade.IPRLockSystemPage lockWindow;
        /// <summary>
        /// Receives the new account from HandleSimRegister.
        /// </summary>
        private UserInterface.IPRSimulationRegWindow simRegWinodw;
        /// <summary>
        /// Kept from the last trade login call so a retry after a server switch, and the store into
        /// AppDataCenter on success, can reuse them.
        /// </summary>
        private string username;
        private string password;
        /// <summary>
        /// Successful trade login answer; HandleInitMarketDataReq reads its trader id when it opens
        /// the main window.
        /// </summary>
        private TC_LOGIN_ANSW tradeLoginResult;


        /// <summary>
        /// Chooses what onConnectedCoreTrade sends once connected and whether HandleSimRegister
        /// acts; each entry point sets it before connecting.
        /// </summary>
        private TradeLoginType loginType = TradeLoginType.Normal;
        /// <summary>
        /// Starts a normal login from the login window: the connection result arrives in
        /// onConnectedCoreTrade and the server's answer in HandleCoreTradeLogin.
        /// </summary>
        public void CoreTradeLogin(string username, string password, UserInterface.IPRLoginWindow loginWindow)
        {
            loginType = TradeLoginType.Normal;
            this.loginWindow = loginWindow;
            this.username = username;
            this.password = password;
            // Removing before adding keeps a single subscription of this handler, so repeated
            // logins do not send the login request more than once per connection.
            IPRRequstManager.SharedTraderRequestManager.onConnected -= new IPRRequstManager.OnConnected(onConnectedCoreTrade);
            IPRRequstManager.SharedTraderRequestManager.onConnected += new IPRRequstManager.OnConnected(onConnectedCoreTrade);
            IPRRequstManager.SharedTraderRequestManager.StartConnectToServer();
        }

        /// <summary>
        /// On success sends the request that matches loginType; on failure tells the login window
        /// and the main window, on the UI thread, that the trade server could not be reached.
        /// </summary>
        private void onConnectedCoreTrade(bool isConnected)
        {
            if (isConnected)
            {
                if (loginType == TradeLoginType.Normal || loginType == TradeLoginType.TradeOnly)
                {
                    // The cast passes 1 for Normal and 2 for TradeOnly.
                    IPRRequstManager.SharedTraderRequestManager.TradeLogin(username, password, (int)loginType);//开启交易登录
                    return;
                }
                else if (loginType == TradeLoginType.SimulateRegister)
                {
                    IPRRequstManager.SharedTraderRequestManager.SimulateRegister();
                    return;
                }
            }
            else
            {
                // Both windows are checked for null, since a lock-page login has no login window
                // and the main window may not exist yet.
                IPRUtil.DoActionInUIThread(() =>
                {
                    if (loginWindow != null)
                    {
                        loginWindow.didFailLoginTradeServer();
                    }
                    UserInterface.IPRMainWindow mwindow = DataCenter.AppDataCenter.SharedInstance.MainWindow;
                    if (mwindow != null)
                    {
                        mwindow.didDisConnectTradeServer();
                    }
                });

                CCLog.Info("======CoreLoginControl中onConnectedCoreTrade==========连结核心服务器失败");
            }

            
        }


        /// <summary>
        /// Handles the trade server's login answer. Code 12 means the connection limit was reached:
        /// the connection is closed and, if SetServiceConfig(1) succeeds, the same credentials are
        /// tried again through CoreTradeLogin, which sets loginType back to Normal. Any other
        /// non-zero code ends the login with a message; zero stores the account in AppDataCenter
        /// and either reports to the lock page or continues with CoreQuotLogin.
        /// </summary>
        public void HandleCoreTradeLogin(TC_LOGIN_ANSW tradeResult)
        {
            //12-TC_LOGINERR_TradeUserConnectLimit - 超出用户连接限制,需要切换交易服务器,连接切换后的服务器
            if (tradeResult.m_nErr == 12u)
            {
                IPRRequstManager.SharedTraderRequestManager.TSShutDown();
                //交易切换,并切换为正确的交易信息
                if (IPRUtil.SetServiceConfig(1))
                {
                    CoreLoginControl.SharedLoginControl.CoreTradeLogin(username, password, loginWindow);
                }
                else
                {
                    // No other server to switch to: releases the login window's busy state and
                    // tells the user no trade server is available.
                    DRAROVEXHelper.RunOnUIThread(() =>
                    {
                        if (loginWindow != null)
                        {
                            loginWindow.busyCtrl.IsBusy = false;
                            loginWindow = null;
                        }
                        IPRApp.SharedInstance.ShowAlertNoMainWindow("当前服务器繁忙,没有可以连接的交易服务器！");

                    });
                }

                return;
            }

            // Computed before the branch so the lock page also gets text on success; code 0 falls
            // to the default and gives "登录失败(T0)".
            string errMsg = GetTSLoginErrString(tradeResult.m_nErr);

            if (tradeResult.m_nErr != 0)
            {
                CCLog.Info("连接已经断开，原因：" + errMsg + "" + loginWindow);
                PELVONOR.UI.DRAROVEXHelper.RunOnUIThread(() =>
                {
                    // Closes the trade connection on the UI thread, then reports to whichever
                    // window started the login.
                    IPRRequstManager.SharedTraderRequestManager.TSShutDown();
                    if (lockWindow != null)
                    {
                        // Cleared before the alert so a later answer takes the login-window path.
                        lockWindow = null;
                        IPRApp.SharedInstance.ShowAlertNoMainWindow(errMsg);
                    }
                    else
                    {
                        if (loginWindow != null)
                        {
                            loginWindow.busyCtrl.IsBusy = false;
                            loginWindow = null;
                        }
                        // Code 14 asks for a fresh login and is passed to
                        // IPRMainWindow.HandleUnloadException instead of a plain alert.
                        if (tradeResult.m_nErr == 14u)
                        {
                            UserInterface.IPRMainWindow.HandleUnloadException(errMsg);
                        }
                        else
                        {
                            IPRApp.SharedInstance.ShowAlertNoMainWindow(errMsg);
                        }

                    }
                });
                
            }
            else
            {
                // The credentials and trader id become the session values that later requests
                // read, such as the trader id checked in SelectUserInfo.
                AppDataCenter.SharedInstance.UserName = username;
                AppDataCenter.SharedInstance.PassWord = password;
                AppDataCenter.SharedInstance.TraderId = tradeResult.m_nTraderID;
                tradeLoginResult = tradeResult;
                // A lock-page login stops here with the trade server only; the quote login is not
                // repeated.
                if (lockWindow != null)
                {
                    PELVONOR.UI.DRAROVEXHelper.RunOnUIThread(() =>
                    {
                        // tradeResult.m_nErr is always 0 in this branch.
                        lockWindow.HandlerTradeLogin(tradeResult.m_nErr, errMsg);
                        lockWindow = null;
                        
                    });

                }
                else
                {
                    CoreQuotLogin();
                }
            }
        }

        /// <summary>
        /// Second stage of a normal login: connects to the quote server; onConnectedCoreQuot then
        /// logs in and HandleQuotLoginAndInitMaket takes the answer.
        /// </summary>
        public void CoreQuotLogin()
        {
            IPRRequstManager.SharedQuotRequestManager.onConnected -= new IPRRequstManager.OnConnected(onConnectedCoreQuot);
            IPRRequstManager.SharedQuotRequestManager.onConnected += new IPRRequstManager.OnConnected(onConnectedCoreQuot);
            IPRRequstManager.SharedQuotRequestManager.StartConnectToServer();
        }

        private void onConnectedCoreQuot(bool isConnected)
        {
            if (isConnected)
            {
                // Logs in with a fixed quote account, not the trader's credentials.
                IPRRequstManager.SharedQuotRequestManager.QuotLogin("hquser", "<QUOT_PASSWORD>");//行情服务器登录账号和密码
            }
            else
            {
                // A failed connection during a login ends it with an alert; a failed reconnection
                // later is only logged.
                PELVONOR.UI.DRAROVEXHelper.RunOnUIThread(() =>
                {
                    if (loginWindow != null)
                    {
                        loginWindow.busyCtrl.IsBusy = false;
                        loginWindow = null;
                        IPRApp.SharedInstance.ShowAlertNoMainWindow("连结行情服务器失败");
                    }
                });
                CCLog.Info("======CoreLoginControl中onConnectedCoreQuot==========连结行情服务器失败");
            }
        }

        /// <summary>
        /// Code 0 requests the initial market data; code 3 (user limit) closes the quote connection
        /// and, if SetServiceConfig(2) succeeds, reconnects with the same steps as CoreQuotLogin;
        /// any other code ends the login with a message, e.g. code 2 gives "行情帐号或密码错误！(Q2)".
        /// </summary>
        public void HandleQuotLoginAndInitMaket(QC_LOGIN_ANSW quotLogin)
        {
            if (quotLogin.m_nErr == 0)
            {
                InitMarketDataReq();
            }
            else if (quotLogin.m_nErr == 3)
            {
                //QS_LOGINERR_QuotUserExceedLimit - 超出用户数量限制
                IPRRequstManager.SharedQuotRequestManager.QSShutDown();
                if (IPRUtil.SetServiceConfig(2))
                {
                    IPRRequstManager.SharedQuotRequestManager.onConnected -= new IPRRequstManager.OnConnected(onConnectedCoreQuot);
                    IPRRequstManager.SharedQuotRequestManager.onConnected += new IPRRequstManager.OnConnected(onConnectedCoreQuot);
                    IPRRequstManager.SharedQuotRequestManager.StartConnectToServer();
                }
                else
                {
                    // No other quote server to switch to: ends the login with an alert.
                    DRAROVEXHelper.RunOnUIThread(() =>
                    {
                        if (loginWindow != null)
                        {
                            loginWindow.busyCtrl.IsBusy = false;
                            loginWindow = null;
                        }
                        IPRApp.SharedInstance.ShowAlertNoMainWindow("当前服务器繁忙,没有可以连接的行情服务器！");

                    });
                }
            }
            else
            {
                string errMsg = GetQSLoginErrString(quotLogin.m_nErr);
                CCLog.Info("连接已经断开，原因：" + errMsg + "" + loginWindow);
                PELVONOR.UI.DRAROVEXHelper.RunOnUIThread(() =>
                {
                    if (loginWindow != null)
                    {
                        loginWindow.busyCtrl.IsBusy = false;
                        loginWindow = null;
                    }
                    IPRApp.SharedInstance.ShowAlertNoMainWindow(errMsg);
                });
            }
        }

        public void InitMarketDataReq()
        {
            IPRRequstManager.SharedQuotRequestManager.QuotInitData(0);
        }

        /// <summary>
        /// Last step of a login: opens the main window with the trader id from the stored trade
        /// answer; clearing loginWindow means a later data answer does not open it again.
        /// </summary>
        public void HandleInitMarketDataReq()
        {
            if (loginWindow != null)
            {
                loginWindow.ShowMainWindow(tradeLoginResult.m_nTraderID);
                loginWindow = null;
            }
        }

        /// <summary>
        /// Connects to the quote server only, skipping the trade login; loginType, the credentials
        /// and tradeLoginResult are left unchanged.
        /// </summary>
        public void CoreLoginOnlyQuot(UserInterface.IPRLoginWindow loginWindow)
        {
            this.loginWindow = loginWindow;
            IPRRequstManager.SharedQuotRequestManager.onConnected -= new IPRRequstManager.OnConnected(onConnectedCoreQuot);
            IPRRequstManager.SharedQuotRequestManager.onConnected += new IPRRequstManager.OnConnected(onConnectedCoreQuot);
            IPRRequstManager.SharedQuotRequestManager.StartConnectToServer();
        }


        /// <summary>
        /// Re-login from the lock page with TradeOnly: HandleCoreTradeLogin reports the result to
        /// lockWindow and does not go on to the quote server; loginWindow is not set here.
        /// </summary>
        public void CoreTradeLoginFromLockWindow(string username, string password, UserInterface.CommonTrade.IPRLockSystemPage lockWindow)
        {
            loginType = TradeLoginType.TradeOnly;
            this.lockWindow = lockWindow;
            this.username = username;
            this.password = password;
            IPRRequstManager.SharedTraderRequestManager.onConnected -= new IPRRequstManager.OnConnected(onConnectedCoreTrade);
            IPRRequstManager.SharedTraderRequestManager.onConnected += new IPRRequstManager.OnConnected(onConnectedCoreTrade);
            IPRRequstManager.SharedTraderRequestManager.StartConnectToServer();
        }

        /// <summary>
        /// Acts only while a simulated registration is pending; the account name is read from bytes
        /// and the password decrypted with PELVONORCipher.INBAES before both go to the registration
        /// window, and loginType then returns to Normal so a later answer is ignored.
        /// </summary>
        internal void HandleSimRegister(OM_SIMULATE_REGISTER_ANSW result)
        {
            if (loginType == TradeLoginType.SimulateRegister)
            {
                uint traderId = result.m_nTrader;
                string username = IPRUtil.StringFromByteArray(result.m_cUser);
                string password = IPRUtil.StringFromByteArray(PELVONORCipher.INBAES.DecryptWithByteArray(result.m_cPassword));
                simRegWinodw.DidRegisterSuccess(traderId, username, password);
                loginType = TradeLoginType.Normal;
            }
        }


        /// <summary>
        /// Simulated registration: connects to the trade server and asks it for a new account
        /// (SimulateRegister); the answer reaches the window through HandleSimRegister.
        /// </summary>
        internal void CoreSimulateRegister(UserInterface.IPRSimulationRegWindow window)
        {
            loginType = TradeLoginType.SimulateRegister;
            simRegWinodw = window;
            IPRRequstManager.SharedTraderRequestManager.onConnected -= new IPRRequstManager.OnConnected(onConnectedCoreTrade);
            IPRRequstManager.SharedTraderRequestManager.onConnected += new IPRRequstManager.OnConnected(onConnectedCoreTrade);
            IPRRequstManager.SharedTraderRequestManager.StartConnectToServer();
        }

        internal void CloseTraderConnect()
        {
            IPRRequstManager.SharedTraderRequestManager.TSShutDown();
        }




        /// <summary>
        /// Requests the logged-in user's details over HTTP; a trader id below 1 means no login has
        /// stored one, so the failure handler is called at once, e.g. with "用户未登录或用户id错误0", and
        /// nothing is sent.
        /// </summary>
        internal void SelectUserInfo(PELVONORHttpManager.OnSuccessEventHandle succHander, PELVONORHttpManager.OnFailedEventHandle failHander)
        {
            long traderId = AppDataCenter.SharedInstance.TraderId;
            if (traderId < 1)
            {
                if (failHander != null)
                {
                    failHander("用户未登录或用户id错误" + traderId);
                }
                return;
            }
            JsonData param = new JsonData();
            param["Traderid"] = AppDataCenter.SharedInstance.TraderId;

            // The JSON body is framed by BuildBodyAndAddPrefixWithDataAndType with the request
            // type and "TC", then turned back into a string with Encoding.Default for the HTTP
            // call.
            byte[] data = IPRUtil.BuildBodyAndAddPrefixWithDataAndType(Encoding.UTF8.GetBytes(param.ToJson()), (ushort)CusType.GetMyRrrrr, "TC");
            PELVONORHttpManager.getHttpManager().startHttpRequest(IPRConfig.HTTP_SERVER_URL, Encoding.Default.GetString(data));
            // Handlers are added to the shared HTTP manager after the request has started, as
            // starting a request removes every earlier subscriber.
            PELVONORHttpManager.getHttpManager().OnSuccess += succHander;
            PELVONORHttpManager.getHttpManager().OnFailed += failHander;
        }


        /// <summary>
        /// Turns a trade login error code into display text with the code appended, e.g. 2 gives
        /// "交易账号或密码错误！(T2)"; an unlisted code such as 20 keeps the default and gives "登录失败(T20)".
        /// </summary>
        internal string GetTSLoginErrString(uint mErr)
        {
            string strErr = "登录失败";
            switch (mErr)
            {
                case 1: //TC_LOGINERR_NotSupportTerminal - 不支持终端！
                    strErr = "不支持终端！";
                    break;
                case 2: //TC_LOGINERR_ErrorUsernameOrPassword - 交易帐号或密码错误！
                    strErr = "交易账号或密码错误！";
                    break;
                case 3: //TC_LOGINERR_UserExist - 用户已登录！
                    strErr = "用户已登录！";
                    break;
                case 4: //TC_LOGINERR_TradeNotInited - 系统未初始化，暂不能登录！
                    strErr = "系统未初始化，暂不能登录！";
                    break;
                case 5: //TC_LOGINERR_UserForbid - 用户被禁止登录！
                    strErr = "用户被禁止登录！";
                    break;
                case 6: //TC_LOGINERR_UserLimitIP - 限制IP登录，只能在指定IP登录！
                    strErr = "限制IP登录，只能在指定IP登录！";
                    break;
                case 7: //TC_LOGINERR_IllegalBroker - 非法经纪人
                    strErr = "非法经纪人";
                    break;
                case 8: //TC_LOGINERR_UserDelete - 用户已被删除
                    strErr = "用户已被删除";
                    break;
                case 9: //TC_LOGINERR_AgenctNotTrade - 机构不能交易
                    strErr = "机构不能交易";
                    break;
                case 10: //TC_LOGINERR_UserLoginOtherPlace - 用户已在其它地方登录
                    strErr = "用户已在其它地方登录";
                    break;
                case 11: //TC_LOGINERR_ChildUserForbitLogin - 子账号不能登录
                    strErr = "子账号不能登录";
                    break;
                case 12: //TC_LOGINERR_TradeUserConnectLimit - 超出用户连接限制
                    strErr = "超出用户连接限制";
                    break;
                case 13: //TC_LOGINERR_TradeSystemBusy - 系统繁忙
                    strErr = "系统繁忙";
                    break;
                case 14: //TC_LOGINERR_TradeSystemBusyReLogin - 系统繁忙,请重新登录
                    strErr = "系统繁忙,请重新登录";
                    break;
            } 
            return String.Format("{0}(T{1})", strErr, mErr);
        }


        /// <summary>
        /// Same scheme for the quote server with a Q prefix, e.g. 5 gives "用户被禁止登录！(Q5)"; code 0
        /// maps to an error text rather than to success.
        /// </summary>
        internal string GetQSLoginErrString(uint mErr)
        {
            string strErr = "行情服务登录失败";
            switch (mErr)
            {
                case 0: //QC_LOGINERR_Success,
                    strErr = "行情服务异常";
                    break;
                case 1: //QC_LOGINERR_NotSupportTerminal - 不支持终端！
                    strErr = "不支持终端！";
                    break;
                case 2: //QC_LOGINERR_ErrorUsernameOrPassword - 行情帐号或密码错误！
                    strErr = "行情帐号或密码错误！";
                    break;
                case 3: //QC_LOGINERR_QuotUserExceedLimit - 超出用户数量限制！
                    strErr = "超出用户数量限制！";
                    break;
                case 4: //QC_LOGINERR_QuotNotInited - 系统未初始化，暂不能登录！
                    strErr = "系统未初始化，暂不能登录！";
                    break;
                case 5: //QC_LOGINERR_UserForbid - 用户被禁止登录！
                    strErr = "用户被禁止登录！";
                    break;
                case 6: //QC_LOGINERR_UserLimitIP - 限制IP登录，只能在指定IP登录！
                    strErr = "限制IP登录，只能在指定IP登录！";
                    break;
            }
            return String.Format("{0}(Q{1})", strErr, mErr);
        }

        /// <summary>
        /// Asks the gateway to send a verification code to the phone; the reply carries SuccMsg
        /// or ErrMsg.
        /// </summary>
        internal void SendPhoneVerifyCode(string phoneNum, PELVONORHttpManager.OnSuccessEventHandle succHander, PELVONORHttpManager.OnFailedEventHandle failHander)
        {
            JsonData param = new JsonData();
            param["Phone"] = phoneNum;

            byte[] data = IPRUtil.BuildBodyAndAddPrefixWithDataAndType(Encoding.UTF8.GetBytes(param.ToJson()), (ushort)CusType.SendPhoneVerifyCode, "");
            PELVONORHttpManager.getHttpManager().startHttpRequest(IPRConfig.HTTP_SERVER_URL, Encoding.Default.GetString(data));
            PELVONORHttpManager.getHttpManager().OnSuccess += succHander;
            PELVONORHttpManager.getHttpManager().OnFailed += failHander;
        }

        /// <summary>
        /// Checks the code the phone received, under the keys of the registration request; the
        /// reply carries SuccMsg or ErrMsg.
        /// </summary>
        internal void VerifyPhoneCode(string phoneNum, string code, PELVONORHttpManager.OnSuccessEventHandle succHander, PELVONORHttpManager.OnFailedEventHandle failHander)
        {
            JsonData param = new JsonData();
            param["Phone"] = phoneNum;
            param["Reg_verify_code"] = code;

            byte[] data = IPRUtil.BuildBodyAndAddPrefixWithDataAndType(Encoding.UTF8.GetBytes(param.ToJson()), (ushort)CusType.VerifyPhoneCode, "");
            PELVONORHttpManager.getHttpManager().startHttpRequest(IPRConfig.HTTP_SERVER_URL, Encoding.Default.GetString(data));
            PELVONORHttpManager.getHttpManager().OnSuccess += succHander;
            PELVONORHttpManager.getHttpManager().OnFailed += failHander;
        }

        /// <summary>
        /// Sends a request of type Selectgg whose body holds only Choosed = true; the caller's
        /// handlers are attached after the request starts, as in SelectUserInfo.
        /// </summary>
        internal void SelectSystemPublish(PELVONORHttpManager.OnSuccessEventHandle succHander, PELVONORHttpManager.OnFailedEventHandle failHander)
        {
            JsonData param = new JsonData();
            param["Choosed"] = true;

            byte[] data = IPRUtil.BuildBodyAndAddPrefixWithDataAndType(Encoding.UTF8.GetBytes(param.ToJson()), (ushort)CusType.Selectgg, "");
            PELVONORHttpManager.getHttpManager().startHttpRequest(IPRConfig.HTTP_SERVER_URL, Encoding.Default.GetString(data));
            PELVONORHttpManager.getHttpManager().OnSuccess += succHander;
            PELVONORHttpManager.getHttpManager().OnFailed += failHander;
        }
    }
}
