/*
 * Holds one row of subscription data, fund-flow data, trade data and issue data, and inherits the
 * reply status fields of ResultStatus. Raw values arrive through the DataMember properties as
 * integers or unscaled strings. Read-only display properties turn them into text: dates go through
 * IPRUtil.StringTimeYYYYMMDDFromUint, and money goes through IPRUtil.GetShowPriceString with a
 * scale argument of 1000 or IPRConfig.WARE_PRICE_HAND. Codes map to Chinese labels through switch
 * statements or if chains. Activity names and ware names are looked up in the shared
 * AppDataCenter.SharedInstance on every read, so they reflect whatever that shared data holds at
 * that moment.
 */
using System;
using System.Runtime.Serialization;
using TradeClient.Utils;
using TradeClient.DataCenter;

namespace TradeClient.Model
{
    [Serializable, DataContract]
    public class OnlineBuyInitWare : ResultStatus
    {
        /// <summary>
        /// 编号
        /// </summary>
        [DataMember]
        public int Id { get; set; }

        /// <summary>
        /// 活动ID
        /// </summary>
        [DataMember]
        public int Activityid { get; set; }

        /// <summary>
        /// 正常申购活动1，换签申购活动2，优先申购活动3，换签优先活动4
        /// </summary>
        public string Activityid_Display
        {
            // An Activityid of 0 returns the default label at once, without touching the shared
            // list. Any other id is searched in ActivityList, and its ActiveName is returned. For
            // example, Activityid 3 with no activity whose Id is 3 falls through and also returns
            // "正常".
            get
            {
                if (Activityid == 0)
                {
                    return "正常";
                }
                else
                {
                    // ActivityList can be null before it has been loaded; in that case the search
                    // is skipped and the default label is used.
                    if (AppDataCenter.SharedInstance.ActivityList != null)
                    {
                        // The scan is linear and returns on the first match, so if two activities
                        // share an Id, the earlier one in the list wins.
                        foreach (ActivityInfo activity in AppDataCenter.SharedInstance.ActivityList)
                        {
                            if (activity.Id == Activityid)
                            {
                                return activity.ActiveName;
                            }
                        }
                    }
                    return "正常";
                }
            }
        }

        /// <summary>
        /// 交易商ID
        /// </summary>
        [DataMember]
        public Int64 Traderid { get; set; }

        /// <summary>
        /// 藏品代码
        /// </summary>
        [DataMember]
        public string Ware_id { get; set; }

        /// <summary>
        /// 藏品名称
        /// </summary>
        [DataMember]
        public string Ware_name { get; set; }

        /// <summary>
        /// The name comes from the shared data center using Ware_id, not from the serialized
        /// Ware_name. A null or empty Ware_id gives an empty string.
        /// </summary>
        public string WareName
        {
            get
            {
                if (!string.IsNullOrEmpty(Ware_id))
                {
                    return AppDataCenter.SharedInstance.GetWareNameByWareId(Ware_id);
                }
                return "";
            }
        }

        /// <summary>
        /// 藏品代码
        /// </summary>
        [DataMember]
        public string M_cWareID { get; set; }

        /// <summary>
        /// Uses the same lookup keyed by M_cWareID, but an empty code yields "合计", so a row without
        /// a ware code displays as a totals row.
        /// </summary>
        public string WareName2
        {
            get
            {
                if (!string.IsNullOrEmpty(M_cWareID))
                {
                    return AppDataCenter.SharedInstance.GetWareNameByWareId(M_cWareID);
                }
                return "合计";
            }
        }

        /// <summary>
        /// The setter stores the raw string, but the getter returns GetShowPriceString(raw, 1000),
        /// so reading the property back may not give the assigned value. Because DataMember sits on
        /// the property, serialization writes the formatted getter value, not the raw field.
        /// </summary>
        private string m_nBalance;
        /// <summary>
        /// 当日余额
        /// </summary>
        [DataMember]
        public string M_nBalance
        {
            get { return IPRUtil.GetShowPriceString(m_nBalance, 1000); }
            set { this.m_nBalance = value; }
        }

