// Stand-in (stubs/TradeServer): the state of the stand-in servers, not a real market. It is loaded
// from data.json beside the program and lives in memory only. Prices and money are in thousandths and
// quantities in units, as the program's orders carry them. An order is matched against the last
// price alone: a buy at or above it, a sell at or below it, or a market order, trades at once at its
// own price (a market order at the last price); any other order rests until it is cancelled.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using PELVONORCipher;
using TradeClient.NetWork.IPRCommunication;
using TradeClient.Utils;

namespace TradeServer
{
    public class Section { public int Start; public int Minutes; public int Type; }

    public class Market { public int Id; public string Name; }

    public class Ware
    {
        public string Id; public string Name; public short Market; public int Lot; public int MinUnit; public int MaxQty;
        public int Tick; public uint UpLimit; public uint DownLimit; public string BrokerageFlag; public int Brokerage;
        public uint PrePrice; public long TotalShare;
    }

    /// <summary>One trade of a ware; Day is counted from today (0 today, -1 yesterday) in the data file.</summary>
    public class Tick { public string Ware; public int Day; public uint Time; public uint Price; public long Qty; public uint Date; }

    public class Order
    {
        public uint No; public uint Date; public uint Time; public string Ware; public char Side; public uint Price;
        public long Qty; public long Filled; public long Frozen; public long Brokerage;
    }

    public class Deal
    {
        public uint No; public uint OrderNo; public uint Date; public uint Time; public string Ware; public char Side;
        public uint Price; public long Qty; public long Brokerage;
    }

    public class Account
    {
        public string User; public string Password; public string FundPassword; public long TraderId;
        public bool FirstLogin; public bool FirstInout; public long Cash; public Dictionary<string, long> Positions = new();
        public int SignType; public int SignState; public JsonObject Info = new(); public List<JsonObject> Contacts = new();

        // What the program sends for a password is its MD5-16 text; the state keeps that, so a
        // changed password (which arrives only in that form) is the one the next login needs.
        public string PasswordMd5; public string FundPasswordMd5;
        public long Credit; public long InMoney; public long OutMoney; public long BrokerageToday;
        public List<Order> Orders = new(); public List<Order> Cancels = new(); public List<Deal> Deals = new();
        public List<JsonObject> InOut = new(); public List<JsonObject> Pickups = new(); public List<JsonObject> Subscriptions = new();

        public long Frozen => Orders.Sum(o => o.Frozen);
        public long FreeCash => Cash - Frozen;

        /// <summary>Units held that no resting sell order holds.</summary>
        public long Available(string ware)
        {
            long held;
            Positions.TryGetValue(ware, out held);
            return held - Orders.Where(o => o.Ware == ware && o.Side == 'S').Sum(o => o.Qty - o.Filled);
        }
    }

    public class QuoteAccount { public string User; public string Password; }

    public class Data
    {
        public int HttpPort; public int WebSocketPort; public int TradePort; public int QuotePort; public long FirmId;
        public string OtaVersion; public string UpdateUrl;
        public QuoteAccount QuoteAccount; public int StepMin; public List<Section> Sections; public List<Market> Markets;
        public List<Ware> Wares; public List<Tick> Ticks; public List<Account> Accounts; public string PushMessage;
        public JsonArray Firms; public JsonArray Banks; public JsonArray Messages; public JsonArray ShareInfo;
        public JsonArray Issues; public JsonArray Packages; public JsonArray Houses;
    }

    public static class Store
    {
        /// <summary>Every request is answered under this lock.</summary>
        public static readonly object Gate = new object();
        public static Data Data;
        private static uint lastNo = 1000;

        public static uint Today => uint.Parse(DateTime.Now.ToString("yyyyMMdd"));
        public static uint Now => uint.Parse(DateTime.Now.ToString("HHmmss"));
        public static uint NextNo() => ++lastNo;

