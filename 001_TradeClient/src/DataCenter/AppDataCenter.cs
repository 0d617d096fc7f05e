/*
 * Keeps the client's shared market state in one lazily created instance: ware and market tables,
 * the latest quote per ware, tick lists per ware, and references to open windows. Quote replies
 * and pushes arrive either as JSON text or as binary structs. Each handler turns them into
 * WareQuotModel entries in WareQuotDic, adds a tick when the cumulative traded quantity rises,
 * forwards the quote to PELVONORDataSourceCenter, then redraws KLineCtrl and MainWindow. Trend and
 * tick requests go out through IPRRequstManager, and their replies come back to
 * HandleQuotWareTrend and HandleWareTickData. WaresDic must be filled before any handler runs,
 * because the lookups index it without a null check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Newtonsoft.Json;
using PELVONOR;
using BellaTix;
using BellaTix.DataSource;
using TradeClient.Model;
using TradeClient.NetWork;
using TradeClient.NetWork.IPRCommunication;
using TradeClient.Utils;
using TradeClient.UserInterface;
using TradeClient.Controllers;
using System.Collections.ObjectModel;
using System.Text;
using Newtonsoft.Json.Linq;
using TradeClient.UserInterface.CustomViews;
using TradeClient.UserInterface.KLine;

namespace TradeClient.DataCenter
{
	/// <summary>
	/// Holds the quote, trend and tick state, and its handlers push every change on to the chart
	/// and main window when those are set.
	/// </summary>
	public class AppDataCenter
	{
		/// <summary>
		/// Ware definitions keyed by ware id; every name, market and init lookup in this class
		/// reads from it.
		/// </summary>
		public Dictionary<string, QC_INIT_WARE_ANSW.Ware> WaresDic;

		/// <summary>
		/// Market definitions keyed by market id, read only by GetMarketNameByMarketId.
		/// </summary>
		public Dictionary<int, QC_INIT_MARKET_ANSW.Market> MarketDic;

		public Dictionary<int, string> KLinePriodAndPeriodNameDic;

		public static string[] EKLINE_PERIOD_NAMES = new string[10]
		{
			"一分钟",
			"五分钟",
			"十五分钟",
			"三十分钟",
			"六十分钟",
			"两小时",
			"四小时",
			"日线",
			"周线",
			"月线"
		};

		/// <summary>
		/// Matches EKLINE_PERIOD_NAMES entry for entry by index, so the two arrays must keep the
		/// same length and order.
		/// </summary>
		public int[] EKLINE_PERIOD = new int[10]
		{
			1,
			5,
			15,
			30,
			60,
			120,
			240,
			1500,
			1600,
			1700
		};

		private static AppDataCenter _sharedInstance;

		/// <summary>
		/// Ware whose quote AppendIdleWareQuot repeats; when it has no stored quote, that method
		/// does nothing.
		/// </summary>
		public string CurrentShowWareId;

		/// <summary>
		/// Chart page that receives redraw calls; while it is null, every reload helper skips its
		/// updates.
		/// </summary>
		public IPRQuotKLinePage KLineCtrl;

		private object locker = new object();

		/// <summary>
		/// Rows built by ParserWareQuotInfo; the push handlers update matching rows in place
		/// instead of rebuilding the list.
		/// </summary>
		public ObservableCollection<CoreWareModel> CoreWareList;

		/// <summary>
		/// Latest quote per ware id. The push handlers read the previous entry before overwriting
		/// it, and that older entry drives tick detection.
		/// </summary>
		public Dictionary<string, WareQuotModel> WareQuotDic = new Dictionary<string, WareQuotModel>();

		/// <summary>
		/// Tick lists per ware, created only by HandleWareTickData; the push handlers add ticks
		/// only to wares that already have a list here.
		/// </summary>
		private Dictionary<string, WareTickListModel> TickListMap = new Dictionary<string, WareTickListModel>();

		private Dictionary<string, Dictionary<int, List<INBKLineItemModel>>>
			_trendDataMap =
				new Dictionary
					<string, Dictionary<int, List<INBKLineItemModel>>>();

		public int CurrentQuotListSelectedIndex = -1;

		public bool IsNormalUpdate = true;

		public bool Is_First_Login;

		public bool Is_First_Inout;

		public List<ActivityInfo> ActivityList;

		internal List<ServiceInfo2> TSServiceInfoList = new List<ServiceInfo2>();

		internal List<ServiceInfo2> QSServiceInfoList = new List<ServiceInfo2>();

		internal List<ServiceInfo> FontServiceInfoList = new List<ServiceInfo>();

		/// <summary>
		/// Creates the instance on first access and hands back the same one after that, so all
		/// callers share these dictionaries.
		/// </summary>
		public static AppDataCenter SharedInstance
		{
			get
			{
				if (_sharedInstance == null)
				{
					_sharedInstance = new AppDataCenter();
				}
				return _sharedInstance;
			}
		}

		/// <summary>
		/// Shows an alert and returns a default Ware when the id is not in WaresDic, so callers get
		/// a zero-filled struct instead of an exception.
		/// </summary>
		public QC_INIT_WARE_ANSW.Ware GetWareByWareId(string wareId)
		{
			if (WaresDic.ContainsKey(wareId))
			{
				return WaresDic[wareId];
			}
			IPRApp.SharedInstance.ShowAlert("Can't find ware of ID :" + wareId);
			return default(QC_INIT_WARE_ANSW.Ware);
		}

		public WareQuotModel GetWareQuotByWareId(string wareId)
		{
			if (WareQuotDic.ContainsKey(wareId))
			{
				return WareQuotDic[wareId];
			}
			return null;
		}

		/// <summary>
		/// Returns an empty string for an unknown id, while GetMarketNameByMarketId returns null
		/// for an unknown market.
		/// </summary>
		public string GetWareNameByWareId(string wareId)
		{
			if (WaresDic.ContainsKey(wareId))
			{
				return IPRUtil.StringFromCharArray(WaresDic[wareId].m_cWareName);
			}
			return "";
		}

		public string GetMarketNameByMarketId(int marketId)
		{
			if (MarketDic.ContainsKey(marketId))
			{
				return IPRUtil.StringFromCharArray(MarketDic[marketId].m_cName);
			}
			return null;
		}

		/// <summary>
		/// Returns 0 for an unknown ware, so callers cannot tell a missing ware from one in market
		/// 0.
		/// </summary>
		public short GetWareMarketIdByWareId(string wareId)
		{
			if (WaresDic.ContainsKey(wareId))
			{
				return WaresDic[wareId].m_nMarket;
			}
			return 0;
		}

		/// <summary>
		/// Loads a snapshot of quotes from a JSON object whose values are each one ware. One try
		/// covers the whole loop, so a bad item stops the remaining items silently, and entries
		/// stored before it stay in place.
		/// </summary>
		public void HandlerSelectQuotData(string data)
		{
			try
			{
				JObject jObject = JsonConvert.DeserializeObject<JObject>(data);
				CoreWareModel1 coreWareModel = new CoreWareModel1();
				if (jObject.HasValues && jObject.Values().Count() > 0)
				{
					foreach (JToken item in jObject.Values())
					{
						coreWareModel = item.ToString().JsonToObject<CoreWareModel1>(typeof(CoreWareModel1));
						WareQuotModel wareQuotModel = new WareQuotModel(coreWareModel);
						// Items whose converted model has no ware id are dropped; the key comes
						// from the JSON field M_cWare.
						if (!string.IsNullOrEmpty(wareQuotModel.m_cWare))
						{
							SharedInstance.WareQuotDic[coreWareModel.M_cWare] = wareQuotModel;
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Loads a binary quote snapshot: a QC_WARE_QUOT_ANSW header followed by m_nCount WareQuot
		/// records laid end to end.
		/// </summary>
		public void HandlerSelectQuotData(byte[] data)
		{
			int headerSize = IPRUtil.SizeOfStruct(typeof(QC_WARE_QUOT_ANSW));
			int quotSize =
				IPRUtil.SizeOfStruct(typeof(QC_WARE_QUOT_ANSW.WareQuot));
			QC_WARE_QUOT_ANSW response = (QC_WARE_QUOT_ANSW)IPRUtil
					.BytesToStruct(data,
						typeof(QC_WARE_QUOT_ANSW));
			// Bytes 8 to 19 of each record hold the ware id, read before the full struct is
			// converted.
			int wareIdOffset = 8;
			// Stops at m_nCount or at the last whole record in the buffer, whichever comes first;
			// with a 16-byte header, 100-byte records and 316 bytes of data, at most three records
			// are read even if m_nCount is larger.
			for (int i = 0; i < response.m_nCount && (long)headerSize + (long)(i + 1) * quotSize <= data.Length; i++)
			{
				byte[] record = new byte[quotSize];
				Array.ConstrainedCopy(data, headerSize + i * quotSize, record, 0, quotSize);
				byte[] wareIdBytes = new byte[12];
				Array.ConstrainedCopy(record, wareIdOffset, wareIdBytes, 0, 12);
				string wareId = IPRUtil.StringFromByteArray(wareIdBytes);
				// The returned ware is not kept; an id missing from WaresDic raises an alert here.
				GetWareByWareId(wareId);
				WareQuotModel quot = new WareQuotModel((QC_WARE_QUOT_ANSW.WareQuot)IPRUtil
						.BytesToStruct(record,
							typeof(QC_WARE_QUOT_ANSW.WareQuot)));
				CCLog.Log(wareId);
				SharedInstance.WareQuotDic[wareId] = quot;
			}
		}

		/// <summary>
		/// Applies pushed quotes in JSON form. For each ware it may add a tick, forwards the quote
		/// to the data source, stores the new quote, then redraws.
		/// </summary>
		public void HandlePushQuotData(string data)
		{
			// Parsing happens outside any try, so malformed top-level JSON reaches the caller;
			// per-item failures below are swallowed.
			JObject jObject = JsonConvert.DeserializeObject<JObject>(data);
			CoreWareModel1 coreWareModel = new CoreWareModel1();
			if (jObject.HasValues && jObject.Values().Count() > 0)
			{
				foreach (JToken item in jObject.Values())
				{
					// Each item has its own try, so one bad item does not stop the ones after it.
					try
					{
						bool tickAdded = false;
						coreWareModel = item.ToString()
							.JsonToObject<CoreWareModel1>(
								typeof(CoreWareModel1));
						// The ware id taken from the JSON item; items without one are skipped.
						string wareId = coreWareModel.M_cWare;
						if (string.IsNullOrEmpty(wareId))
						{
							continue;
						}
						WareQuotModel wareQuotModel = new WareQuotModel(coreWareModel);
						WareQuotModel wareQuotByWareId = GetWareQuotByWareId(wareId);
						// Both quantities in lots: WareQuotModel has divided the pushed volume by the lot.
						if (wareQuotByWareId != null &&
								wareQuotModel.m_nContQty >
								wareQuotByWareId
									.m_nContQty)
						{
							WareTickListModel wareTickListModel = GetWareTickListOfWare
									(
										wareId);
							if (wareTickListModel != null)
							{
								// One tick per push: its price is converted by
								// GetPriceFormValue_two from the pushed new price, and its date
								// and time come from the pushed item.
								QC_WARE_TICK_ANSW.WareTick tick = default(QC_WARE_TICK_ANSW
									.WareTick);
								tick.m_nCount = 1u;
								if (wareQuotModel.m_nContQty >
								    wareQuotByWareId.m_nContQty)
								{
									tick.m_nQuantity =
										(uint)(wareQuotModel.m_nContQty -
										       wareQuotByWareId
											       .m_nContQty);
								}
								else
								{
									tick.m_nQuantity = 2u;
								}
								tick.m_nLastPrice = IPRUtil.GetPriceFormValue_two
									(coreWareModel.M_nNewPrice);
								tick.m_nDate = coreWareModel.M_nDate;
								tick.m_nTime = coreWareModel.M_nTime;
								wareTickListModel.Add(tick);
								tickAdded = true;
							}
						}
						// The data source gets the previous quote's totals before WareQuotDic is
						// overwritten below; moving the store above this block would hand it the
						// new totals instead.
						if (SharedInstance.WareQuotDic.Keys.Contains(wareId))
						{
							WareQuotModel wareQuotModel2 = GetWareQuotByWareId
								(
									wareId);
							if (wareQuotModel2 != null)
							{
								PELVONORDataSourceCenter.SharedInstance.nLastContQty =
									wareQuotModel2.m_nContQty;
								PELVONORDataSourceCenter.SharedInstance
									.nLastContMoney =
									wareQuotModel2.m_nMoney;
							}
							// Only wares that already had a quote are forwarded; the first push
							// for a ware only stores it.
							PELVONORWareQuot pelvoNorWareQuot = new PELVONORWareQuot();
							pelvoNorWareQuot.Date = (int)wareQuotModel.m_nDate;
							pelvoNorWareQuot.Time = (int)wareQuotModel.m_nTime;
							pelvoNorWareQuot.WareId = wareId;
							pelvoNorWareQuot.NewPrice = (int)wareQuotModel.m_nNewPrice;
							pelvoNorWareQuot.ContQty = wareQuotModel.m_nContQty;
							pelvoNorWareQuot.Money = wareQuotModel.m_nMoney;
							pelvoNorWareQuot.UpGad = wareQuotModel.m_nUpGad;
							pelvoNorWareQuot.Increase = wareQuotModel.m_nIncrease;
							pelvoNorWareQuot.Turnove = wareQuotModel.m_nTurnove;
							pelvoNorWareQuot.PrePrice = (int)wareQuotModel.m_nPrePrice;
							pelvoNorWareQuot.TotalShare = wareQuotModel.m_nTotalShare;
							PELVONORDataSourceCenter.SharedInstance
								.AppendWareQout(pelvoNorWareQuot, false);
						}
						// The new quote replaces the old one only after the tick and data source
						// steps have read the old one.
						SharedInstance.WareQuotDic[wareId] = wareQuotModel;
						// The tick grid is redrawn only when a tick was added; otherwise only the
						// chart is redrawn.
						if (tickAdded)
						{
							ReloadAnalysisAndTickControl(wareId);
						}
						else
						{
							ReloadAnalysisControl(wareId);
						}
						// Copies the just-stored quote onto the matching list row, if
						// ParserWareQuotInfo has built one for this ware.
						CoreWareModel wareModelWithWareId =
							SharedInstance.GetWareModelWithWareId(wareId);
						if (wareModelWithWareId != null)
						{
							wareModelWithWareId.SetCoreWarePropertys(GetWareQuotByWareId(wareId));
						}
					}
					catch (Exception)
					{
					}
				}
			}
		}

		/// <summary>
		/// Binary form of the push handler, with the same steps in the same order as the JSON
		/// version.
		/// </summary>
		public void HandlePushQuotData(byte[] data)
		{
			int headerSize = IPRUtil.SizeOfStruct(typeof(QC_WARE_QUOT_ANSW));
			int quotSize =
				IPRUtil.SizeOfStruct(typeof(QC_WARE_QUOT_ANSW.WareQuot));
			int indexQuotSize = IPRUtil.SizeOfStruct(typeof(QC_WARE_QUOT_ANSW.WareIndexQuot));
			// Records are stepped by the larger of the two quote struct sizes, so each slot fits
			// either kind of record; the code always reads a WareQuot from the front of the slot.
			int recordSize = Math.Max(quotSize, indexQuotSize);
			QC_WARE_QUOT_ANSW response = (QC_WARE_QUOT_ANSW)IPRUtil
					.BytesToStruct(data,
						typeof(QC_WARE_QUOT_ANSW));
			int wareIdOffset = 8;
			StringBuilder stringBuilder =
				new StringBuilder("解析行情数据完成 : ");
			// The same bound as the snapshot loop, but using the larger record size; for example,
			// with a 16-byte header, 120-byte slots and 300 bytes of data, only two records are
			// read.
			for (int i = 0; i < response.m_nCount && (long)headerSize + (long)(i + 1) * recordSize <= data.Length; i++)
			{
				bool tickAdded = false;
				byte[] record = new byte[recordSize];
				Array.ConstrainedCopy(data, headerSize + i * recordSize, record, 0, recordSize);
				byte[] wareIdBytes = new byte[12];
				Array.ConstrainedCopy(record, wareIdOffset, wareIdBytes, 0, 12);
				string wareId = IPRUtil.StringFromByteArray(wareIdBytes);
				CCLog.Log("------------------------------------" + wareId);
				GetWareByWareId(wareId);
				QC_WARE_QUOT_ANSW.WareQuot wareQuot = (QC_WARE_QUOT_ANSW.WareQuot)IPRUtil.BytesToStruct(record, typeof(QC_WARE_QUOT_ANSW.WareQuot));
				WareQuotModel wareQuotModel = new WareQuotModel(wareQuot);
				stringBuilder.Append("\n\t 商品:" + wareId);
				WareQuotModel wareQuotByWareId = GetWareQuotByWareId(wareId);
				// A rise in cumulative traded quantity since the stored quote means new trades
				// happened; the difference becomes one synthetic tick. For example, a stored count
				// of 1200 and a pushed count of 1250 add a tick of 50. Both counts are in lots, as
				// WareQuotModel holds them.
				if (wareQuotByWareId != null && wareQuotModel.m_nContQty > wareQuotByWareId.m_nContQty)
				{
					WareTickListModel wareTickListModel = GetWareTickListOfWare(wareId);
					if (wareTickListModel != null)
					{
						QC_WARE_TICK_ANSW.WareTick tick = default(QC_WARE_TICK_ANSW
							.WareTick);
						tick.m_nCount = 1u;
						if (wareQuotModel.m_nContQty >
						    wareQuotByWareId.m_nContQty)
						{
							tick.m_nQuantity = (uint)(wareQuotModel
								.m_nContQty -
							                          wareQuotByWareId
								                          .m_nContQty);
						}
						else
						{
							tick.m_nQuantity = 2u;
						}
						// The tick takes its price, date and time from the raw struct without the
						// conversion used in the JSON path.
						tick.m_nLastPrice = wareQuot.m_nNewPrice;
						tick.m_nDate = wareQuot.m_nDate;
						tick.m_nTime = wareQuot.m_nTime;
						wareTickListModel.Add(tick);
						tickAdded = true;
					}
				}
				// As in the JSON handler, the previous totals are handed over before this ware's
				// entry is replaced.
				if (SharedInstance.WareQuotDic.Keys.Contains(wareId))
				{
					WareQuotModel wareQuotModel2 = GetWareQuotByWareId
						(
							wareId);
					if (wareQuotModel2 != null)
					{
						PELVONORDataSourceCenter.SharedInstance.nLastContQty =
							wareQuotModel2.m_nContQty;
						PELVONORDataSourceCenter.SharedInstance.nLastContMoney =
							wareQuotModel2.m_nMoney;
					}
					PELVONORWareQuot pelvoNorWareQuot = new PELVONORWareQuot();
					pelvoNorWareQuot.Date = (int)wareQuotModel.m_nDate;
					pelvoNorWareQuot.Time = (int)wareQuotModel.m_nTime;
					pelvoNorWareQuot.WareId = wareId;
					pelvoNorWareQuot.NewPrice = (int)wareQuotModel.m_nNewPrice;
					pelvoNorWareQuot.ContQty = wareQuotModel.m_nContQty;
					pelvoNorWareQuot.Money = wareQuotModel.m_nMoney;
					pelvoNorWareQuot.UpGad = wareQuotModel.m_nUpGad;
					pelvoNorWareQuot.Increase = wareQuotModel.m_nIncrease;
					pelvoNorWareQuot.Turnove = wareQuotModel.m_nTurnove;
					pelvoNorWareQuot.PrePrice = (int)wareQuotModel.m_nPrePrice;
					pelvoNorWareQuot.TotalShare = wareQuotModel.m_nTotalShare;
					PELVONORDataSourceCenter.SharedInstance.AppendWareQout(pelvoNorWareQuot, false);
				}
				// Replaced only after the tick and data source steps, which need the earlier
				// quote.
				SharedInstance.WareQuotDic[wareId] = wareQuotModel;
				if (tickAdded)
				{
					ReloadAnalysisAndTickControl(wareId);
				}
				else
				{
					ReloadAnalysisControl(wareId);
				}
				CoreWareModel wareModelWithWareId =
					SharedInstance.GetWareModelWithWareId(wareId);
				if (wareModelWithWareId != null)
				{
					wareModelWithWareId.SetCoreWarePropertys(GetWareQuotByWareId(wareId));
				}
			}
		}

		/// <summary>
		/// Asks for the current and historical trend, starting at 0 with IPRConfig.ReqKLineCount
		/// items, when the data source holds 20 or fewer points for the ware and period; otherwise
		/// it redraws from what is cached.
		/// </summary>
		public void QuotWareTrend(string wareId, short period, uint start, short count)
		{
			PELVONORLog.Info(
				"行情 STEP4 >>>> 行情分时数据请求{wareId:" + wareId + "|Period:" + period + "}");
			List<INBKLineItemModel> trend =
				PELVONORDataSourceCenter.SharedInstance.GetTrend(wareId,
					period);
			if (trend == null || trend.Count == 0 || trend.Count <= 20)
			{
				IPRRequstManager.SharedQuotRequestManager.QuotWareTrend(wareId,
					period,
					0u, (short)IPRConfig.ReqKLineCount);
				IPRRequstManager.SharedQuotRequestManager.QuotWareTrendHistory
					(wareId,
						period,
						0u, (short)IPRConfig.ReqKLineCount);
			}
			else
			{
				ReloadAnalysisControl(wareId);
			}
		}

		/// <summary>
		/// Requests the current trend only when the data source already returns a current-day list,
		/// even an empty one; a null list sends nothing.
		/// </summary>
		public void QuotOnlyWareTrend(string wareId, short period, uint start, short count)
		{
			PELVONORLog.Info(
				"行情 STEP4 >>>> 行情分时数据请求{wareId:" + wareId + "|Period:" + period + "}");
			List<INBKLineItemModel> currentDayTrend = PELVONORDataSourceCenter.SharedInstance.GetCurrentDayTrend(wareId,
				period);
			if (currentDayTrend != null)
			{
				IPRRequstManager.SharedQuotRequestManager.QuotWareTrend(wareId,
					period,
					0u, (short)IPRConfig.ReqKLineCount);
			}
		}

		/// <summary>
		/// Turns a JSON trend reply into chart items and appends them to the data source. A blank
		/// reply returns without a redraw.
		/// </summary>
		public void HandleQuotWareTrend(string txt)
		{
			string wareId = null;
			warelist warelist = new warelist();
			List<INBKLineItemModel> list = new List<INBKLineItemModel>();
			if (!string.IsNullOrEmpty(txt))
			{
				warelist = txt.JsonToObject<warelist>(typeof(warelist));
				// The rep field must split on '_' into exactly four parts: part 2 is the ware id
				// looked up in WaresDic, and part 3 is the period. Any other shape, or an id not in
				// WaresDic, skips the append but still triggers a redraw, with a null id.
				string[] repParts = warelist.rep.Split('_');
				if (repParts.Length == 4 && SharedInstance.WaresDic.ContainsKey(repParts[2]))
				{
					// The stored id comes from the init record's m_cWare field, not from the rep
					// text itself.
					wareId = IPRUtil.StringFromCharArray(SharedInstance.WaresDic[repParts[2]]
						.m_cWare);
					// The period is parsed outside any try, so a non-numeric part throws to the
					// caller.
					int period = Convert.ToInt32(repParts[3]);
					foreach (DataItem datum in warelist.data)
					{
						// Date is ctmfmt parsed as a DateTime, written as yyyyMMdd and read back
						// as an integer. Amount is price times volume, UpGad is price minus open,
						// and PrePrice is the item's own close.
						list.Add(new INBKLineItemModel
						{
							Date =
								(uint)Convert.ToInt32(Convert
									.ToDateTime(datum.ctmfmt)
									.ToString("yyyyMMdd")),
							Time = datum.time,
							High = datum.high,
							Low = datum.low,
							Open = datum.open,
							Close = datum.close,
							Volume = datum.volume,
							Amount = datum.price *
							         datum.volume,
							UpGad = datum.price - Convert.ToInt32(datum.open),
							Increase =
								Convert.ToInt32(datum.wave),
							Turnove =
								Convert.ToInt32(datum.Turnove),
							PrePrice = (int)datum.close,
							TotalShare = datum.TotalShare
						});
					}
					// Items are ordered by Date alone before they are appended.
					list.Sort((INBKLineItemModel a, INBKLineItemModel b) =>
					{
						return
							a.Date.CompareTo(b.Date);
					});
					PELVONORDataSourceCenter.SharedInstance.AppendTrend(wareId, period, list);
				}
				// Runs even when the rep check failed, in which case wareId is still null.
				ReloadAnalysisControl(wareId);
			}
		}

		/// <summary>
		/// Turns a binary trend reply into chart items. Any exception is logged, and a redraw
		/// follows either way.
		/// </summary>
		public void HandleQuotWareTrend(byte[] bytes)
		{
			string wareId = null;
			try
			{
				List<INBKLineItemModel> list = new List<INBKLineItemModel>();
				QC_WARE_TREND_ANSW response = (QC_WARE_TREND_ANSW
						)IPRUtil
					.BytesToStruct(
						bytes, typeof(QC_WARE_TREND_ANSW));
				wareId = IPRUtil.StringFromCharArray(response.m_cWare);
				ushort period = response.m_nPeriod;
				int headerSize = IPRUtil.SizeOfStruct(typeof(QC_WARE_TREND_ANSW));
				int recordSize =
					IPRUtil.SizeOfStruct(
						typeof
						(QC_WARE_TREND_ANSW.WareTrend));
				// Records follow the header at a fixed stride of recordSize bytes, m_nCount of
				// them.
				for (int i = 0; i < response.m_nCount; i++)
				{
					byte[] record = new byte[recordSize];
					Array.ConstrainedCopy(bytes, headerSize + i * recordSize, record, 0, recordSize);
					QC_WARE_TREND_ANSW.WareTrend wareTrend = (QC_WARE_TREND_ANSW.WareTrend
						)IPRUtil.BytesToStruct(record, typeof(QC_WARE_TREND_ANSW
						.WareTrend));
					// Records with a zero date are skipped.
					if (wareTrend.m_nDate != 0)
					{
						list.Add(new INBKLineItemModel
						{
							Date = wareTrend.m_nDate,
							Time = wareTrend.m_nTime,
							High = wareTrend.m_nHighPrice,
							Low = wareTrend.m_nLowPrice,
							Open = wareTrend.m_nOpenPrice,
							Close = wareTrend.m_nClosePrice,
							Volume = wareTrend.m_nQuantity,
							Amount = wareTrend.m_nMoney,
							UpGad = wareTrend.m_nUpGad,
							Increase = wareTrend.m_nIncrease,
							Turnove = wareTrend.m_nTurnove,
							PrePrice = wareTrend.m_nPrePrice,
							TotalShare = wareTrend.m_nTotalShare
						});
					}
				}
				list.Sort((INBKLineItemModel a, INBKLineItemModel b) =>
				{
					return a.Date.CompareTo(
						b.Date);
				});
				PELVONORDataSourceCenter.SharedInstance.AppendTrend(wareId, period,
					list);
			}
			catch (Exception ex)
			{
				PELVONORLog.Info("QuotWareTrendResult:" + ex);
			}
			// Outside the try, so a failed parse still redraws; if the failure came before the
			// ware id was read, the id passed is null.
			ReloadAnalysisControl(wareId);
		}

		/// <summary>
		/// Passes the request straight to the quote request manager; the reply arrives elsewhere.
		/// </summary>
		public void QuotWareTrendHistory(string ware, short period, uint start, short count)
		{
			IPRRequstManager.SharedQuotRequestManager.QuotWareTrendHistory(ware,
				period, start,
				count);
		}

		/// <summary>
		/// Passes the tick request straight to the quote request manager; HandleWareTickData takes
		/// the reply.
		/// </summary>
		public void SelectWareTick(string ware, short direct, uint start, short count)
		{
			IPRRequstManager.SharedQuotRequestManager.SelectWareTick(ware,
				direct, start,
				count);
		}

		/// <summary>
		/// Adds a page of ticks to the ware's list, then updates the tick view and passes the
		/// reply's total to SelectWareTickByPage.
		/// </summary>
		internal void HandleWareTickData(byte[] data)
		{
			int headerSize = IPRUtil.SizeOfStruct(typeof(QC_WARE_TICK_ANSW));
			int tickSize = IPRUtil.SizeOfStruct(typeof(QC_WARE_TICK_ANSW.WareTick));
			QC_WARE_TICK_ANSW response = (QC_WARE_TICK_ANSW)IPRUtil.BytesToStruct(data, typeof(QC_WARE_TICK_ANSW));
			string wareId = IPRUtil.StringFromCharArray(response.m_cWare);
			WareTickListModel wareTickListModel = GetWareTickListOfWare(wareId);
			// The first reply for a ware creates the list from its total, start and count; later
			// replies only add ticks to that same list.
			if (wareTickListModel == null)
			{
				wareTickListModel = new WareTickListModel(wareId, response.m_nTotal, response.m_nStart, response.m_nCount);
				TickListMap[wareId] = wareTickListModel;
			}
			// Reads at most m_nCount ticks and never past the last whole record in the buffer.
			for (int i = 0; (long)i < (long)response.m_nCount && (long)headerSize + (long)(i + 1) * tickSize <= data.Length; i++)
			{
				byte[] record = new byte[tickSize];
				Array.ConstrainedCopy(data, headerSize + i * tickSize, record, 0, tickSize);
				QC_WARE_TICK_ANSW.WareTick tick = (QC_WARE_TICK_ANSW.WareTick)IPRUtil.BytesToStruct(record, typeof(QC_WARE_TICK_ANSW.WareTick));
				wareTickListModel.Add(tick);
			}
			// Without a chart page the ticks are still stored, but no view is told.
			if (KLineCtrl != null)
			{
				KLineCtrl.UpdateTickControl(wareId);
				KLineCtrl.SelectWareTickByPage(wareId, response.m_nTotal);
			}
			CCLog.Info("接收到成交明细记录1 --> " + wareTickListModel);
		}

		internal WareTickListModel GetWareTickListOfWare(string wareId)
		{
			if (TickListMap.ContainsKey(wareId))
			{
				return TickListMap[wareId];
			}
			return null;
		}

		/// <summary>
		/// Rebuilds the quote rows from WareQuotDic and returns the new collection that replaces
		/// CoreWareList.
		/// </summary>
		internal ObservableCollection<CoreWareModel> ParserWareQuotInfo()
		{
			CoreWareList = null;
			CoreWareList = new ObservableCollection<CoreWareModel>();
			// WareQuotDic is rebuilt from its entries sorted by ware id and assigned as a new
			// dictionary object before the rows are built.
			WareQuotDic = WareQuotDic.OrderBy((KeyValuePair<string, WareQuotModel> o) => o.Key).ToDictionary((KeyValuePair<string, WareQuotModel> o) => o.Key, (KeyValuePair<string, WareQuotModel> p) => p.Value);
			foreach (WareQuotModel value in WareQuotDic.Values)
			{
				CoreWareModel coreWareModel = new CoreWareModel();
				coreWareModel.M_cWare = value.m_cWare;
				coreWareModel.M_nWareName = GetWareNameByWareId(coreWareModel.M_cWare);
				// A ware with a quote but no entry in WaresDic raises an alert here and gets
				// default init info.
				QC_INIT_WARE_ANSW.Ware initInfo = GetWareByWareId(coreWareModel.M_cWare);
				coreWareModel.SetWareInitInfo(initInfo);
				coreWareModel.SetCoreWarePropertys(value);
				CoreWareList.Add(coreWareModel);
			}
			return CoreWareList;
		}

		/// <summary>
		/// Linear search of CoreWareList by ware id; returns null before the list is built or when
		/// the id is null.
		/// </summary>
		internal CoreWareModel GetWareModelWithWareId(string wareId)
		{
			if (CoreWareList != null && wareId != null)
			{
				foreach (CoreWareModel coreWare in CoreWareList)
				{
					if (wareId.Equals(coreWare.M_cWare))
					{
						return coreWare;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Redraws only the chart for the ware, and only when a chart page is set.
		/// </summary>
		private void ReloadAnalysisControl(string wareId)
		{
			if (KLineCtrl != null)
			{
				KLineCtrl.UpdateKLineControl(wareId);
			}
		}

		/// <summary>
		/// Redraws the chart and tick view for the ware, and also the main window's tick grid when
		/// that window is set.
		/// </summary>
		private void ReloadAnalysisAndTickControl(string wareId)
		{
			if (KLineCtrl != null)
			{
				KLineCtrl.UpdateKLineControl(wareId);
				KLineCtrl.UpdateTickControl(wareId);
			}
			if (MainWindow != null)
			{
				MainWindow.UpdateTickGridData();
			}
		}

		/// <summary>
		/// Hands the run status to the main window; without a window the call does nothing.
		/// </summary>
		public void UpdateStatus(int run)
		{
			if (MainWindow != null)
			{
				MainWindow.UpdateRunStatus(run);
			}
		}

		public void UpdateViews()
		{
		}

		public string UserName
		{
			get;
			set;
		}

		public string PassWord
		{
			get;
			set;
		}

		public string FunPassWord
		{
			get;
			set;
		}

		public long TraderId
		{
			get;
			set;
		}

		public IPRMainWindow MainWindow
		{
			get;
			set;
		}

		public CheckUpdateWindow CheckUpdateWindow
		{
			get;
			set;
		}

		internal int CurrentQSTime
		{
			get;
			set;
		}

		internal bool isRecon
		{
			get;
			set;
		}

		public IPRLoginWindow IPRLoginWindow
		{
			get;
			set;
		}

		internal List<AccountMoneyResult> AccountMoneyList
		{
			get;
			set;
		}

		public UserInfo userInfo
		{
			get;
			set;
		}

		public BindingList<CustomComboBoxItem> SupportBanks
		{
			get;
			set;
		}

		internal int CurrentTradeDate
		{
			get;
			set;
		}

		internal int CurrentDate
		{
			get;
			set;
		}

		/// <summary>
		/// Repeats the current ware's last quote at the given time through AppendRepairWareQout.
		/// PrePrice is set to the new price, and the previous totals are handed to the data source
		/// first.
		/// </summary>
		public void AppendIdleWareQuot(int time)
		{
			string currentShowWareId = CurrentShowWareId;
			WareQuotModel wareQuotByWareId = GetWareQuotByWareId(currentShowWareId);
			if (wareQuotByWareId != null)
			{
				PELVONORDataSourceCenter.SharedInstance.nLastContQty = wareQuotByWareId.m_nContQty;
				PELVONORDataSourceCenter.SharedInstance.nLastContMoney = wareQuotByWareId.m_nMoney;
				PELVONORWareQuot pelvoNorWareQuot = new PELVONORWareQuot();
				pelvoNorWareQuot.Date = (int)wareQuotByWareId.m_nDate;
				pelvoNorWareQuot.Time = time;
				pelvoNorWareQuot.WareId = currentShowWareId;
				pelvoNorWareQuot.NewPrice = (int)wareQuotByWareId.m_nNewPrice;
				pelvoNorWareQuot.PrePrice = (int)wareQuotByWareId.m_nNewPrice;
				pelvoNorWareQuot.ContQty = (int)wareQuotByWareId.m_nContQty;
				pelvoNorWareQuot.Money = (int)wareQuotByWareId.m_nMoney;
				// A quote with no date takes the data source's TraderDate instead.
				if (pelvoNorWareQuot.Date == 0)
				{
					pelvoNorWareQuot.Date = PELVONORDataSourceCenter.SharedInstance.TraderDate;
				}
				// With no trade yet the previous price fills both prices; a NewPrice of 0 with a
				// PrePrice of 3500 sends 3500 for both.
				if (pelvoNorWareQuot.NewPrice == 0)
				{
					pelvoNorWareQuot.PrePrice = (int)wareQuotByWareId.m_nPrePrice;
					pelvoNorWareQuot.NewPrice = (int)wareQuotByWareId.m_nPrePrice;
				}
				pelvoNorWareQuot.TotalShare = wareQuotByWareId.m_nTotalShare;
				PELVONORDataSourceCenter.SharedInstance.AppendRepairWareQout(pelvoNorWareQuot);
				ReloadAnalysisControl(currentShowWareId);
			}
		}
	}
}