        /// <summary>
        /// This follows the same pattern as M_nBalance: the raw value is stored and formatted text
        /// at scale 1000 is returned on read.
        /// </summary>
        private string m_nCredit;
        /// <summary>
        /// 上日余额
        /// </summary>
        [DataMember]
        public string M_nCredit
        {
            get { return IPRUtil.GetShowPriceString(m_nCredit, 1000); }
            set { m_nCredit = value; }
        }

        private string m_nRemain;
        /// <summary>
        /// 上浮亏 浮动盈亏
        /// </summary>
        [DataMember]
        public string M_nRemain
        {
            get { return IPRUtil.GetShowPriceString(m_nRemain, 1000); }
            set { m_nRemain = value; }
        }

        private string m_nInMoney;
        /// <summary>
        /// 入金
        /// </summary>
        [DataMember]
        public string M_nInMoney
        {
            get { return IPRUtil.GetShowPriceString(m_nInMoney, 1000); }
            set { m_nInMoney = value; }
        }

        private string m_nOutMoney;
        /// <summary>
        /// 出金
        /// </summary>
        [DataMember]
        public string M_nOutMoney
        {
            get { return IPRUtil.GetShowPriceString(m_nOutMoney, 1000); }
            set { m_nOutMoney = value; }
        }

        private string m_nBailMoney;
        /// <summary>
        /// 保证金
        /// </summary>
        [DataMember]
        public string M_nBailMoney
        {
            get { return IPRUtil.GetShowPriceString(m_nBailMoney, 1000); }
            set { m_nBailMoney = value; }
        }

        /// <summary>
        /// Closed-position profit and loss also uses scale 1000, like the other money fields in
        /// this block.
        /// </summary>
        private string m_nProfitLoss;
        /// <summary>
        /// 平仓盈亏
        /// </summary>
        [DataMember]
        public string M_nProfitLoss
        {
            get { return IPRUtil.GetShowPriceString(m_nProfitLoss, 1000); }
            set { m_nProfitLoss = value; }
        }

        /// <summary>
        /// 合同编号
        /// </summary>
        [DataMember]
        public uint M_nContNo { get; set; }

        /// <summary>
        /// 成交日期
        /// </summary>
        [DataMember]
        public uint M_nDate { get; set; }

        /// <summary>
        /// Unlike the other date displays, there is no zero guard here, so a zero M_nDate is passed
        /// straight to the formatter.
        /// </summary>
        public string M_nDate_Display
        {
            get { return IPRUtil.StringTimeYYYYMMDDFromUint(M_nDate); }
        }

        /// <summary>
        /// 成交时间
        /// </summary>
        [DataMember]
        public uint M_nTime { get; set; }

        public string M_nContDateTime_Display
        {
            get
            {
                // M_nTime is unsigned and never negative, so only M_nDate > 0 decides the branch.
                // A zero date gives an empty string.
                if (M_nDate > 0 && M_nTime >= 0)
                {
                    return IPRUtil.StringTimeYYYYMMDDFromUint(M_nDate) + " " + IPRUtil.StringTimeHHMMSSFromUint(M_nTime);
                }
                return "";
            }
        }

        /// <summary>
        /// B-买，S-卖，C-撤
        /// </summary>
        [DataMember]
        public string M_cBuyOrSal { get; set; }

        public string M_cBuyOrSal_Display
        {
            get
            {
                // The literal is the receiver, so a null M_cBuyOrSal does not throw. Matching is
                // exact and case-sensitive, and any other value gives an empty string.
                if ("B".Equals(M_cBuyOrSal))
                {
                    return "买";
                }
                else if ("S".Equals(M_cBuyOrSal))
                {
                    return "卖";
                }
                else if ("C".Equals(M_cBuyOrSal))
                {
                    return "撤";
                }
                return "";
            }
        }

