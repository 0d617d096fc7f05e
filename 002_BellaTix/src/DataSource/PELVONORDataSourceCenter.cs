using System;
using System.Collections.Generic;

namespace BellaTix.DataSource
{
  /// <summary>
  /// The bar store of the chart: the bars of each ware and period, merged from the trend and
  /// history answers and moved by live quotes. Periods are the request codes: 1 to 240 are
  /// minutes (1 is also the intraday trend), 1500 day, 1600 week, 1700 month.
  /// </summary>
  public sealed class PELVONORDataSourceCenter
  {
    private static readonly PELVONORDataSourceCenter _sharedInstance = new PELVONORDataSourceCenter();

    private readonly Dictionary<string, Dictionary<int, List<INBKLineItemModel>>> _trends =
      new Dictionary<string, Dictionary<int, List<INBKLineItemModel>>>();

    public static PELVONORDataSourceCenter SharedInstance
    {
      get { return _sharedInstance; }
    }

    public bool IsIPR { get; set; }

    /// <summary>
    /// Cumulative quantity and money of the quote before the one handed to AppendWareQout.
    /// </summary>
    public long nLastContQty { get; set; }
    public long nLastContMoney { get; set; }

    public int TraderDate { get; set; }

    private readonly List<PELVONORTradeSection> _tradeSections = new List<PELVONORTradeSection>();

    public List<PELVONORTradeSection> TradeSectionList
    {
      get { return _tradeSections; }
    }

    /// <summary>
    /// The stored bars of the period, oldest first, or null when none have arrived.
    /// </summary>
    public List<INBKLineItemModel> GetTrend(string wareId, int period)
    {
      Dictionary<int, List<INBKLineItemModel>> periods;
      List<INBKLineItemModel> bars;
      if (wareId != null && _trends.TryGetValue(wareId, out periods) && periods.TryGetValue(period, out bars))
      {
        return bars;
      }
      return null;
    }

    /// <summary>
    /// The bars of the last trading day of the period; empty, never null, when there are none.
    /// </summary>
    public List<INBKLineItemModel> GetCurrentDayTrend(string wareId, int period)
    {
      List<INBKLineItemModel> bars = GetTrend(wareId, period);
      if (bars == null)
      {
        return new List<INBKLineItemModel>();
      }
      int first = bars.Count - 1;
      while (first > 0 && SameTradeDay(bars[first - 1], bars[first]))
      {
        first--;
      }
      return first < 0 ? new List<INBKLineItemModel>() : bars.GetRange(first, bars.Count - first);
    }

    /// <summary>
    /// Merges an answer into the stored bars: one bar per (Date, Time), the answer's bar winning,
    /// kept in (Date, Time) order.
    /// </summary>
    public void AppendTrend(string wareId, int period, List<INBKLineItemModel> items)
    {
      if (wareId == null || items == null)
      {
        return;
      }
      Dictionary<int, List<INBKLineItemModel>> periods;
      if (!_trends.TryGetValue(wareId, out periods))
      {
        periods = new Dictionary<int, List<INBKLineItemModel>>();
        _trends[wareId] = periods;
      }
      List<INBKLineItemModel> bars;
      if (!periods.TryGetValue(period, out bars))
      {
        bars = new List<INBKLineItemModel>();
        periods[period] = bars;
      }
      SortedDictionary<ulong, INBKLineItemModel> merged = new SortedDictionary<ulong, INBKLineItemModel>();
      foreach (INBKLineItemModel bar in bars)
      {
        merged[((ulong)bar.Date << 32) | bar.Time] = bar;
      }
      foreach (INBKLineItemModel bar in items)
      {
        merged[((ulong)bar.Date << 32) | bar.Time] = bar;
      }
      // The list is refilled in place, so a chart holding it sees the merged bars.
      bars.Clear();
      bars.AddRange(merged.Values);
    }

