/*
 * Gets the trader's money figures and sends money-related HTTP requests. SelectMoneyByTraderId
 * remembers the page that asked and requests the money record over the trade connection;
 * HandleSelectMoney converts the answer into a one-row list of display strings, stores it in
 * AppDataCenter, passes it once to each waiting page and refreshes the main window if it exists.
 * The other methods build a JSON body, frame it with BuildBodyAndAddPrefixWithDataAndType and a
 * request type, send it to IPRConfig.HTTP_SERVER_URL through the shared HTTP manager, and attach
 * the caller's success and failure handlers to that manager.
 */
using System.Collections.Generic;
using System.Text;
using TradeClient.Utils;
using TradeClient.NetWork.IPRCommunication;
using TradeClient.NetWork;
using System.Windows.Controls;
using TradeClient.Interface;
using System.Net.Sockets;
using TradeClient.Model;
using TradeClient.DataCenter;
using LitJson;

namespace TradeClient.Controllers
{
    public class CoreMoneyControl
    {
        private static CoreMoneyControl _getInstance;

        private CoreMoneyControl() {
           
        }

        /// <summary>
        /// Created on first access and reused afterwards; the page fields below live on this one
        /// instance between a request and its answer.
        /// </summary>
        public static CoreMoneyControl GetInstance
        {
            get {
                if (_getInstance == null)
                {
                    _getInstance = new CoreMoneyControl();
                }
                return _getInstance;
            }
        }


        /// <summary>
        /// Page waiting for the next money answer; HandleSelectMoney reports to it once and then
        /// clears it.
        /// </summary>
        public UserInterface.SelectFunction.SelectFuncPage selectWindow;

        /// <summary>
        /// Same role for OnlineBuyWarePage; both fields can be set at once, and each is then
        /// notified.
        /// </summary>
        public UserInterface.InOutManager.OnlineBuyWarePage onlineBuyWarePage;

        /// <summary>
        /// A null selectWindow, the default, still refreshes AppDataCenter and the main window; the
        /// call replaces any page left waiting by an earlier call but leaves onlineBuyWarePage as
        /// it is.
        /// </summary>
        public void SelectMoneyByTraderId(long traderId, UserInterface.SelectFunction.SelectFuncPage selectWindow = null)
        {
            this.selectWindow = selectWindow;
            IPRRequstManager.SharedTraderRequestManager.RequestMoneyRecord(traderId);
        }

        /// <summary>
        /// Leaves selectWindow as it is, so a page already waiting through the other overload is
        /// still notified.
        /// </summary>
        public void SelectMoneyByTraderId(UserInterface.InOutManager.OnlineBuyWarePage onlineBuyWarePage, long traderId)
        {
            this.onlineBuyWarePage = onlineBuyWarePage;
            IPRRequstManager.SharedTraderRequestManager.RequestMoneyRecord(traderId);
        }







        /// <summary>
        /// The list is stored in AppDataCenter before any page is called, so code reading
        /// AccountMoneyList during those calls sees the new figures; each waiting page is cleared
        /// after its call, so one answer reaches it only once.
        /// </summary>
        public void HandleSelectMoney(TC_TRADER_MONEY_ANSW result)
        {
            List<AccountMoneyResult> accountMoneyList = ChangeFromMoneyAnswer(result);

            
            DataCenter.AppDataCenter.SharedInstance.AccountMoneyList = accountMoneyList;
            if (selectWindow != null)
            {
                selectWindow.HandleSelectMoney(accountMoneyList);
                selectWindow = null;
            }
            if (onlineBuyWarePage != null)
            {
                onlineBuyWarePage.HandleSelectMoney(accountMoneyList);
                onlineBuyWarePage = null;
            }
            // Checked first so that an answer arriving while no main window exists updates only
            // the data and the pages.
            if (UserInterface.IPRMainWindow.IsCreatedInstance())
            {
                UserInterface.IPRMainWindow.SharedInstance.OrderPage.UpdateAvailableMoney();
                UserInterface.IPRMainWindow.SharedInstance.UpdateBottomUserMoneyInfo();
            }
            
        }

