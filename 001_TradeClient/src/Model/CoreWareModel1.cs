using System.Collections.Generic;

namespace TradeClient.Model
{
    /// <summary>
    /// One ware quote of the websocket quote stream (JSON); WareQuotModel turns it into the scaled numbers of the
    /// binary quote. Prices, turnover, money and increase come as display text, the order book as five text levels.
    /// </summary>
    public class CoreWareModel1
    {
        public string M_cWare { get; set; }              // 品种代码
        public string M_nPrePrice { get; set; }          // 昨收价
        public string M_nOpenPrice { get; set; }         // 开盘价
        public string M_nHighPrice { get; set; }         // 最高价
        public string M_nLowPrice { get; set; }          // 最低价
        public string M_nNewPrice { get; set; }          // 最新价
        public string M_nTurnove { get; set; }           // 换手率, e.g. "1.25%"
        public long M_nContQty { get; set; }             // 总量
        public string M_nMoney { get; set; }             // 金额
        public string M_nIncrease { get; set; }          // 涨跌
        public int M_nUpGad { get; set; }                // 涨跌幅
        public List<string> M_nBidPrice { get; set; }    // 买入价
        public List<string> M_nBidQty { get; set; }      // 买入量
        public List<string> M_nOfferPrice { get; set; }  // 卖出价
        public List<string> M_nOfferQty { get; set; }    // 卖出量
        public uint M_nDate { get; set; }                // 日期
        public uint M_nTime { get; set; }                // 时间
        public int M_nVolumeRatio { get; set; }          // 量比
        public string M_nCommittee { get; set; }         // 委比
        public int M_nOuter { get; set; }                // 外盘
        public int M_nDiffEntrust { get; set; }          // 委差
        public int M_nCurrent { get; set; }              // 流通量
        public long M_nCirculationShare { get; set; }    // 流通股本
        public long M_nTotalShare { get; set; }          // 总股本
        public string M_nFlowMarketCap { get; set; }     // 流通市值
        public string M_nTotalMarketCap { get; set; }    // 总市值
        public int M_nAvgPrice { get; set; }             // 均价
    }
}
