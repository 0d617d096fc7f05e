namespace BellaTix.DataSource
{
  /// <summary>
  /// One bar of a period, or one point of the intraday trend. Date is yyyyMMdd and Time HHmmss;
  /// prices are the server's integers (real price * 1000).
  /// </summary>
  public class INBKLineItemModel
  {
    public uint Date { get; set; }
    public uint Time { get; set; }
    public uint Open { get; set; }
    public uint High { get; set; }
    public uint Low { get; set; }
    public uint Close { get; set; }
    public long Volume { get; set; }
    public long Amount { get; set; }
    public int UpGad { get; set; }
    public int Increase { get; set; }
    public int Turnove { get; set; }
    public int PrePrice { get; set; }
    public long TotalShare { get; set; }
  }

  /// <summary>
  /// A live quote of one ware as the bar store takes it. ContQty and Money are cumulative for the
  /// day; the store turns them into a bar's volume and amount against nLastContQty/nLastContMoney.
  /// </summary>
  public class PELVONORWareQuot
  {
    public int Date { get; set; }
    public int Time { get; set; }
    public string WareId { get; set; }
    public int NewPrice { get; set; }
    public long ContQty { get; set; }
    public long Money { get; set; }
    public int UpGad { get; set; }
    public int Increase { get; set; }
    public int Turnove { get; set; }
    public int PrePrice { get; set; }
    public long TotalShare { get; set; }
  }

  /// <summary>
  /// One trading section from the quote login: StartTime in seconds after midnight (16:59:30 is
  /// 61170), SectMin its length in minutes.
  /// </summary>
  public class PELVONORTradeSection
  {
    public int StartTime { get; set; }
    public int SectMin { get; set; }
    public int SectType { get; set; }
  }
}