        public static void Load(string path)
        {
            var options = new JsonSerializerOptions { IncludeFields = true, PropertyNameCaseInsensitive = true, ReadCommentHandling = JsonCommentHandling.Skip };
            Data = JsonSerializer.Deserialize<Data>(File.ReadAllText(path), options);
            foreach (Tick t in Data.Ticks)
            {
                t.Date = uint.Parse(DateTime.Today.AddDays(t.Day).ToString("yyyyMMdd"));
            }
            Data.Ticks = Data.Ticks.OrderBy(t => t.Date).ThenBy(t => t.Time).ToList();
            foreach (Account a in Data.Accounts)
            {
                a.PasswordMd5 = EncryptUtils.ToMD5Encrypt16(a.Password);
                a.FundPasswordMd5 = EncryptUtils.ToMD5Encrypt16(a.FundPassword);
                a.Credit = a.Cash;
            }
            foreach (JsonNode issue in Data.Issues)
            {
                // An issue's sale starts Day days from today (as a tick's day) and lasts Saledays days.
                DateTime begin = DateTime.Today.AddDays((int)issue["Day"]);
                issue["BeginDate"] = int.Parse(begin.ToString("yyyyMMdd"));
                issue["Endtime"] = int.Parse(begin.AddDays(Math.Max(1, (int)issue["Saledays"]) - 1).ToString("yyyyMMdd"));
            }
        }

        public static Ware FindWare(string id) => Data.Wares.FirstOrDefault(w => w.Id == id);
        public static Account FindAccount(long traderId) => Data.Accounts.FirstOrDefault(a => a.TraderId == traderId);
        public static Account FindUser(string user) => Data.Accounts.FirstOrDefault(a => a.User == user);

        /// <summary>The text inside AES blocks (or their Base64), as the program sends a password: its MD5-16 text, or at registration the password itself.</summary>
        public static string Decrypt(byte[] block) => Encoding.ASCII.GetString(INBAES.DecryptWithByteArray(block)).TrimEnd('\0');
        public static string Decrypt(string base64)
        {
            try { return INBAES.DecryptWithBase64String(base64).TrimEnd('\0'); }
            catch (FormatException) { return null; }
        }

        #region 交易 (orders)

        public static long BrokerageOf(Ware w, uint price, long qty)
        {
            return w.BrokerageFlag == "A" ? w.Brokerage : price * qty * w.Brokerage / 100000;
        }

        /// <summary>
        /// An order or cancel as TC_ORDER_REQ carries it; the answer's m_nOrderNo is 0 and m_nRet
        /// the reason when it is refused (the codes CoreOrderControl.HandleDoOrder shows).
        /// </summary>
        public static TC_ORDER_ANSW PlaceOrder(Account a, TC_ORDER_REQ req, List<Ware> moved)
        {
            TC_ORDER_ANSW answ = new TC_ORDER_ANSW();
            if (req.m_cBuyOrSal == 'C')
            {
                Order target = a.Orders.FirstOrDefault(o => o.No == req.m_nSerialNo);
                if (target == null || target.Filled == target.Qty)
                {
                    answ.m_nRet = target == null ? 8u : 15u;
                    return answ;
                }
                a.Orders.Remove(target);
                target.Frozen = 0;
                a.Cancels.Add(target);
                moved.Add(FindWare(target.Ware));
                answ.m_nOrderNo = NextNo();
                return answ;
            }
            Ware w = FindWare(IPRUtil.StringFromCharArray(req.m_cWare));
            long qty = req.m_nQuotity;
            uint price = req.m_nOrderType == 1 ? LastPrice(w) : req.m_nPrice;
            answ.m_nRet = w == null ? 1u
                : req.m_cBuyOrSal != 'B' && req.m_cBuyOrSal != 'S' ? 6u
                : req.m_nOrderType != 0 && req.m_nOrderType != 1 ? 7u
                : qty <= 0 || qty > (long)w.MaxQty * w.Lot ? 9u
                : qty % ((long)w.Lot * Math.Max(1, w.MinUnit)) != 0 ? 10u
                : w.Tick > 0 && price % w.Tick != 0 ? 11u
                : price < w.DownLimit || price > w.UpLimit ? 12u
                : req.m_cBuyOrSal == 'S' && a.Available(w.Id) < qty ? 13u
                : req.m_cBuyOrSal == 'B' && a.FreeCash < price * qty + BrokerageOf(w, price, qty) ? 22u
                : 0u;
            if (answ.m_nRet != 0)
            {
                return answ;
            }
            Order order = new Order { No = NextNo(), Date = Today, Time = Now, Ware = w.Id, Side = req.m_cBuyOrSal, Price = price, Qty = qty };
            a.Orders.Add(order);
            uint last = LastPrice(w);
            if (req.m_nOrderType == 1 || (order.Side == 'B' ? price >= last : price <= last))
            {
                Fill(a, order, w);
            }
            else if (order.Side == 'B')
            {
                order.Frozen = price * qty + BrokerageOf(w, price, qty);
            }
            moved.Add(w);
            answ.m_nOrderNo = order.No;
            return answ;
        }