        /// <summary>
        /// Builds a single AccountMoneyResult with M_nIndex 1; every amount is formatted with "{0}"
        /// and passed through GetShowPriceString, while the date and time go through their own
        /// converters.
        /// </summary>
        private List<AccountMoneyResult> ChangeFromMoneyAnswer(TC_TRADER_MONEY_ANSW result)
        {
            List<AccountMoneyResult> moneyRetList = new List<AccountMoneyResult>();

            AccountMoneyResult model = new AccountMoneyResult();
            model.M_nTrader = result.m_nTrader;
            model.M_nBalance = IPRUtil.GetShowPriceString(string.Format("{0}", result.m_nBalance));
            model.M_nCredit = IPRUtil.GetShowPriceString(string.Format("{0}", result.m_nCredit));
            model.M_nInMoney = IPRUtil.GetShowPriceString(string.Format("{0}", result.m_nInMoney));
            model.M_nOutMoney = IPRUtil.GetShowPriceString(string.Format("{0}", result.m_nOutMoney));
            // The bail figure is shown with its sign flipped, e.g. -300 becomes 300 before
            // GetShowPriceString.
            model.M_nBailMoney = IPRUtil.GetShowPriceString((-result.m_nBailMoney).ToString()); //保证金
            model.M_nBrokerage = IPRUtil.GetShowPriceString(string.Format("{0}", result.m_nBrokerage));
            model.M_nLastTradeDate = IPRUtil.StringTimeYYYYMMDDFromUint(result.m_nLastTradeDate);
            model.M_nLastTradeTime = IPRUtil.TimeToHHMMSSssFromUInt32(result.m_nLastTradeTime);
            model.M_nVirtualMoney = IPRUtil.GetShowPriceString(string.Format("{0}", result.m_nVirtualMoney));
            model.M_nTempBrokerage = IPRUtil.GetShowPriceString(string.Format("{0}", result.m_nTempBrokerage));
            model.M_nBorrowBailMoney = IPRUtil.GetShowPriceString(string.Format("{0}", result.m_nBorrowBailMoney));
            // Without userInfo the name stays unset.
            if (DataCenter.AppDataCenter.SharedInstance.userInfo != null)
            {
                model.M_cName = DataCenter.AppDataCenter.SharedInstance.userInfo.Username;
            }
            model.M_nTempBail = IPRUtil.GetShowPriceString(string.Format("{0}", result.m_nTempBail));
            // m_nRemain feeds both M_FundBalance and M_nRemain, and the two derived totals below.
            decimal fundBalance = result.m_nRemain; //资金余额
            model.M_FundBalance = IPRUtil.GetShowPriceString(string.Format("{0}", fundBalance));
            model.M_nInterest = IPRUtil.GetShowPriceString(string.Format("{0}", result.m_nInterest));
            model.M_nProfitLoss = IPRUtil.GetShowPriceString(string.Format("{0}", result.m_nProfitLoss));
            model.M_nFloatProfitLoss = IPRUtil.GetShowPriceString(string.Format("{0}", result.m_nFloatProfitLoss));
            // With m_nRemain 1000 and m_nBailMoney 200, available funds are 800 and total assets
            // 1200; the raw bail value is used in both, not the flipped one shown above.
            decimal availableFunds = fundBalance - result.m_nBailMoney;
            model.M_AvailableFunds = IPRUtil.GetShowPriceString(string.Format("{0}", availableFunds)); //可用资金
            decimal totalAssets = fundBalance + result.m_nBailMoney;
            model.M_TotalAssets = IPRUtil.GetShowPriceString(string.Format("{0}", totalAssets)); //总资产
            model.M_nReplyBailMoney = IPRUtil.GetShowPriceString(string.Format("{0}", result.m_nReplyBailMoney));
            model.M_nReplyBrokerage = IPRUtil.GetShowPriceString(string.Format("{0}", result.m_nReplyBrokerage));
            model.M_nIndex = 1;
            
            
            model.M_nRemain = IPRUtil.GetShowPriceString(string.Format("{0}", result.m_nRemain));//账户余额
            model.M_nCanUseMoney = IPRUtil.GetShowPriceString(string.Format("{0}", result.m_nCanUseMoney));
            model.M_nCanOutMoney = IPRUtil.GetShowPriceString(string.Format("{0}", result.m_nCanOutMoney));
            model.M_nTotalMarket = IPRUtil.GetShowPriceString(string.Format("{0}", result.m_nTotalMarket));
            model.M_nRaiseGoods = IPRUtil.GetShowPriceString(string.Format("{0}", result.m_nRaiseGoods));
            model.M_nRaiseFunds = IPRUtil.GetShowPriceString(string.Format("{0}", result.m_nRaiseFunds));
            model.M_nBuyContMoney = IPRUtil.GetShowPriceString(string.Format("{0}", result.m_nBuyContMoney));
            model.M_nSaleContMoney = IPRUtil.GetShowPriceString(string.Format("{0}", result.m_nSaleContMoney));
            
            moneyRetList.Add(model);
            return moneyRetList;
        }



