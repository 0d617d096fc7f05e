/*
 * Describes one order or contract row for display. Raw integer prices are turned into text by
 * IPRUtil.GetShowPriceString with its default scale, and B/S/C and A/B flag characters map to
 * Chinese labels. The ware name is looked up in AppDataCenter.SharedInstance on each read. Only
 * M_nBrokerage calls the inherited OnChangedProperties when it is set; the other properties are
 * plain auto-properties.
 */
using System;
using TradeClient.Utils;
using TradeClient.DataCenter;

namespace TradeClient.Model
{
    public class OpenOrderResult : NotifyProperty
    {
        /// <summary>
        /// 成交日期
        /// </summary>
        public string M_nDate { get; set; }

        /// <summary>
        /// 合同号
        /// </summary>
        public uint M_nContNo { get; set; }

        /// <summary>
        /// 申请日期
        /// </summary>
        public uint M_nOrderDate { get; set; }

        /// <summary>
        /// 委托单号
        /// </summary>
        public uint M_nOrderNo { get; set; }

        /// <summary>
        /// 交易商ID
        /// </summary>
        public Int64 M_nTrader { get; set; }

        /// <summary>
        /// 委托合约量
        /// </summary>
        public uint M_nContNum { get; set; }

        /// <summary>
        /// 委托平仓量
        /// </summary>
        public uint M_nFlatNum { get; set; }


        /// <summary>
        /// 成交价
        /// </summary>
        public int M_nContPrice { get; set; }

        public string M_nContPrice_Display
        {
            get
            {
                return IPRUtil.GetShowPriceString(this.M_nContPrice.ToString());
            }
        }

        /// <summary>
        /// 止盈价
        /// </summary>
        public int M_nProfitPrice { get; set; }

        /// <summary>
        /// 止损价
        /// </summary>
        public int M_nLossPrice { get; set; }

        /// <summary>
        /// 保证金
        /// </summary>
        public uint M_nBailMoney { get; set; }

        /// <summary>
        /// The fee starts as "--", so it shows a placeholder until a value is assigned.
        /// </summary>
        private string m_nBrokerage = "--";
        /// <summary>
        /// 手续费
        /// </summary>
        public string M_nBrokerage
        {
            get { return m_nBrokerage; }
            // This is the only setter in the class that raises a change notification, passing the
            // property name.
            set { this.m_nBrokerage = value; OnChangedProperties("M_nBrokerage"); }
        }

        /// <summary>
        /// 收藏品代码
        /// </summary>
        public string M_cWareID { get; set; }

        /// <summary>
        /// 买卖方向B(买)，S(卖)
        /// </summary>
        public char M_cBuyOrSal { get; set; }

        public string M_cBuyOrSal_Display
        {
            get
            {
                // 'C' is also mapped to "撤", although the summary lists only B and S. Any other
                // character gives "-".
                if (this.M_cBuyOrSal == 'B')
                {
                    return "买";
                }
                else if (this.M_cBuyOrSal == 'S')
                {
                    return "卖";
                }
                else if (this.M_cBuyOrSal == 'C')
                {
                    return "撤";
                }
                return "-";
            }
        }

        /// <summary>
        /// 邀约或转让标志（A-邀约，B-转让）
        /// </summary>
        public char m_cOpenOrFlat { get; set; }

        public string m_cOpenOrFlat_Display
        {
            get
            {
                if (this.m_cOpenOrFlat == 'A')
                {
                    return "邀约";
                }
                else if (this.m_cOpenOrFlat == 'B')
                {
                    return "转让";
                }
                return "-";
            }
        }

        /// <summary>
        /// 平仓方式
        /// </summary>
        public ushort M_nFlatCount { get; set; }

        /// <summary>
        /// 委托时间
        /// </summary>
        public string M_nTime { get; set; }

        public string M_cWareName
        {
            get
            {
                // There is no empty check on M_cWareID here, so whatever the lookup returns for a
                // null or empty id is passed through.
                return AppDataCenter.SharedInstance.GetWareNameByWareId(this.M_cWareID);
            }
        }

        public Int64 M_nAmount
        {
            get
            {
                // Multiplying a uint by an int promotes both operands to long, so the product
                // cannot overflow. For example, 3 × 1250 gives 3750 before scaling, and a negative
                // price gives a negative amount.
                return this.M_nContNum * this.M_nContPrice;
            }
        }

        public string M_nAmount_Display
        {
            get
            {
                return IPRUtil.GetShowPriceString(this.M_nAmount.ToString());
            }
        }

        /// <summary>
        /// 系统借票标记（0-普通票，1-系统借票）
        /// </summary>
        public uint M_nBorrowFlag { get; set; }

        public string M_nBorrowFlag_Display
        {
            get
            {
                // Only 0 and 1 have labels, and any other flag gives an empty string.
                if (this.M_nBorrowFlag == 0)
                {
                    return "普通票";
                }
                else if (this.M_nBorrowFlag == 1)
                {
                    return "系统借票";
                }
                return "";
            }
        }
    }
}