        /// <summary>
        /// The time of day a trade is stamped with: the clock in a trading section,
        /// outside every section the last trading minute before it, or before the open the first
        /// section's first minute, so that every tick and bar lies in a section.
        /// </summary>
        private static uint TradeTime(uint hhmmss)
        {
            int seconds = Seconds(hhmmss);
            Section before = Data.Sections.LastOrDefault(s => s.Start <= seconds);
            int end = before == null ? 0 : before.Start + before.Minutes * 60;
            return before == null ? Clock(Data.Sections[0].Start) : seconds < end ? hhmmss : Clock(end - 60);
        }

        private static void Fill(Account a, Order order, Ware w)
        {
            long money = order.Price * order.Qty;
            long brokerage = BrokerageOf(w, order.Price, order.Qty);
            order.Filled = order.Qty;
            order.Brokerage = brokerage;
            a.Cash += order.Side == 'B' ? -money - brokerage : money - brokerage;
            a.BrokerageToday += brokerage;
            long held;
            a.Positions.TryGetValue(w.Id, out held);
            a.Positions[w.Id] = held + (order.Side == 'B' ? order.Qty : -order.Qty);
            uint time = TradeTime(order.Time);
            a.Deals.Add(new Deal { No = NextNo(), OrderNo = order.No, Date = order.Date, Time = time, Ware = w.Id, Side = order.Side, Price = order.Price, Qty = order.Qty, Brokerage = brokerage });
            Data.Ticks.Add(new Tick { Ware = w.Id, Date = order.Date, Time = time, Price = order.Price, Qty = order.Qty });
        }

        public static TC_ORDER_QUERY_ANSW.COrder OrderRecord(Order o)
        {
            return new TC_ORDER_QUERY_ANSW.COrder
            {
                m_nDate = o.Date, m_nSerialNo = o.No, m_cWareID = o.Ware.CopyToCharArray(0, 12), m_nPrice = o.Price,
                m_nQuotity = (uint)o.Qty, m_nContNum = (uint)o.Filled, m_nBailMoney = o.Frozen, m_nBrokerage = o.Brokerage, m_nTime = o.Time,
                m_cBuyOrSal = o.Side, m_cOpenOrFlat = 'A'
            };
        }

        public static TC_TRADER_MONEY_ANSW Money(Account a)
        {
            Deal lastDeal = a.Deals.LastOrDefault();
            return new TC_TRADER_MONEY_ANSW
            {
                m_nTrader = a.TraderId, m_nBalance = a.Cash, m_nCredit = a.Credit, m_nInMoney = a.InMoney, m_nOutMoney = a.OutMoney,
                m_nBrokerage = a.BrokerageToday, m_nTempBail = a.Frozen, m_nRemain = a.FreeCash, m_nCanUseMoney = a.FreeCash,
                m_nCanOutMoney = a.FreeCash, m_nLastTradeDate = lastDeal?.Date ?? 0, m_nLastTradeTime = lastDeal?.Time ?? 0,
                m_nTotalMarket = a.Positions.Sum(p => FindWare(p.Key) == null ? 0 : LastPrice(FindWare(p.Key)) * p.Value),
                // 买入占用: the money resting buys hold; 卖出占用: the value of the units resting sells hold, at their prices.
                m_nBuyContMoney = a.Orders.Where(o => o.Side == 'B').Sum(o => o.Frozen),
                m_nSaleContMoney = a.Orders.Where(o => o.Side == 'S').Sum(o => o.Price * (o.Qty - o.Filled))
            };
        }

        #endregion

        #region 行情 (quotes, bars, ticks)

        public static uint LastPrice(Ware w)
        {
            Tick last = Data.Ticks.LastOrDefault(t => t.Ware == w.Id && t.Date == Today);
            return last?.Price ?? w.PrePrice;
        }

        /// <summary>Units of one side of trades as the program counts volume: both sides, in lots.</summary>
        public static long BothSidesLots(Ware w, long units) => w.Lot == 0 ? 0 : 2 * units / w.Lot;

        public static List<Tick> TodayOf(Ware w) => TicksOf(w).Where(t => t.Date == Today).ToList();

