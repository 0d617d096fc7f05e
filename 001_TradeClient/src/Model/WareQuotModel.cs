/*
 * Builds a display quote for a ware or index from three feeds: a binary ware quote, a string-based
 * CoreWareModel1 quote and a binary index quote. Prices stay as integers scaled by 10. Volumes
 * from the two ware feeds are divided by the ware's lot size, which is fetched from the shared
 * AppDataCenter. WareTickListModel is a list of trade ticks that carries the ware id and the
 * paging counters of the page it holds, with helpers to pick the newest ticks or a range of ticks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TradeClient.Utils;
using static TradeClient.NetWork.IPRCommunication.QC_WARE_QUOT_ANSW;
using static TradeClient.NetWork.IPRCommunication.QC_WARE_TICK_ANSW;

namespace TradeClient.Model
{
	public class WareQuotModel
	{
		public enum QuotType { QuotTypeUnknown, QuotTypeWare, QuotTypeIndex };

		private QuotType _quotType = QuotType.QuotTypeUnknown;

		public string m_cWare;			//品种代码  编码方式
		private WareQuot _wareQuot;
		public uint m_nPrePrice;		//昨收价    实际价格*10
		public uint m_nOpenPrice;		//开盘价    实际价格*10
		public uint m_nHighPrice;		//最高价    实际价格*10
		public uint m_nLowPrice;		//最低价    实际价格*10
		public uint m_nNewPrice;		//最新价    实际价格*10
		public int m_nTurnove;		//换手率	实际值*1000
		public Int64 m_nContQty;		//现手（总量）
		public Int64 m_nMoney;			//金额
		public int m_nIncrease;		//涨跌      实际价格*10
		public int m_nUpGad;			//涨跌幅    按万分比传值
		public uint[] m_nBidPrice;		//买入价（4档）
		public uint[] m_nBidQty;		//买入量（4档）
		public uint[] m_nOfferPrice;	//卖出价（4档）
		public uint[] m_nOfferQty;		//卖出量（4档）
		public uint m_nDate;			//日期
		public uint m_nTime;			//时间
		public int m_nVolumeRatio;	//量比	实际值*1000
		public int m_nCommittee;		//委比	实际值*1000
		public int m_nInner;			//内盘
		public int m_nOuter;			//外盘
		public int m_nDiffEntrust;	//委差
		public int m_nCurrent; 		//流通量 实际值*10000
		public Int64 m_nCirculationShare; //流通股本 实际值
		public Int64 m_nTotalShare; 		//总股本   实际值
		public Int64 m_nFlowMarketValue; 	//流通市值 实际值*1万
		public Int64 m_nTotalMarketValue; //总市值   实际值*1万
		public int m_nAvgPrice;			//均价     实际价格*10

		private WareIndexQuot _indexQuot;
		public ushort m_nRiseCount;		//上涨家数
		public ushort m_nFallCount;		//下跌家数
		public uint m_nTotalStock1;		//板块内个股总数

		public WareQuotModel(WareQuot wareQuot)
		{
			_wareQuot = wareQuot;
			this.m_cWare = IPRUtil.StringFromCharArray(wareQuot.m_cWare);
			m_nPrePrice = wareQuot.m_nPrePrice;
			m_nOpenPrice = wareQuot.m_nOpenPrice;
			m_nHighPrice = wareQuot.m_nHighPrice;
			m_nLowPrice = wareQuot.m_nLowPrice;
			m_nNewPrice = wareQuot.m_nNewPrice;
			m_nTurnove = wareQuot.m_nTurnove;
			// Lot is the ware's quantity per hand; total volume and circulation are turned into
			// hands by integer division, e.g. 5,050 units at lot 100 give 50. A lot of 0 yields 0
			// instead of dividing by zero.
			int lot = DataCenter.AppDataCenter.SharedInstance.GetWareByWareId(m_cWare).m_nQuantityHand;
			m_nContQty = lot == 0 ? 0 : wareQuot.m_nContQty / lot;
			m_nMoney = wareQuot.m_nMoney;
			m_nIncrease = wareQuot.m_nIncrease;
			m_nUpGad = wareQuot.m_nUpGad;
			// The four depth arrays are assigned, not copied, so this model and the source quote
			// refer to the same array objects.
			m_nBidPrice = wareQuot.m_nBidPrice;
			m_nBidQty = wareQuot.m_nBidQty;
			m_nOfferPrice = wareQuot.m_nOfferPrice;
			m_nOfferQty = wareQuot.m_nOfferQty;
			m_nDate = wareQuot.m_nDate;
			m_nTime = wareQuot.m_nTime;
			m_nVolumeRatio = wareQuot.m_nVolumeRatio;
			m_nCommittee = wareQuot.m_nCommittee;
			m_nInner = wareQuot.m_nInner;
			m_nOuter = wareQuot.m_nOuter;
			m_nDiffEntrust = wareQuot.m_nDiffEntrust;
			m_nCurrent = lot == 0 ? 0 : wareQuot.m_nCurrent / lot;
			m_nCirculationShare = wareQuot.m_nCirculationShare;
			m_nTotalShare = wareQuot.m_nTotalShare;
			m_nFlowMarketValue = wareQuot.m_nFlowMarketValue;
			m_nTotalMarketValue = wareQuot.m_nTotalMarketValue;
			m_nAvgPrice = wareQuot.m_nAvgPrice;
		}

        public WareQuotModel(CoreWareModel1 wareQuot)
        {

            // For ware 800013, turnover is parsed with GetIntValue_two, and for every other ware
            // with GetIntValue; both first strip every '-' and '%' from the text, so a leading
            // minus sign is dropped.
            if (wareQuot.M_cWare == "800013")//上证指数
            {
                m_nTurnove = IPRUtil.GetIntValue_two(wareQuot.M_nTurnove.Replace("-", "").Replace("%", ""));
            }
            this.m_cWare = wareQuot.M_cWare;
            m_nPrePrice = IPRUtil.GetPriceFormValue(wareQuot.M_nPrePrice);
            m_nOpenPrice = IPRUtil.GetPriceFormValue(wareQuot.M_nOpenPrice);
            m_nHighPrice = IPRUtil.GetPriceFormValue(wareQuot.M_nHighPrice);
            m_nLowPrice = IPRUtil.GetPriceFormValue(wareQuot.M_nLowPrice);
            m_nNewPrice = IPRUtil.GetPriceFormValue(wareQuot.M_nNewPrice);
            if (wareQuot.M_cWare != "800013")
            {
                m_nTurnove = IPRUtil.GetIntValue(wareQuot.M_nTurnove.Replace("-", "").Replace("%", ""));
            }
            // Same lot conversion as in the binary constructor, applied to M_nContQty and
            // M_nCurrent.
            int lot = DataCenter.AppDataCenter.SharedInstance.GetWareByWareId(wareQuot.M_cWare).m_nQuantityHand;
            m_nContQty = lot == 0 ? 0 : wareQuot.M_nContQty / lot;
            m_nMoney = IPRUtil.GetPriceLongFormValue(wareQuot.M_nMoney);
            m_nIncrease = IPRUtil.GetIntValue(wareQuot.M_nIncrease);
            m_nUpGad = wareQuot.M_nUpGad;
            // Each depth list is copied to an array and handed to StrtoUint to get the unsigned
            // depth values.
            m_nBidPrice = IPRUtil.StrtoUint(wareQuot.M_nBidPrice.ToArray());
            m_nBidQty = IPRUtil.StrtoUint(wareQuot.M_nBidQty.ToArray());
            m_nOfferPrice = IPRUtil.StrtoUint(wareQuot.M_nOfferPrice.ToArray());
            m_nOfferQty = IPRUtil.StrtoUint(wareQuot.M_nOfferQty.ToArray());
            m_nDate = wareQuot.M_nDate;
            m_nTime = wareQuot.M_nTime;
            m_nVolumeRatio = wareQuot.M_nVolumeRatio;
            m_nCommittee = IPRUtil.Strtoint(wareQuot.M_nCommittee);
            m_nInner = 0;//CoreWare1没有此字段
            m_nOuter = wareQuot.M_nOuter;
            m_nDiffEntrust = wareQuot.M_nDiffEntrust;
            m_nCurrent = lot == 0 ? 0 : wareQuot.M_nCurrent / lot;
            m_nCirculationShare = wareQuot.M_nCirculationShare;
            m_nTotalShare = wareQuot.M_nTotalShare;
            m_nFlowMarketValue = IPRUtil.GetUintFormValue(wareQuot.M_nFlowMarketCap, 10);
            m_nTotalMarketValue = IPRUtil.GetUintFormValue(wareQuot.M_nTotalMarketCap, 10);
            m_nAvgPrice = wareQuot.M_nAvgPrice;
        }

		/// <summary>
		/// Index quotes fill only prices, volume, money, rise/fall counts, stock total and entrust
		/// difference; turnover, the depth arrays and the rest keep their defaults (0 or null).
		/// Volume is taken as is, without the lot division used for wares.
		/// </summary>
		public WareQuotModel(WareIndexQuot indexQuot)
		{
			_indexQuot = indexQuot;
			this.m_cWare = IPRUtil.StringFromCharArray(indexQuot.m_cWare);
			m_nPrePrice = indexQuot.m_nPrePrice;
			m_nOpenPrice = indexQuot.m_nOpenPrice;
			m_nHighPrice = indexQuot.m_nHighPrice;
			m_nLowPrice = indexQuot.m_nLowPrice;
			m_nNewPrice = indexQuot.m_nNewPrice;
			m_nContQty = indexQuot.m_nContQty;
			m_nMoney = indexQuot.m_nMoney;
			m_nRiseCount = indexQuot.m_nRiseCount;
			m_nFallCount = indexQuot.m_nFallCount;
			m_nTotalStock1 = indexQuot.m_nTotalStock1;
			m_nDiffEntrust = (int)indexQuot.m_nDiffEntrust;
		}

		public QuotType GetQuotType()
		{
			return this._quotType;
		}
	}

	/// <summary>
	/// The paging values come from the constructor and are not checked against the ticks actually
	/// added.
	/// </summary>
	public class WareTickListModel : List<WareTick>
	{
		public string M_CWare { get; set; }
		public uint m_nTotal { get; set; }
		public uint m_nStart { get; set; }
		public uint m_nCount { get; set; }

		public WareTickListModel(string wareId, uint total, uint start, uint count)
		{
			this.M_CWare = wareId;
			this.m_nTotal = total;
			this.m_nStart = start;
			this.m_nCount = count;
		}

		/// <summary>
		/// Writes a header with the ware id and paging values, then one line per tick with
		/// date-time, price, volume and count.
		/// </summary>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendFormat("{0}: total:{1} start:{2} count:{3} \n", this.M_CWare, m_nTotal, m_nStart, m_nCount);
			for (int i = 0; i < this.Count; i++)
			{
				sb.AppendFormat("Date:{0}-{1} Price:{2} Volume:{3} Count:{4}\n", this[i].m_nDate, this[i].m_nTime, this[i].m_nLastPrice, this[i].m_nQuantity, this[i].m_nCount);
			}
			return sb.ToString();
		}

		/// <summary>
		/// Returns up to canShowCnt newest ticks, newest first: with 5 ticks and canShowCnt 3 it
		/// returns indices 4, 3, 2; asking for more than exist returns all of them, reversed.
		/// </summary>
		internal WareTick[] GetLastTicks(int canShowCnt)
		{
			int cnt = canShowCnt > this.Count ? this.Count : canShowCnt;

			WareTick[] ticks = new WareTick[cnt];
			for (int i = 0; i < cnt; i++)
			{
				int j = this.Count - 1 - i;
				ticks[i] = this[j];
			}
			return ticks;
		}

		/// <summary>
		/// Returns ticks in stored order from startIdx: with 10 ticks, startIdx 8 and canShowCnt 5,
		/// cnt is min(5, 2) = 2, so items 8 and 9 come back; a startIdx at or past the end gives an
		/// empty array.
		/// </summary>
		internal WareTick[] GetTicksWithRange(int startIdx, int canShowCnt)
		{
			int cnt = startIdx < this.Count ? Math.Min(canShowCnt, this.Count - startIdx) : 0;
			WareTick[] ticks = new WareTick[cnt];
			if (startIdx < this.Count)
			{
				for (int i = 0; i < cnt; i++)
				{
					ticks[i] = this[startIdx + i];
				}
			}
			return ticks;
		}
	}


}