        /// <summary>
        /// Queries the signing state for the stored trader id using a serialized SignAccountReq;
        /// this method, SigningIn and Termination turn the framed bytes into the request string
        /// with UTF-8, the others in this class with Encoding.Default.
        /// </summary>
        internal void SelectSignAccountState(PELVONORHttpManager.OnSuccessEventHandle succHander, PELVONORHttpManager.OnFailedEventHandle failHander)
        {
            long traderId = AppDataCenter.SharedInstance.TraderId;
            string sendStr = JsonMapper.ToJson(new SignAccountReq(traderId));
            byte[] data = IPRUtil.BuildBodyAndAddPrefixWithDataAndType(Encoding.UTF8.GetBytes(sendStr), (ushort)CusType.Accounquy_Req, "");
            PELVONORHttpManager.getHttpManager().startHttpRequest(IPRConfig.HTTP_SERVER_URL, Encoding.UTF8.GetString(data));
            PELVONORHttpManager.getHttpManager().OnSuccess += succHander;
            PELVONORHttpManager.getHttpManager().OnFailed += failHander;
        }




        /// <summary>
        /// Requests a page of money in/out records for the stored trader between begintime and
        /// endtime; Inout_type is always 0 and the framing passes "TC" as SelectUserInfo does.
        /// </summary>
        internal void ApplyInoutMoney(int pageIndex, int pageSize, string begintime, string endtime, 
            PELVONORHttpManager.OnSuccessEventHandle succHander, PELVONORHttpManager.OnFailedEventHandle failHander)
        {
            JsonData param = new JsonData();
            param["Deal_num"] = AppDataCenter.SharedInstance.TraderId;
            param["PageIndex"] = pageIndex;
            param["PageSize"] = pageSize;
            param["Inout_type"] = 0;
            param["BeginTime"] = begintime;
            param["EndTime"] = endtime;

            byte[] data = IPRUtil.BuildBodyAndAddPrefixWithDataAndType(Encoding.UTF8.GetBytes(param.ToJson()), (ushort)CusType.Applymon, "TC");
            PELVONORHttpManager.getHttpManager().startHttpRequest(IPRConfig.HTTP_SERVER_URL, Encoding.Default.GetString(data));
            PELVONORHttpManager.getHttpManager().OnSuccess += succHander;
            PELVONORHttpManager.getHttpManager().OnFailed += failHander;
        }




        /// <summary>
        /// Serializes the whole SigningIn model as the body and logs before the request starts, so
        /// the log line appears whether or not the request succeeds.
        /// </summary>
        internal void SigningIn(Model.SigningIn signing, PELVONORHttpManager.OnSuccessEventHandle succHander, PELVONORHttpManager.OnFailedEventHandle failHander)
        {
            string sendStr = JsonMapper.ToJson(signing);
            CCLog.Info("签约请求已发送");
            byte[] data = IPRUtil.BuildBodyAndAddPrefixWithDataAndType(Encoding.UTF8.GetBytes(sendStr), (ushort)CusType.Sigon_in, "");
            PELVONORHttpManager.getHttpManager().startHttpRequest(IPRConfig.HTTP_SERVER_URL, Encoding.UTF8.GetString(data));
            PELVONORHttpManager.getHttpManager().OnSuccess += succHander;
            PELVONORHttpManager.getHttpManager().OnFailed += failHander;
        }