        /// <summary>
        /// 成交量
        /// </summary>
        [DataMember]
        public uint M_nContNum { get; set; }

        /// <summary>
        /// The trade price is scaled with IPRConfig.WARE_PRICE_HAND, whereas the money fields use
        /// 1000.
        /// </summary>
        private string m_nContPrice;
        /// <summary>
        /// 成交价
        /// </summary>
        [DataMember]
        public string M_nContPrice
        {
            get
            {
                return IPRUtil.GetShowPriceString(this.m_nContPrice, IPRConfig.WARE_PRICE_HAND);
            }
            set { this.m_nContPrice = value; }
        }

        /// <summary>
        /// This flag chooses how M_nDealMoney is produced: it is computed from quantity and price
        /// when false, and taken from the stored m_nDealMoney when true.
        /// </summary>
        public bool isStatistic = false;

        public string m_nAmount;

        private string m_nDealMoney;

        /// <summary>
        /// This property has no DataMember, so it is not part of the data contract and is only
        /// derived on read.
        /// </summary>
        public string M_nDealMoney
        {
            get
            {
                if (!isStatistic)
                {
                    // Multiplies the quantity by the already formatted price parsed back to
                    // double, then formats to two decimals; for example, 5 units at "12.50" give
                    // "62.50". double.Parse uses the current culture and throws if M_nContPrice
                    // does not yield a number.
                    return (double.Parse(this.M_nContNum.ToString()) * double.Parse(this.M_nContPrice)).ToString("0.00");
                }
                return IPRUtil.GetShowPriceString(this.m_nDealMoney, 1000);
            }
            // The stored value is only read when isStatistic is true.
            set { this.m_nDealMoney = value; }
        }

        /// <summary>
        /// Despite sharing the name pattern of the trade fields, this fee is scaled at 1000, like
        /// the other money fields.
        /// </summary>
        private string m_nBrokerage;
        /// <summary>
        /// 提货手续费
        /// </summary>
        [DataMember]
        public string M_nBrokerage
        {
            get
            {
                return IPRUtil.GetShowPriceString(m_nBrokerage, 1000);
            }
            set { this.m_nBrokerage = value; }
        }

        /// <summary>
        /// 申购流水号
        /// </summary>
        [DataMember]
        public uint M_nSerialNo { get; set; }

        public string M_nDateTime_Display
        {
            get
            {
                // With no date the result is "--". With a date but M_nTime equal to 0, the result
                // is the date followed by a trailing space and no time.
                return M_nDate > 0 ? "" + IPRUtil.StringTimeYYYYMMDDFromUint(M_nDate) + " " + (M_nTime > 0 ? IPRUtil.StringTimeHHMMSSFromUint(M_nTime) : "") : "--";
            }
        }

        /// <summary>
        /// 资金变化类型
        /// </summary>
        [DataMember]
        public ushort M_nMoneyType { get; set; }

        public string M_nMoneyType_Display
        {
            get
            {
                // "--" stays as the result for any code outside 0–22, because the switch has no
                // default.
                string str = "--";

                switch (this.M_nMoneyType)
                {
                    case 0:
                        str = "开仓手续费";
                        break;
                    case 1:
                        str = "交易(盈亏)";
                        break;
                    case 2:
                        str = "入金";
                        break;
                    case 3:
                        str = "出金";
                        break;
                    case 4:
                        str = "结算盈亏";
                        break;
                    case 5:
                        str = "预付款";
                        break;
                    case 6:
                        str = "冻结预付款";
                        break;
                    case 7:
                        str = "临时手续费";
                        break;
                    case 8:
                        str = "仓储费";
                        break;
                    case 9:
                        str = "平仓手续费";
                        break;
                    case 10:
                        str = "抛单盈亏";
                        break;
                    case 11:
                        str = "点差资金调拨";
                        break;
                    case 12:
                        str = "资金调整";
                        break;
                    case 13:
                        str = "穿仓调整";
                        break;
                    case 14:
                        str = "申购冻结保证金";
                        break;
                    case 15:
                        str = "申购冻结手续费";
                        break;
                    case 16:
                        str = "申购手续费";
                        break;
                    case 17:
                        str = "申购资金";
                        break;
                    case 18:
                        str = "转让手续费";
                        break;
                    case 19:
                        str = "转让资金";
                        break;
                    case 20:
                        str = "提货手续费";
                        break;
                    case 21:
                        str = "提货资金";
                        break;
                    case 22:
                        str = "提货仓储费";
                        break;
                }
                return str;
            }
        }

