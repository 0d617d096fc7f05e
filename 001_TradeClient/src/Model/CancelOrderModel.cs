/*
 * Turns one raw cancellation-query order record into display-ready text for a list row. The
 * constructor reads the record once: the date and time go through IPRUtil converters, and prices
 * and money go through IPRUtil.GetShowPriceString. Volumes stay plain integers, and the ware name
 * is looked up from AppDataCenter by the ware ID. The direction and open/flat flags are kept as
 * chars and mapped to Chinese labels on each read of the two _Display properties.
 */
using TradeClient.DataCenter;
using TradeClient.NetWork;
using IPRCommunication = TradeClient.NetWork.IPRCommunication;
using TradeClient.Utils;

namespace TradeClient.Model
{
    /// <summary>
    /// 报撤单类
    /// </summary>
    public class CancelOrderModel
    {
        /// <summary>
        /// Keeps the source record the strings were made from.
        /// </summary>
        private IPRCommunication.OM_CANCELLATION_QUERY_ANSW.COrder order;
        public string M_nDate { get; set; }          // 委托日期
        public string M_nSerialNo { get; set; }      // 委托序号 
        public string M_cWareID { get; set; }   // 品种代码
        public string M_nTrader { get; set; }   // 交易员 
        public string M_nUser { get; set; }   // 用户 
        public string M_nPrice { get; set; }           // 价格 
        public string M_nProfitPrice { get; set; } // 止盈价 
        public string M_nLossPrice { get; set; }  // 止损价 
        public string M_nQuotity { get; set; }              // 部份成交量 
        public string M_nContNum { get; set; }              // 未成交量 
        public string M_nTime { get; set; }     // 申报时间 
        public string M_nBrokerage { get; set; }   // 手续费  
        public string M_nBailMoney { get; set; }   // 定金
        public string M_nRemainder { get; set; }   // 及时余额
        public string M_nNetAssets { get; set; }   // 净资产
        public string M_cBuyOrSal { get; set; } // 买卖
        public char m_cBuyOrSal;
        /// <summary>
        /// Maps the stored char: 'B' gives 买, 'S' gives 卖, 'C' gives 撤, and any other value,
        /// including the default '\0', gives "-".
        /// </summary>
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
        public string M_cOpenOrFlat { get; set; }  //开平
        public char m_cOpenOrFlat { get; set; }
        /// <summary>
        /// 'A' gives 邀约 and 'B' gives 转让; anything else, such as an unset '\0', shows "-".
        /// </summary>
        public string M_cOpenOrFlat_Display
        {
            get
            {
                if (m_cOpenOrFlat == 'A') return "邀约";
                else if (m_cOpenOrFlat == 'B') return "转让";
                return "-";
            }
        }
        public string M_nOrderType { get; set; }   // 0 - 限价单  1 - 市价单,2-意向单
        public string M_nCancelNum { get; set; }   // 已撤笔数
        public string m_nCancelDate { get; set; }    // 撤单日期
        public string M_nCancelSerialNo { get; set; }     // 撤单序号

        public string M_cWareName { get; set; }
        public CancelOrderModel(IPRCommunication.OM_CANCELLATION_QUERY_ANSW.COrder corder) 
        {
            order = corder;
            M_nDate = IPRUtil.UInt32DateToYYYYMMDDFromUInt32(corder.m_nDate);
            // Left-pads the serial number to six digits, so 42 becomes "000042"; longer numbers
            // are not cut.
            M_nSerialNo = corder.m_nSerialNo.ToString("D6");
            M_cWareID = IPRUtil.StringFromCharArray(corder.m_cWareID);
            // The name is read from AppDataCenter at construction time, so a ware added or renamed
            // later is not reflected in this object.
            M_cWareName = AppDataCenter.SharedInstance.GetWareNameByWareId(M_cWareID);
            // Each price is passed as the raw integer's decimal text and formatted by
            // GetShowPriceString.
            M_nPrice = IPRUtil.GetShowPriceString(corder.m_nPrice.ToString());
            M_nLossPrice = IPRUtil.GetShowPriceString(corder.m_nLossPrice.ToString());
            M_nProfitPrice = IPRUtil.GetShowPriceString(corder.m_nProfitPrice.ToString());
            M_nQuotity = corder.m_nQuotity.ToString();
            M_nContNum = corder.m_nContNum.ToString();  // 未成交量   
            M_nDate = IPRUtil.UInt32DateToYYYYMMDDFromUInt32(corder.m_nDate);  // 申报日期  
            M_nTime = IPRUtil.TimeToHHMMSSssFromUInt32((uint)corder.m_nTime);
            m_cBuyOrSal = corder.m_cBuyOrSal;    // 买卖
            M_nBailMoney = IPRUtil.GetShowPriceString(corder.m_nBailMoney.ToString());   // 定金 
            M_nBrokerage = IPRUtil.GetShowPriceString(corder.m_nBrokerage.ToString());  // 手续费 
            m_cOpenOrFlat = corder.m_cOpenOrFlat;  // 开平标志 
        }
    }
}