        /// <summary>
        /// Sends the serialized TermReq as the body under request type Sigon_lg_out.
        /// </summary>
        internal void Termination(Model.TermReq termReq, PELVONORHttpManager.OnSuccessEventHandle succHander, PELVONORHttpManager.OnFailedEventHandle failHander)
        {
            byte[] data = IPRUtil.BuildBodyAndAddPrefixWithDataAndType(Encoding.UTF8.GetBytes(JsonMapper.ToJson(termReq)), (ushort)CusType.Sigon_lg_out, "");
            PELVONORHttpManager.getHttpManager().startHttpRequest(IPRConfig.HTTP_SERVER_URL, Encoding.UTF8.GetString(data));
            PELVONORHttpManager.getHttpManager().OnSuccess += succHander;
            PELVONORHttpManager.getHttpManager().OnFailed += failHander;
        }

        /// <summary>
        /// The body holds only Choosed = true; the request type GetInOutScale is all that sets this
        /// request apart.
        /// </summary>
        internal void InOutMoneyScale(PELVONORHttpManager.OnSuccessEventHandle succHander, PELVONORHttpManager.OnFailedEventHandle failHander)
        {
             JsonData param = new LitJson.JsonData();
             param["Choosed"] = true;
             byte[] data = IPRUtil.BuildBodyAndAddPrefixWithDataAndType(Encoding.UTF8.GetBytes(param.ToJson()), (ushort)CusType.GetInOutScale, "");
            PELVONORHttpManager.getHttpManager().startHttpRequest(IPRConfig.HTTP_SERVER_URL, Encoding.Default.GetString(data));
            PELVONORHttpManager.getHttpManager().OnSuccess += succHander;
            PELVONORHttpManager.getHttpManager().OnFailed += failHander;
        }

        /// <summary>
        /// Sends the stored trader id under Traderid with request type GetInOutWareScale.
        /// </summary>
        internal void SelectInoutMoneyWareList(PELVONORHttpManager.OnSuccessEventHandle succHander, PELVONORHttpManager.OnFailedEventHandle failHander)
        {
      
                JsonData param = new JsonData();
                param["Traderid"] = AppDataCenter.SharedInstance.TraderId;
                byte[] data = IPRUtil.BuildBodyAndAddPrefixWithDataAndType(Encoding.UTF8.GetBytes(param.ToJson()), (ushort)CusType.GetInOutWareScale, "");
                PELVONORHttpManager.getHttpManager().startHttpRequest(IPRConfig.HTTP_SERVER_URL, Encoding.Default.GetString(data));
                PELVONORHttpManager.getHttpManager().OnSuccess += succHander;
                PELVONORHttpManager.getHttpManager().OnFailed += failHander;
        }

        /// <summary>
        /// Request type Banklist with only Choosed = true in the body.
        /// </summary>
        internal void SelectSupportBankList(PELVONORHttpManager.OnSuccessEventHandle succHander, PELVONORHttpManager.OnFailedEventHandle failHander)
        {
            JsonData param = new JsonData();
            param["Choosed"] = true;

            byte[] data = IPRUtil.BuildBodyAndAddPrefixWithDataAndType(Encoding.UTF8.GetBytes(param.ToJson()), (ushort)CusType.Banklist, "");
            PELVONORHttpManager.getHttpManager().startHttpRequest(IPRConfig.HTTP_SERVER_URL, Encoding.Default.GetString(data));
            PELVONORHttpManager.getHttpManager().OnSuccess += succHander;
            PELVONORHttpManager.getHttpManager().OnFailed += failHander;
        }


        /// <summary>
        /// Request type Rate with only Choosed = true; as in the other requests here, the handlers
        /// are attached after the request starts.
        /// </summary>
        internal void SelectMoneyRate(PELVONORHttpManager.OnSuccessEventHandle succHander, PELVONORHttpManager.OnFailedEventHandle failHander)
        {
            JsonData param = new JsonData();
            param["Choosed"] = true;

            byte[] data = IPRUtil.BuildBodyAndAddPrefixWithDataAndType(Encoding.UTF8.GetBytes(param.ToJson()), (ushort)CusType.Rate, "");
            PELVONORHttpManager.getHttpManager().startHttpRequest(IPRConfig.HTTP_SERVER_URL, Encoding.Default.GetString(data));
            PELVONORHttpManager.getHttpManager().OnSuccess += succHander;
            PELVONORHttpManager.getHttpManager().OnFailed += failHander;
        }
    }
}
