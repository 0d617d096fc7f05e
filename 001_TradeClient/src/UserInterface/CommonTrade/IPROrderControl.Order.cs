using TradeClient.NetWork.IPRCommunication;
using TradeClient.Utils;

namespace TradeClient.UserInterface.CommonTrade
{
    /// <summary>
    /// The order request of the order control, filled from the values its form holds.
    /// </summary>
    public partial class IPROrderControl
    {
        /// <summary>
        /// 下单类型枚举
        /// </summary>
        public enum DoOrderType
        {
            EntrustBuy=1,//委托买入
            EntrustSale=2,//委托卖出
            MarketBuy=3,//市价买入
            MarketSale=4,//市价卖出
            PreOrder=5,
        }

        /// <summary>
        /// Fills the request for an order of the given type: the price as typed (or the first
        /// offer or bid of a market order) in thousandths, the quantity in lots as typed.
        /// </summary>
        internal static void SetOrderValues(ref TC_ORDER_REQ order, DoOrderType type, long traderId, string wareId, string price, string quantity)
        {
            order.m_nTraderID = traderId;
            // The ware id goes into a fixed 12-character field of the request.
            order.m_cWare = IPRUtil.CopyToCharArray(wareId, 0, 12);
            order.m_cOpenOrFlat = 'A';//默认先开仓
            switch (type)
            {
                case DoOrderType.EntrustBuy:
                    order.m_cBuyOrSal = 'B';
                    // Order type 0 is used for limit orders and pre-orders, 1 for market orders.
                    order.m_nOrderType = 0;
                    break;
                case DoOrderType.EntrustSale:
                    order.m_cBuyOrSal = 'S';
                    order.m_nOrderType = 0;
                    break;
                case DoOrderType.MarketBuy:
                    order.m_cBuyOrSal = 'B';
                    order.m_nOrderType = 1;
                    break;
                case DoOrderType.MarketSale:
                    order.m_cBuyOrSal = 'S';
                    order.m_nOrderType = 1;
                    break;
                case DoOrderType.PreOrder:
                    // Only the order type is set for pre-orders. Price, side and quantity are
                    // filled in by PreOrderBuyButtonClick or PreOrderSaleButtonClick after this.
                    order.m_nOrderType = 0;
                    return;
            }
            order.m_nPrice = IPRUtil.GetPriceFormValue(price);
            order.m_nQuotity = IPRUtil.GetAmountFormValue(quantity);
        }
    }
}