        /// <summary>
        /// The raw value is public and starts as "0", so an unassigned M_nMoney formats "0" rather
        /// than a null.
        /// </summary>
        public string m_nMoney = "0";
        /// <summary>
        /// 操作资金
        /// </summary>
        [DataMember]
        public string M_nMoney
        {
            get
            {
                return IPRUtil.GetShowPriceString(m_nMoney, 1000);
            }
            set
            {
                m_nMoney = value;
            }
        }

        /// <summary>
        /// Like m_nMoney, this starts at "0", so the formatter never receives null unless null is
        /// assigned.
        /// </summary>
        public string m_nChangedMoney = "0";
        /// <summary>
        /// 操作后实时资金
        /// </summary>
        [DataMember]
        public string M_nChangedMoney
        {
            get
            {
                return IPRUtil.GetShowPriceString(m_nChangedMoney, 1000);
            }
            set
            {
                m_nChangedMoney = value;
            }
        }

        /// <summary>
        /// 用于标注是否是调整作废， 资金回滚，调帐穿仓，人工强平，穿仓调整，如果没有则不标出来
        /// </summary>
        [DataMember]
        public int M_nRemark { get; set; }

        public string M_nRemark_Display
        {
            get
            {
                // Code 0 and any unlisted code give an empty string, so only marked adjustments
                // show a label.
                switch (this.M_nRemark)
                {
                    case 0:
                        return "";
                    case 1:
                        return "调整作废";
                    case 2:
                        return "资金回滚";
                    case 3:
                        return "调帐后强平";
                    case 4:
                        return "人工强平";
                    case 5:
                        return "穿仓调整";
                    default:
                        return "";
                }
            }
        }

        /// <summary>
        /// 买入初始化数量
        /// </summary>
        [DataMember]
        public Int64 Contnum { get; set; }

        /// <summary>
        /// 冻结数量
        /// </summary>
        [DataMember]
        public Int64 Frozen { get; set; }

        /// <summary>
        /// 创建时间
        /// </summary>
        [DataMember]
        public Int32 CDate { get; set; }