        /// <summary>
        /// The trades of a ware, every day's, oldest first. An index (market 0) has one for each
        /// trade of the wares of the other markets, of its lots, at the index's value after it: the
        /// index's previous close times those wares' value (price times total shares, each at its
        /// last trade) over their value at their previous closes.
        /// </summary>
        public static List<Tick> TicksOf(Ware w)
        {
            if (w.Market != 0)
            {
                return Data.Ticks.Where(t => t.Ware == w.Id).ToList();
            }
            List<Ware> parts = Data.Wares.Where(p => p.Market != 0).ToList();
            Dictionary<string, uint> prices = parts.ToDictionary(p => p.Id, p => p.PrePrice);
            decimal Value() => parts.Sum(p => (decimal)prices[p.Id] * p.TotalShare);
            decimal before = Value();
            List<Tick> ticks = new List<Tick>();
            foreach (Tick t in Data.Ticks.Where(t => prices.ContainsKey(t.Ware)))
            {
                prices[t.Ware] = t.Price;
                int lot = FindWare(t.Ware).Lot;
                uint value = before == 0 ? w.PrePrice : (uint)(w.PrePrice * Value() / before);
                ticks.Add(new Tick { Ware = w.Id, Date = t.Date, Time = t.Time, Price = value, Qty = lot == 0 ? 0 : t.Qty / lot });
            }
            return ticks;
        }

        /// <summary>
        /// Today's quote of a ware; volume and money count both sides of a trade, as the program
        /// expects (the program divides the volume by the lot), 外盘/内盘 both sides in lots; the
        /// five bids and offers and 委差 in lots, as the program shows them and its order form counts
        /// them. An index's money is that of the trades it follows.
        /// </summary>
        public static QC_WARE_QUOT_ANSW.WareQuot Quote(Ware w)
        {
            List<Tick> today = TodayOf(w);
            uint last = today.LastOrDefault()?.Price ?? w.PrePrice;
            long qty = today.Sum(t => t.Qty);
            long money = (w.Market == 0 ? Data.Ticks.Where(t => t.Date == Today && FindWare(t.Ware).Market != 0) : today).Sum(t => t.Price * t.Qty);
            List<Order> resting = Data.Accounts.SelectMany(a => a.Orders).Where(o => o.Ware == w.Id && o.Filled < o.Qty).ToList();
            var bids = resting.Where(o => o.Side == 'B').GroupBy(o => o.Price).OrderByDescending(g => g.Key).Take(5).ToList();
            var offers = resting.Where(o => o.Side == 'S').GroupBy(o => o.Price).OrderBy(g => g.Key).Take(5).ToList();
            uint[] Level(IEnumerable<uint> values) => values.Concat(Enumerable.Repeat(0u, 5)).Take(5).ToArray();
            long Lots(IEnumerable<Order> level) => level.Sum(o => o.Qty - o.Filled) / Math.Max(1, w.Lot);
            long bidQty = bids.Sum(Lots), offerQty = offers.Sum(Lots);
            // 外盘 and 内盘: trades at a rise from the trade before (the first from the previous
            // close) and at a fall; a trade at an unchanged price keeps the side of the one before.
            long outer = 0, inner = 0;
            bool up = true;
            uint before = w.PrePrice;
            foreach (Tick t in today)
            {
                up = t.Price == before ? up : t.Price > before;
                outer += up ? t.Qty : 0;
                inner += up ? 0 : t.Qty;
                before = t.Price;
            }
            // 量比: today's volume a trading minute so far over that of the last five days with
            // trades, rounded to a whole number, as the program shows it.
            int seconds = Seconds(Now);
            int elapsed = Math.Max(1, Data.Sections.Sum(s => Math.Clamp((seconds - s.Start) / 60, 0, s.Minutes)));
            List<long> days = Data.Ticks.Where(t => t.Ware == w.Id && t.Date < Today).GroupBy(t => t.Date).Select(g => g.Sum(t => t.Qty)).TakeLast(5).ToList();
            double perMinute = days.Sum() / (double)Math.Max(1, days.Count * Data.Sections.Sum(s => s.Minutes));
            return new QC_WARE_QUOT_ANSW.WareQuot
            {
                m_nDate = Today, m_nTime = today.LastOrDefault()?.Time ?? 0, m_cWare = w.Id.CopyToCharArray(0, 12),
                m_nPrePrice = w.PrePrice, m_nOpenPrice = today.FirstOrDefault()?.Price ?? 0,
                m_nHighPrice = today.Count > 0 ? today.Max(t => t.Price) : 0, m_nLowPrice = today.Count > 0 ? today.Min(t => t.Price) : 0,
                m_nNewPrice = last, m_nContQty = 2 * qty, m_nMoney = 2 * money,
                m_nUpGad = (int)last - (int)w.PrePrice, m_nIncrease = Percent((long)last - w.PrePrice, w.PrePrice),
                m_nTurnove = Percent(qty, w.TotalShare), m_nCurrent = (int)(today.LastOrDefault()?.Qty ?? 0),
                m_nAvgPrice = qty == 0 ? 0 : (int)(today.Sum(t => t.Price * t.Qty) / qty),
                m_nBidPrice = Level(bids.Select(g => g.Key)), m_nBidQty = Level(bids.Select(g => (uint)Lots(g))),
                m_nOfferPrice = Level(offers.Select(g => g.Key)), m_nOfferQty = Level(offers.Select(g => (uint)Lots(g))),
                m_nCirculationShare = w.TotalShare, m_nTotalShare = w.TotalShare,
                m_nVolumeRatio = perMinute == 0 ? 0 : (int)Math.Round(qty / (double)elapsed / perMinute),
                m_nCommittee = bidQty + offerQty == 0 ? 0 : (int)((bidQty - offerQty) * 1000000 / (bidQty + offerQty)),
                m_nDiffEntrust = (int)(bidQty - offerQty), m_nOuter = (int)BothSidesLots(w, outer), m_nInner = (int)BothSidesLots(w, inner)
            };
        }