    /// <summary>
    /// Moves the last bar of every stored period of the ware with a live quote, or opens the
    /// next bar when the quote falls in a later period. Volume and amount grow by the rise of the
    /// cumulative quantity and money since nLastContQty and nLastContMoney. A repair quote (the
    /// idle time) only opens bars, flat at its price, and only inside the trading sections.
    /// </summary>
    public void AppendWareQout(PELVONORWareQuot quot, bool isRepair)
    {
      Dictionary<int, List<INBKLineItemModel>> periods;
      if (quot == null || quot.NewPrice <= 0 || quot.WareId == null || !_trends.TryGetValue(quot.WareId, out periods))
      {
        return;
      }
      long qty = isRepair ? 0 : Math.Max(0, quot.ContQty - nLastContQty);
      long money = isRepair ? 0 : Math.Max(0, quot.Money - nLastContMoney);
      uint price = (uint)quot.NewPrice;
      foreach (KeyValuePair<int, List<INBKLineItemModel>> pair in periods)
      {
        List<INBKLineItemModel> bars = pair.Value;
        if (bars.Count == 0)
        {
          continue;
        }
        INBKLineItemModel last = bars[bars.Count - 1];
        int time = PeriodTime(pair.Key, quot.Time);
        int order = 0;
        if (time >= 0)
        {
          int lastTime = PeriodTime(pair.Key, (int)last.Time);
          long key = (long)PeriodDate(pair.Key, quot.Date) * 1000000 + time;
          long lastKey = (long)PeriodDate(pair.Key, (int)last.Date) * 1000000 + (lastTime >= 0 ? lastTime : (int)last.Time);
          order = key.CompareTo(lastKey);
        }
        else if (isRepair)
        {
          // Outside the trading sections the idle time opens no bar.
          continue;
        }
        if (order > 0)
        {
          bars.Add(new INBKLineItemModel
          {
            Date = (uint)quot.Date,
            Time = (uint)time,
            Open = price,
            High = price,
            Low = price,
            Close = price,
            Volume = qty,
            Amount = money,
            UpGad = quot.UpGad,
            Increase = quot.Increase,
            Turnove = quot.Turnove,
            PrePrice = quot.PrePrice,
            TotalShare = quot.TotalShare
          });
        }
        else if (order == 0 && !isRepair)
        {
          last.High = Math.Max(last.High, price);
          last.Low = Math.Min(last.Low, price);
          last.Close = price;
          last.Volume += qty;
          last.Amount += money;
          last.UpGad = quot.UpGad;
          last.Increase = quot.Increase;
          last.Turnove = quot.Turnove;
          last.TotalShare = quot.TotalShare;
        }
      }
    }

    /// <summary>
    /// Carries the bars on to the server's idle time, so the chart moves when nothing trades.
    /// </summary>
    public void AppendRepairWareQout(PELVONORWareQuot quot)
    {
      AppendWareQout(quot, true);
    }

    /// <summary>
    /// The start (HHmmss) of the period that holds the time. Minute periods count from the start
    /// of the trading section that holds the time, or from midnight when no sections are known;
    /// -1 when sections are known and none holds it. Day, week and month give 0.
    /// </summary>
    private int PeriodTime(int period, int hhmmss)
    {
      if (period >= 1500)
      {
        return 0;
      }
      int seconds = Seconds(hhmmss);
      int start = 0;
      bool inSection = TradeSectionList.Count == 0;
      foreach (PELVONORTradeSection section in TradeSectionList)
      {
        if ((seconds - section.StartTime + 86400) % 86400 < section.SectMin * 60)
        {
          start = section.StartTime;
          inSection = true;
          break;
        }
      }
      if (!inSection)
      {
        return -1;
      }
      int length = Math.Max(1, period) * 60;
      int begin = (start + (seconds - start + 86400) % 86400 / length * length) % 86400;
      return begin / 3600 * 10000 + begin / 60 % 60 * 100 + begin % 60;
    }

    /// <summary>
    /// The date that names the period: the day itself, the Monday of its week, the first of its
    /// month.
    /// </summary>
    private static int PeriodDate(int period, int yyyymmdd)
    {
      if (period == 1700)
      {
        return yyyymmdd / 100 * 100 + 1;
      }
      if (period == 1600 && yyyymmdd > 10000000)
      {
        DateTime day = new DateTime(yyyymmdd / 10000, yyyymmdd / 100 % 100, yyyymmdd % 100);
        day = day.AddDays(-(((int)day.DayOfWeek + 6) % 7));
        return day.Year * 10000 + day.Month * 100 + day.Day;
      }
      return yyyymmdd;
    }

    /// <summary>
    /// Whether bar a and the bar b after it belong to one trading day. Within a day the clock,
    /// counted from the start of the first trading section, only rises; the date changes within
    /// a day only when a night session runs over midnight.
    /// </summary>
    private bool SameTradeDay(INBKLineItemModel a, INBKLineItemModel b)
    {
      int open = TradeSectionList.Count > 0 ? TradeSectionList[0].StartTime : 0;
      int sa = Seconds((int)a.Time);
      int sb = Seconds((int)b.Time);
      if ((sa - open + 86400) % 86400 >= (sb - open + 86400) % 86400)
      {
        return false;
      }
      return a.Date == b.Date || (open > 0 && sa >= open && sb < open);
    }

    private static int Seconds(int hhmmss)
    {
      return hhmmss / 10000 * 3600 + hhmmss / 100 % 100 * 60 + hhmmss % 100;
    }
  }
}
