using TradeClient.DataCenter;
using TradeClient.Utils;
using COrder = TradeClient.NetWork.IPRCommunication.TC_ORDER_QUERY_ANSW.COrder;

namespace TradeClient.Model
{
    /// <summary>
    /// 当日委托: one row of today's orders. The raw numbers are kept for a cancel request, which copies date,
    /// serial number, ware, price, open/flat flag and the open quantity (M_nQuotity - M_nContNum).
    /// </summary>
    public class EntrustOrderResult
    {
        public EntrustOrderResult(COrder order)
        {
            m_nDate = order.m_nDate;
            M_nSerialNo = order.m_nSerialNo;
            M_cWareID = IPRUtil.StringFromCharArray(order.m_cWareID);
            M_cWareName = AppDataCenter.SharedInstance.GetWareNameByWareId(M_cWareID);
            M_nPrice = order.m_nPrice;
            M_nQuotity = order.m_nQuotity;
            M_nContNum = order.m_nContNum;
            M_nTime = IPRUtil.TimeToHHMMSSssFromUInt32(order.m_nTime);
            M_nBailMoney = IPRUtil.GetShowPriceString(order.m_nBailMoney.ToString());   // 定金
            M_nBrokerage = IPRUtil.GetShowPriceString(order.m_nBrokerage.ToString());   // 手续费
            m_cBuyOrSal = order.m_cBuyOrSal;
            m_cOpenOrFlat = order.m_cOpenOrFlat;
        }

        public uint m_nDate { get; set; }               // 委托日期

        public string M_nDate_Display
        {
            get { return IPRUtil.UInt32DateToYYYYMMDDFromUInt32(m_nDate); }
        }

        public uint M_nSerialNo { get; set; }           // 委托序号
        public string M_cWareID { get; set; }           // 品种代码
        public string M_cWareName { get; set; }
        public uint M_nPrice { get; set; }              // 价格

        public string M_nPrice_Display
        {
            get { return IPRUtil.GetShowPriceString(M_nPrice.ToString()); }
        }

        public uint M_nQuotity { get; set; }            // 委托数量
        public uint M_nContNum { get; set; }            // 成交数量
        public string M_nTime { get; set; }             // 委托时间
        public string M_nBailMoney { get; set; }
        public string M_nBrokerage { get; set; }

        /// <summary>
        /// B buy, S sell, C cancel; any other value shows "-".
        /// </summary>
        public char m_cBuyOrSal { get; set; }

        public string M_cBuyOrSal_Display
        {
            get
            {
                if (m_cBuyOrSal == 'B') return "买";
                else if (m_cBuyOrSal == 'S') return "卖";
                else if (m_cBuyOrSal == 'C') return "撤";
                return "-";
            }
        }

        /// <summary>
        /// A for offer and B for transfer; any other value shows "-".
        /// </summary>
        public char m_cOpenOrFlat { get; set; }

        public string M_cOpenOrFlat_Display
        {
            get
            {
                if (m_cOpenOrFlat == 'A') return "邀约";
                else if (m_cOpenOrFlat == 'B') return "转让";
                return "-";
            }
        }
    }
}