        /// <summary>part / whole in percent, in thousandths: 1 of 100 gives 1000.</summary>
        public static int Percent(long part, long whole) => whole == 0 ? 0 : (int)(part * 100000 / whole);

        /// <summary>
        /// The bars of a ware for a period in minutes (1500 day, 1600 week, 1700 month), those of the
        /// period today falls in (today's minutes, this week) or the earlier ones, oldest first: a
        /// minute bar starts at its trading section's start plus whole periods, as the chart counts them.
        /// Volume and money count both sides of a trade, the volume in lots, as the quote the chart
        /// folds into its last bar.
        /// </summary>
        public static List<QC_WARE_TREND_ANSW.WareTrend> Bars(Ware w, int period, bool current)
        {
            var bars = new List<QC_WARE_TREND_ANSW.WareTrend>();
            uint prev = w.PrePrice, now = PeriodDate(period, Today);
            foreach (var g in TicksOf(w).GroupBy(t => ((ulong)PeriodDate(period, t.Date) << 32) | PeriodTime(period, t.Time)))
            {
                uint close = g.Last().Price;
                long qty = g.Sum(t => t.Qty);
                var bar = new QC_WARE_TREND_ANSW.WareTrend
                {
                    m_nDate = (uint)(g.Key >> 32), m_nTime = (uint)g.Key, m_nOpenPrice = g.First().Price, m_nClosePrice = close,
                    m_nHighPrice = g.Max(t => t.Price), m_nLowPrice = g.Min(t => t.Price), m_nQuantity = BothSidesLots(w, qty),
                    m_nMoney = 2 * g.Sum(t => t.Price * t.Qty), m_nUpGad = (int)close - (int)prev, m_nIncrease = Percent((long)close - prev, prev),
                    m_nTurnove = Percent(qty, w.TotalShare), m_nPrePrice = (int)prev, m_nTotalShare = w.TotalShare
                };
                if ((bar.m_nDate == now) == current)
                {
                    bars.Add(bar);
                }
                prev = close;
            }
            return bars;
        }

        private static uint PeriodTime(int period, uint hhmmss)
        {
            if (period >= 1500)
            {
                return 0;
            }
            int seconds = Seconds(hhmmss);
            Section section = Data.Sections.FirstOrDefault(s => seconds >= s.Start && seconds < s.Start + s.Minutes * 60);
            int start = section?.Start ?? 0;
            int begin = start + (seconds - start) / (Math.Max(1, period) * 60) * (Math.Max(1, period) * 60);
            return Clock(begin);
        }

        private static int Seconds(uint hhmmss) => (int)(hhmmss / 10000 * 3600 + hhmmss / 100 % 100 * 60 + hhmmss % 100);

        private static uint Clock(int seconds) => (uint)(seconds / 3600 * 10000 + seconds / 60 % 60 * 100 + seconds % 60);

        private static uint PeriodDate(int period, uint yyyymmdd)
        {
            DateTime day = DateTime.ParseExact(yyyymmdd.ToString(), "yyyyMMdd", null);
            day = period == 1700 ? day.AddDays(1 - day.Day) : period == 1600 ? day.AddDays(-(((int)day.DayOfWeek + 6) % 7)) : day;
            return uint.Parse(day.ToString("yyyyMMdd"));
        }

        #endregion
    }
}
