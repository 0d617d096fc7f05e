/*
 * Sends the client's trade queries and orders through the trader request manager, then turns each
 * reply's raw records into model objects and delivers them. Each Select method sends a request,
 * and the matching Handle method runs when the reply arrives. Order and contract queries remember
 * who asked in a separate queue for each kind. Position and cancellation queries keep one waiting
 * page in a field, and the handler clears that field after one reply. The main window's order page
 * also receives every position and cancellation reply. An order answer becomes a title and message
 * taken from its return code, and a flag set when the order was sent decides how that message is
 * shown.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

using PELVONOR;
using PELVONOR.UI;
using TradeClient.NetWork;

using TradeClient.NetWork.IPRCommunication;
using TradeClient.UserInterface.SelectFunction;
using TradeClient.Model ;
using TradeClient.DataCenter;
using TradeClient.UserInterface;
using TradeClient.Utils;
using TradeClient.UserInterface.InOutManager;

namespace TradeClient.Controllers
{
    public class CoreOrderControl
    {
        /// <summary>
        /// Who asked for each order query still unanswered, in the order they were sent: the page,
        /// or null for the main window's order page. The trade channel answers in that order, so
        /// each reply takes the first one and goes to whoever asked for it.
        /// </summary>
        public ConcurrentQueue<SelectFuncPage> selectFuncWindow = new ConcurrentQueue<SelectFuncPage>();
        /// <summary>
        /// The same for the contract queries.
        /// </summary>
        ConcurrentQueue<SelectFuncPage> openOrderFuncWindow = new ConcurrentQueue<SelectFuncPage>();
        /// <summary>
        /// The single instance, created on the first read of GetInstance; nothing in this class
        /// resets it.
        /// </summary>
        static CoreOrderControl _getInstance = null;

        /// <summary>
        /// Private, so GetInstance is the only way to obtain an instance.
        /// </summary>
        private CoreOrderControl()
        {
        }

        public static CoreOrderControl GetInstance
        {
            get {
                if(_getInstance == null)
                {
                    _getInstance = new CoreOrderControl();
                }
                return _getInstance;
            }
        }
        
        /// <summary>
        /// The window waiting for the next position reply, set by the TakeGoodsAppWindow overload
        /// below. HandleSelectPositionOrder serves it once and then clears it.
        /// </summary>
        private TakeGoodsAppWindow takeGoodsAppWindow;
        /// <summary>
        /// Written by every DoOrder call and read by HandleDoOrder, so it always holds the flag of
        /// the most recent order sent.
        /// </summary>
        private bool isPreOrder;

        /// <summary>
        /// Queues null, so HandleSelectEntrustOfTodayByPage sends the matching reply to the main
        /// window's order page.
        /// </summary>
        public void SelectEntrustOfTodayByTraderId(Int64 traderId, Int32 nOffset, UInt32 pageSize)
        {
            // The entry is queued before the request goes out, so it is already in place when the
            // reply is handled. nOffset and pageSize are passed to the request unchanged.
            this.selectFuncWindow.Enqueue(null);
            IPRRequstManager.SharedTraderRequestManager.QueryPageOrder(traderId, nOffset, pageSize);
        }

        /// <summary>
        /// The page waits behind the queries sent before it, and is answered by its own reply.
        /// </summary>
        public void SelectEntrustOfTodayByTraderId(Int64 traderId,Int32 nOffset, UInt32 pageSize, SelectFuncPage selectFuncWindow)
        {
            this.selectFuncWindow.Enqueue(selectFuncWindow);
            IPRRequstManager.SharedTraderRequestManager.QueryPageOrder(traderId, nOffset, pageSize);
        }

        /// <summary>
        /// A reply goes to the page that asked for it, otherwise to the main window's order page if
        /// it exists; never to both.
        /// </summary>
        public void HandleSelectEntrustOfTodayByPage(List<TradeClient.NetWork.IPRCommunication.TC_ORDER_QUERY_ANSW.COrder> openList, int total, int offset)
        {

            // Each raw order becomes one EntrustOrderResult. openList must not be null here,
            // unlike in ChangeFromCContract. An empty reply still produces an empty list and is
            // still delivered, so its queue entry is used up.
            List<TradeClient.Model.EntrustOrderResult> resultList =new List<TradeClient.Model.EntrustOrderResult>();

            if (openList.Count > 0)
            {
                foreach (TradeClient.NetWork.IPRCommunication.TC_ORDER_QUERY_ANSW.COrder order in openList)
                {
                    resultList.Add(new TradeClient.Model.EntrustOrderResult(order));
                }
            }

            // A reply that no query waits for goes to the main window.
            SelectFuncPage selectFuncWindow;
            // Each reply removes exactly one entry, which keeps later replies matched to later
            // askers. A null entry queued by the overload without a page takes the main-window
            // path.
            this.selectFuncWindow.TryDequeue(out selectFuncWindow);
            if (selectFuncWindow != null)
            {
                selectFuncWindow.HandleEntrustOrderList(resultList, total,offset);
            }
            else
            {
                // If the main window doesn't exist, the reply is dropped, but its queue entry has
                // already been used.
                if (IPRMainWindow.IsCreatedInstance())
                {
                    IPRMainWindow.SharedInstance.OrderPage.HandleEntrustOrderList(resultList, total,offset);
                }
            }
        }

        /// <summary>
        /// Contract counterpart of the order query. It uses openOrderFuncWindow, which is matched
        /// separately from the order queue, so order and contract replies can interleave without
        /// mixing up their askers.
        /// </summary>
        public void SelectOpenOrderOfTodayByTraderId(Int64 traderId, Int32 nOffset, UInt32 pageSize)
        {
            this.openOrderFuncWindow.Enqueue(null);
            IPRRequstManager.SharedTraderRequestManager.QueryPageContractRecord(traderId, nOffset, pageSize);
        }

        public void SelectOpenOrderOfTodayByTraderId(Int64 traderId, Int32 nOffset, UInt32 pageSize, SelectFuncPage selectFuncWindow)
        {
            this.openOrderFuncWindow.Enqueue(selectFuncWindow);
            IPRRequstManager.SharedTraderRequestManager.QueryPageContractRecord(traderId, nOffset, pageSize);
        }

        /// <summary>
        /// Same routing as the order reply, by the contract queries' own queue: the page that
        /// asked, otherwise the main window.
        /// </summary>
        public void HandleSelectOpenOrderOfTodayByPage(List<TradeClient.NetWork.IPRCommunication.TC_CONTRACT_ANSW.CContract> openList, int total, int offset)
        {
            // The conversion runs before the dequeue, and a null list converts to an empty one, so
            // every reply uses up exactly one queue entry.
            List<Model.OpenOrderResult> resultList = ChangeFromCContract(openList);

            SelectFuncPage selectFuncWindow;
            this.openOrderFuncWindow.TryDequeue(out selectFuncWindow);
            if (selectFuncWindow != null)
            {
                selectFuncWindow.HandleOpenOrderListByPage(resultList, total,offset);
            }
            else
            {
                if (IPRMainWindow.IsCreatedInstance())
                {
                    IPRMainWindow.SharedInstance.OrderPage.HandleOpenOrderListByPage(resultList, total,offset);
                }
            }

        }

        /// <summary>
        /// Copies each contract record field by field into an OpenOrderResult, reformatting the
        /// date, time, brokerage and ware id for display. Null or empty input gives an empty list,
        /// never null.
        /// </summary>
        private List<TradeClient.Model.OpenOrderResult> ChangeFromCContract(List<TradeClient.NetWork.IPRCommunication.TC_CONTRACT_ANSW.CContract> openList)
        {
            List<TradeClient.Model.OpenOrderResult> resultList = new List<TradeClient.Model.OpenOrderResult>();

            if (null != openList && openList.Count > 0)
            {
                foreach (TradeClient.NetWork.IPRCommunication.TC_CONTRACT_ANSW.CContract order in openList)
                {
                    Model.OpenOrderResult orderResult = new Model.OpenOrderResult();
                    orderResult.M_nDate = Utils.IPRUtil.UInt32DateToYYYYMMDDFromUInt32(order.m_nDate);
                    orderResult.M_nContNo = order.m_nContNo;
                    orderResult.M_nOrderDate = order.m_nOrderDate;
                    orderResult.M_nOrderNo = order.m_nOrderNo;
                    orderResult.M_nTrader = order.m_nTrader;
                    orderResult.M_nBorrowFlag = order.m_nBorrowFlag;
                    orderResult.M_nContNum = order.m_nContNum;
                    orderResult.M_nFlatNum = order.m_nFlatNum;
                    orderResult.M_nContPrice = order.m_nContPrice;
                    orderResult.M_nProfitPrice = order.m_nProfitPrice;
                    orderResult.M_nLossPrice = order.m_nLossPrice;
                    orderResult.M_nBailMoney = (UInt32)order.m_nBailMoney;
                    // Brokerage is turned into a string and then into display text, while the
                    // price fields above stay raw numbers.
                    orderResult.M_nBrokerage = TradeClient.Utils.IPRUtil.GetShowPriceString(order.m_nBrokerage.ToString());
                    // The ware id arrives as a character array and becomes a string here, the form
                    // that the data center lookups take.
                    orderResult.M_cWareID = Utils.IPRUtil.StringFromCharArray(order.m_cWareID);
                    orderResult.M_cBuyOrSal = order.m_cBuyOrSal;
                    orderResult.m_cOpenOrFlat = order.m_cOpenOrFlat;
                    orderResult.M_nFlatCount = order.m_nFlatCount;
                    orderResult.M_nTime = TradeClient.Utils.IPRUtil.TimeToHHMMSSssFromUInt32(order.m_nTime);
                    resultList.Add(orderResult);
                }
            }

            return resultList;
        }

        /// <summary>
        /// Registers no asker. The reply reaches the main window's order page, plus any page or
        /// window left waiting by an earlier call.
        /// </summary>
        internal void SelectPositionOrderByTraderId(Int64 traderId)
        {
            IPRRequstManager.SharedTraderRequestManager.QueryPositionRecord(traderId);
        }
        /// <summary>
        /// The models from the last position reply. Each reply rebuilds the list in place on the UI
        /// thread and hands the same list object to every receiver, so they all see the latest
        /// contents.
        /// </summary>
        List<TradeClient.Model.CPositionModel> posiList = new List<Model.CPositionModel>();
        internal void SelectPositionOrderByTraderId(TradeClient.UserInterface.SelectFunction.SelectFuncPage selectFuncPage, Int64 traderId)
        {
            // Only one page can wait. A second call before the reply replaces the first page,
            // which then receives nothing.
            this.SelectFuncPage = selectFuncPage;
            IPRRequstManager.SharedTraderRequestManager.QueryPositionRecord(traderId);
        }

        /// <summary>
        /// Holds one take-goods window, in the same way as the page overload above.
        /// </summary>
        internal void SelectPositionOrderByTraderId(TakeGoodsAppWindow takeGoodsAppWindow, long traderId)
        {
            this.takeGoodsAppWindow = takeGoodsAppWindow;
            IPRRequstManager.SharedTraderRequestManager.QueryPositionRecord(traderId);
        }

        /// <summary>
        /// The page waiting for a position reply; the page waiting for a cancellation reply is
        /// held apart in CancelSelectFuncPage, so either reply clears only its own.
        /// </summary>
        SelectFuncPage SelectFuncPage;
        SelectFuncPage CancelSelectFuncPage;
        /// <summary>
        /// The whole rebuild runs through DRAROVEXHelper.RunOnUIThread, so posiList is changed and
        /// delivered only there.
        /// </summary>
        internal void HandleSelectPositionOrder(List< TC_POSITION_ANSW.CPosition> positionList)
        {
            DRAROVEXHelper.RunOnUIThread(delegate {
                posiList.Clear();
                foreach (TradeClient.NetWork.IPRCommunication.TC_POSITION_ANSW.CPosition order in positionList)
                {
                    TradeClient.Model.CPositionModel posiModel = new Model.CPositionModel(order);

                    // Only positions whose ware has a nonzero market id from the data center are
                    // kept. A position in a ware whose market id is 0 reaches no receiver.
                    if (AppDataCenter.SharedInstance.GetWareMarketIdByWareId(posiModel.M_cWareID) != 0)
                    {
                        posiList.Add(posiModel);
                    }
                }
                // Quotes are attached before any receiver sees the list, so every page receives
                // positions that already carry their ware's current quote.
                UpdateOrderListData();
                // The waiting page and the take-goods window are each served once and cleared. The
                // main window's order page receives every reply.
                if (SelectFuncPage != null)
                {
                    SelectFuncPage.HandlePositionOrderList(posiList);
                    SelectFuncPage = null;
                }

                if (takeGoodsAppWindow != null)
                {
                    takeGoodsAppWindow.HandlePositionOrderList(posiList);
                    takeGoodsAppWindow = null;
                }

                if (IPRMainWindow.IsCreatedInstance())
                {
                    IPRMainWindow.SharedInstance.OrderPage.HandlePositionOrderList(posiList);
                }
             });
          }

        /// <summary>
        /// Gives each held position the data center's current CoreWareModel for its ware. Because
        /// the method is internal, other code can call it to refresh the existing list without a
        /// new query.
        /// </summary>
        internal void UpdateOrderListData()
        {
            if (posiList != null)
            {
                foreach (Model.CPositionModel poistionModel in posiList)
                {
                    CoreWareModel wareModel = AppDataCenter.SharedInstance.GetWareModelWithWareId(poistionModel.M_cWareID);
                    poistionModel.UpdateQuotInfo(wareModel);
                }
            }
        }

        /// <summary>
        /// The flag is stored before the request is sent, because HandleDoOrder reads it when the
        /// answer comes back. It defaults to false.
        /// </summary>
        public void DoOrder(TradeClient.NetWork.IPRCommunication.TC_ORDER_REQ order, bool isPreOrder = false)
        {
            this.isPreOrder = isPreOrder;
            IPRRequstManager.SharedTraderRequestManager.DoOrder(order);
        }

        internal void HandleDoOrder(TradeClient.NetWork.IPRCommunication.TC_ORDER_ANSW answer)
        {
            string title;
            string msg;
            // An order number of 0 means the order was rejected, and m_nRet picks the text. Any
            // code outside 1 to 34 falls to the network-error text. For example, an answer with
            // order number 0 and m_nRet 22 gives the failure title with the trader-funds text. Any
            // nonzero order number counts as success, whatever m_nRet holds.
            if (answer.m_nOrderNo == 0)
            {
                title = "失败";//委托单流水号非法,需要从1开始编号,顺序编号   
                string errorString;
                switch (answer.m_nRet)
                {
                    case 1:
                        errorString = "合约不存在";//合约编号非法,指定合约不存在
                        break;
                    case 2:
                        errorString = "系统暂时不接受委托";
                        break;
                    case 3:
                        errorString = "委托落地失败";//服务错误造成委托无法落地,一般需要联系技术人员
                        break;
                    case 4:
                        errorString = "委托交易员非法";
                        break;
                    case 5:
                        errorString = "原开仓单未找到，无法转让";
                        break;
                    case 6:
                        errorString = "业务类别非法"; //委托业务类别非法:只能為开仓、转让、平仓、撤单4类
                        break;
                    case 7:
                        errorString = "委托类型非法"; //委托类型非法:只能為市价、限价2类
                        break;
                    case 8:
                        errorString = "撤单委托非法,找不到委托单号"; //撤单委托需要指定之前委托单号,如果该单号找不到,则产生判错
                        break;
                    case 9:
                        errorString = "委托数量非法"; //开仓、转让、平仓必须指定委托数量,如果仓位数量不足或者交易员额度不足,则产生判错
                        break;
                    case 10:
                        errorString = "数量不是最小变动单位整数倍";   //所有的合约都有最小数量变动值,如果数量不符合要求,则产生判错
                        break;
                    case 11:
                        errorString = "价格不是最小变动价位整数倍";  //所有的合约都有最小价格变动值,如果价格不符合要求,则产生判错
                        break;
                    case 12:
                        errorString = "价格不在有效价格区间";   //服务端需要保障价格在涨停跌停范围内
                        break;
                    case 13:
                        errorString = "可转让数量不足";   //转让时,委托数量>交易员可转让数量,则产生判错
                        break;
                    case 14:
                        errorString = "转让方向错误";  //转让时,需要提供原开仓单的方向,该方向必须和当前委托方向相反才能转让成功,反之则产生判错
                        break;
                    case 15:
                        errorString = "委托单已完全成交，无法撤单";  //撤单时,如果原委托单已经是完全成交状态,则产生判错
                        break;
                    case 16:
                        errorString = "止盈价格无效";
                        break;
                    case 17:
                        errorString = "止损价格无效";
                        break;
                    case 18:
                        errorString = "原始委托单无效，无法编辑";
                        break;
                    case 19:
                        errorString = "止损止盈单不能下市价单";
                        break;
                    case 20:
                        errorString = "交易权限禁止";
                        break;
                    case 21:
                        errorString = "交易商品权限禁止";
                        break;
                    case 22:
                        errorString = "交易员资金不足";
                        break;
                    case 23:
                        errorString = "委托单已平仓，无法编辑止损止盈";
                        break;
                    case 24:
                        errorString = "系统禁止开仓";
                        break;
                    case 25:
                        errorString = "系统禁止平仓";
                        break;
                    case 26:
                        errorString = "系统禁止开仓止损";
                        break;
                    case 27:
                        errorString = "系统禁止平仓止损";
                        break;
                    case 28:
                        errorString = "委托单已过期";
                        break;
                    case 29:
                        errorString = "超出交易员最大持仓限制";
                        break;
                    case 30:
                        errorString = "超出商品最大持仓限制";
                        break;
                    case 31:
                        errorString = "商品不可交易";
                        break;
                    case 32:
                        errorString = "超出商品借票数量限制";
                        break;
                    case 33:
                        errorString = "持仓不为0，不能借票";
                        break;
                    case 34:
                        errorString = "委托价格非法";
                        break;
                    default:
                        errorString = "网络错误";   ////以上条件判断之后还有其他问题,服务端则产生网络故障或者未知故障判错
                        break;
                }
                msg = errorString;
            }
            else
            {
                title = "成功";
                msg = "订单号：" + answer.m_nOrderNo;
            }
            // Without the main window, the result is worked out but never shown.
            if (IPRMainWindow.IsCreatedInstance())
            {
                if (!isPreOrder)
                {
                    IPRMainWindow.SharedInstance.OrderPage.ShowsOrderResultMessage(title, msg);
                }
                else {
                    // A pre-order gets a success flag and the message instead of the result
                    // dialog. The flag is true exactly when an order number came back.
                    IPRMainWindow.SharedInstance.OrderPage.HandlerPreOrder(answer.m_nOrderNo == 0  ?  false :  true, msg);
                }
            }
        }
        #region 撤单查询
        /// <summary>
        /// No page waits for this query, so the reply goes only to the main window's order page,
        /// plus any page still waiting from an earlier call.
        /// </summary>
        internal void SelectCancelOrderByTraderId(Int64 traderId)
        {
            IPRRequstManager.SharedTraderRequestManager.QueryCancelRecord(traderId);
        }
        /// <summary>
        /// A second call before the reply replaces the earlier page.
        /// </summary>
        internal void SelectCancelOrderByTraderId(SelectFuncPage SelectFuncPage,Int64 traderId)
        {
            this.CancelSelectFuncPage = SelectFuncPage;
            IPRRequstManager.SharedTraderRequestManager.QueryCancelRecord(traderId);
        }

        /// <summary>
        /// Unlike the position handler, this runs on the calling thread and keeps every record
        /// without filtering. The list is cleared and refilled in place, so a receiver still
        /// holding it from an earlier reply sees the new contents.
        /// </summary>
        internal void HandleSelectCancelOrder(List<TradeClient.NetWork.IPRCommunication.OM_CANCELLATION_QUERY_ANSW.COrder> cancelList)
        {
            cancelOrderList.Clear();
            foreach (TradeClient.NetWork.IPRCommunication.OM_CANCELLATION_QUERY_ANSW.COrder cancel in cancelList)
            {
                cancelOrderList.Add(new CancelOrderModel(cancel));
            }

            if (CancelSelectFuncPage != null)
            {
                CancelSelectFuncPage.HandleCancelOrderList(cancelOrderList);
                CancelSelectFuncPage = null;
            }

            if (IPRMainWindow.IsCreatedInstance())
            {
                IPRMainWindow.SharedInstance.OrderPage.HandleCancelOrderList(cancelOrderList);
            }
        }

        /// <summary>
        /// The same list object is reused for every cancellation reply rather than replaced.
        /// </summary>
        List<TradeClient.Model.CancelOrderModel> cancelOrderList = new List<Model.CancelOrderModel>();

        #endregion


    
    }
}