        public string CDate_Display
        {
            get
            {
                // The Int32 value is cast to uint only after the > 0 check, so a negative value
                // never reaches the formatter.
                if (CDate > 0)
                {
                    return IPRUtil.StringTimeYYYYMMDDFromUint((uint)CDate);
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// 申购单位
        /// </summary>
        [DataMember]
        public int Warenum { get; set; }

        /// <summary>
        /// 申购价
        /// </summary>
        [DataMember]
        public int Issueprice { get; set; }

        public string Issueprice_Display
        {
            get
            {
                // The integer price is turned into a string and scaled with WARE_PRICE_HAND,
                // matching the trade price display.
                return IPRUtil.GetShowPriceString(this.Issueprice.ToString(), IPRConfig.WARE_PRICE_HAND);
            }
        }

        /// <summary>
        /// Works out the money for the subscribed units, leaving out donated units: for each full
        /// Base units, Donate units are free.
        /// </summary>
        public string BuyInitWareOfMoney
        {
            get
            {
                int count;
                // Base must be positive to divide by it; when Base is 0 or negative, every unit is
                // charged.
                if (Base > 0)
                {
                    // Uses integer division, so only complete blocks earn a donation. For example,
                    // Warenum 25, Base 10 and Donate 1 give 25 / 10 = 2, so count = 25 − 2 = 23,
                    // which is then multiplied by Issueprice.
                    count = Warenum - Warenum / Base * Donate;
                }
                else
                {
                    count = Warenum;
                }
                // count × Issueprice is multiplied as long, so large quantities or prices do not
                // overflow before scaling.
                return IPRUtil.GetShowPriceString(((long)count * Issueprice).ToString(), 1000);
            }
        }

        /// <summary>
        /// 申购单价
        /// </summary>
        [DataMember]
        public int Base { get; set; }

        /// <summary>
        /// 赠品数量
        /// </summary>
        [DataMember]
        public int Donate { get; set; }

        /// <summary>
        /// 开始申购时间
        /// </summary>
        [DataMember]
        public int Initdate { get; set; }

        public string Initdate_Display
        {
            get
            {
                // Unlike the other date displays, a missing start date shows the placeholder
                // "0000-00-00" rather than an empty string.
                if (Initdate > 0)
                {
                    return IPRUtil.StringTimeYYYYMMDDFromUint((uint)Initdate);
                }
                else
                {
                    return "0000-00-00";
                }
            }
        }

        /// <summary>
        /// 申购冻结资金
        /// </summary>
        [DataMember]
        public int Lockcount { get; set; }

        /// <summary>
        /// 已解冻数量
        /// </summary>
        [DataMember]
        public int Locked { get; set; }

        /// <summary>
        /// 线上申购
        /// </summary>
        [DataMember]
        public int Online { get; set; }

        public string Online_Display
        {
            get
            {
                // Only 0 means offline, and any other value counts as online.
                if (Online == 0)
                {
                    return "线下申购";
                }
                else
                {
                    return "线上申购";
                }
            }
        }

        /// <summary>
        /// 持仓类型
        /// </summary>
        [DataMember]
        public int Cont_type { get; set; }

        /// <summary>
        /// 特殊密码
        /// </summary>
        [DataMember]
        public string Nickpwd { get; set; }

        /// <summary>
        /// 总发行量
        /// </summary>
        [DataMember]
        public int Saletotal { get; set; }

        /// <summary>
        /// 已申购量
        /// </summary>
        [DataMember]
        public int Salednum { get; set; }

        /// <summary>
        /// 剩余数量
        /// </summary>
        [DataMember]
        public int Iponum { get; set; }

        /// <summary>
        /// 上市首价
        /// </summary>
        [DataMember]
        public int First_day_price { get; set; }

        public string First_day_price_Display
        {
            get
            {
                // The first listing price is scaled with WARE_PRICE_HAND, the same as the issue
                // price.
                return IPRUtil.GetShowPriceString(this.First_day_price.ToString(), IPRConfig.WARE_PRICE_HAND);
            }
        }

        /// <summary>
        /// 发售期限
        /// </summary>
        [DataMember]
        public int BeginDate { get; set; }

        public string BeginDate_Display
        {
            get
            {
                if (BeginDate > 0)
                {
                    return IPRUtil.StringTimeYYYYMMDDFromUint((uint)BeginDate);
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// 成交日期
        /// </summary>
        [DataMember]
        public string Date { get; set; }

        /// <summary>
        /// 发售天数
        /// </summary>
        [DataMember]
        public int Saledays { get; set; }

        /// <summary>
        /// 是否上市:0-未上市，1-已上市，-1-已退牌
        /// </summary>
        [DataMember]
        public int Status { get; set; }

        public string IsUpMarket_Display
        {
            get
            {
                // The only values with labels are 0, 1 and −1. Any other status gives an empty
                // string.
                if (this.Status == 0)
                {
                    return "未上市";
                }
                else if (this.Status == 1)
                {
                    return "已上市";
                }
                else if (this.Status == -1)
                {
                    return "已退市";
                }

                return "";
            }
        }

        /// <summary>
        /// 公告日期
        /// </summary>
        [DataMember]
        public string Ndate { get; set; }

        /// <summary>
        /// SaleStatus has no DataMember, so deserialization never fills it. GetSaleStatus works
        /// from its argument, not from this property.
        /// </summary>
        public int SaleStatus { get; set; }

        public string GetSaleStatus(int saleStatus)
        {
            // Maps 0, 1 and 2 to not yet on sale, on sale and stopped. Any other value gives an
            // empty string.
            switch (saleStatus)
            {
                case 0:
                    return "未发售";
                case 1:
                    return "正在发售";
                case 2:
                    return "停止发售";
                default:
                    return "";
            }
        }

        /// <summary>
        /// 截至时间
        /// </summary>
        [DataMember]
        public int Endtime { get; set; }

        public string Endtime_Display
        {
            get
            {
                // As with the other int dates, the value is formatted only when positive, and a
                // zero or negative value shows nothing.
                if (Endtime > 0)
                {
                    return IPRUtil.StringTimeYYYYMMDDFromUint((uint)Endtime);
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// 开始上市日期
        /// </summary>
        [DataMember]
        public int Ipodate { get; set; }

        public string Ipodate_Display
        {
            get
            {
                if (this.Ipodate > 0)
                {
                    return IPRUtil.StringTimeYYYYMMDDFromUint((uint)Ipodate);
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// 是否优先认购
        /// </summary>
        [DataMember]
        public int Is_prior { get; set; }

        public string Is_prior_Display
        {
            get
            {
                // Only exactly 1 reads as yes; 0, 2 or any other value reads as no.
                if (this.Is_prior == 1)
                {
                    return "是";
                }
                else
                {
                    return "否";
                }
            }
        }

        /// <summary>
        /// 优先认购截止日
        /// </summary>
        [DataMember]
        public int Prior_date { get; set; }

        public string Prior_date_Display
        {
            get
            {
                if (this.Prior_date > 0)
                {
                    return IPRUtil.StringTimeYYYYMMDDFromUint((uint)Prior_date);
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// 优先申购价
        /// </summary>
        [DataMember]
        public int Prior_price { get; set; }

        public string Prior_price_Display
        {
            get
            {
                // The priority price uses the price scale, not the money scale of 1000.
                return IPRUtil.GetShowPriceString(this.Prior_price.ToString(), IPRConfig.WARE_PRICE_HAND);
            }
        }

        /// <summary>
        /// 优先认购最大份数
        /// </summary>
        [DataMember]
        public int Prior_max { get; set; }

        /// <summary>
        /// 上市手续费
        /// </summary>
        [DataMember]
        public int List_sxf { get; set; }

        public string List_sxf_Display
        {
            get
            {
                // Both fee displays use scale 1000, not WARE_PRICE_HAND.
                return IPRUtil.GetShowPriceString(this.List_sxf.ToString(), 1000);
            }
        }

        /// <summary>
        /// 散户销售手续费
        /// </summary>
        [DataMember]
        public int Left_sxf { get; set; }

        public string Left_sxf_Display
        {
            get
            {
                return IPRUtil.GetShowPriceString(this.Left_sxf.ToString(), 1000);
            }
        }

        /// <summary>
        /// 申购份数限制MIN
        /// </summary>
        [DataMember]
        public int Buy_min { get; set; }

        /// <summary>
        /// 申购份数限制MIN
        /// </summary>
        [DataMember]
        public int Buy_min_unit { get; set; }

        /// <summary>
        /// 申购份数限制MAX
        /// </summary>
        [DataMember]
        public int Buy_max { get; set; }

        /// <summary>
        /// 单顺价格
        /// </summary>
        [DataMember]
        public string Ware_unit { get; set; }

        /// <summary>
        /// 中签日期
        /// </summary>
        [DataMember]
        public int ZQDate { get; set; }

        public string ZQDate_Display
        {
            get
            {
                if (ZQDate > 0)
                {
                    return IPRUtil.StringTimeYYYYMMDDFromUint((uint)ZQDate);
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// 配号
        /// </summary>
        [DataMember]
        public Int64 Peihao_id { get; set; }

        /// <summary>
        /// 盘子数量
        /// </summary>
        [DataMember]
        public Int64 Bollatnum { get; set; }
        /// <summary>
        /// 合同定价
        /// </summary>
        [DataMember]
        public Int64 Contprice { get; set; }

        public string Contprice_Display
        {
            get
            {
                // The Int64 contract price is scaled as a price, while the contract total below is
                // scaled as money at 1000.
                return IPRUtil.GetShowPriceString(this.Contprice.ToString(), IPRConfig.WARE_PRICE_HAND);
            }
        }

        /// <summary>
        /// 合同总额
        /// </summary>
        [DataMember]
        public Int64 Contmoney { get; set; }

        public string Contmoney_Display
        {
            get
            {
                return IPRUtil.GetShowPriceString(this.Contmoney.ToString(), 1000);
            }
        }

        /// <summary>
        /// 发行总份数
        /// </summary>
        [DataMember]
        public Int64 Share_num { get; set; }

        /// <summary>
        /// 申购总金额
        /// </summary>
        [DataMember]
        public Int64 Share_money { get; set; }

        public string Share_money_Display
        {
            get
            {
                // The total subscription money and the total fee both use the money scale of 1000.
                return IPRUtil.GetShowPriceString(this.Share_money.ToString(), 1000);
            }
        }

        /// <summary>
        /// 申购总手续费
        /// </summary>
        [DataMember]
        public Int64 Prebrokerage { get; set; }

        public string Prebrokerage_Display
        {
            get
            {
                return IPRUtil.GetShowPriceString(this.Prebrokerage.ToString(), 1000);
            }
        }

        public string Cont_type_Display
        {
            get
            {
                // Labels cover types 0–3 only, and any other type gives an empty string.
                if (this.Cont_type == 0)
                {
                    return "交易商线上正常申购";
                }
                else if (this.Cont_type == 1)
                {
                    return "发行商持有";
                }
                else if (this.Cont_type == 2)
                {
                    return "交易商线上优先认购";
                }
                else if (this.Cont_type == 3)
                {
                    return "承销商固定认购";
                }
                return "";
            }
        }

        /// <summary>
        /// 流水号
        /// </summary>
        [DataMember]
        public string Serial { get; set; }

        [DataMember]
        public int Min_num { get; set; }

        [DataMember]
        public int Max_num { get; set; }

        public string Max_Min_num_Display
        {
            get
            {
                // Joins the two limits with a dash; for example, Min_num 1 and Max_num 50 give
                // "1-50". Zeros print as "0-0".
                return Min_num + "-" + Max_num;
            }
        }

        /// <summary>
        /// 派签日期
        /// </summary>
        [DataMember]
        public int Assigndate { get; set; }

        public string Assigndate_Display
        {
            get
            {
                if (this.Assigndate > 0)
                {
                    return IPRUtil.StringTimeYYYYMMDDFromUint((uint)Assigndate);
                }
                else
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// 锁定标志
        /// </summary>
        [DataMember]
        public int Lockflag { get; set; }

        /// <summary>
        /// 异常状态
        /// </summary>
        [DataMember]
        public int Ex_flag { get; set; }

        public string Ex_flag_Display
        {
            get
            {
                // Labels cover flags 0–5 only, and any other flag gives an empty string.
                if (this.Ex_flag == 0)
                {
                    return "正常";
                }
                else if (this.Ex_flag == 1)
                {
                    return "未激活";
                }
                else if (this.Ex_flag == 2)
                {
                    return "已撤销";
                }
                else if (this.Ex_flag == 3)
                {
                    return "已过发售日";
                }
                else if (this.Ex_flag == 4)
                {
                    return "已配号";
                }
                else if (this.Ex_flag == 5)
                {
                    return "已抽签";
                }
                return "";
            }
        }
    }
}
