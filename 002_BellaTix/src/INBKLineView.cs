/*
 * Keeps the bars in _klines and a scroll state (ShowKLineStartIndex, _visibleCount, _followEnd,
 * _klineSpace). Every public command changes that state and calls Draw, so all layout and painting
 * happen in OnRender. OnRender paints through Paint into a 32-bit bitmap and copies its pixels
 * into a BitmapSource. Paint first runs Layout, which rewrites the _pos object shared by every
 * pane, sets each pane's frame and sets the price range, and then draws each pane clipped to its
 * band, then the time axis and the crosshair. Mouse handlers drive drag scrolling, the crosshair
 * and click-by-click placement of user drawings, stored as a fractional bar index and a value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using BellaTix.Com.PELVONOR.KLine;
using BellaTix.Constant;
using BellaTix.DataSource;
using BellaTix.INBKLine.Views;
using BellaTix.Indicator;
using Drawing = System.Drawing;

namespace BellaTix
{
  /// <summary>
  /// The K-line chart: a WPF element that paints its panes with System.Drawing into a bitmap and
  /// shows it. The price pane (trend, candles or American lines, with the MA overlay) is on top,
  /// the indicator panes of TechRecordList below it, the time axis at the bottom. Dragging or the
  /// Left/Right moves scroll, and scrolling left past the first bar raises
  /// RequestHistoryDataDelegate.
  /// </summary>
  public class INBKLineView : Control
  {
    /// <summary>
    /// Raised from OnMouseMove with the bar under the pointer, on every move over a visible bar.
    /// </summary>
    public delegate void MouseStayKLineModelHandler(INBKLineItemModel model);

    /// <summary>
    /// Raised from ScrollTo with no arguments; the KlinesModels setter decides when it may be
    /// raised again.
    /// </summary>
    public delegate void RequestHistoryDataHandler();

    /// <summary>
    /// Raised after a Signet drawing receives its last point and is added to DrawingsRecordList.
    /// </summary>
    public delegate void DrawLabelHandler(INBKLineView view);

    public event MouseStayKLineModelHandler MouseStayKlineModelDelegate;

    public event RequestHistoryDataHandler RequestHistoryDataDelegate;

    public event DrawLabelHandler DrawLabelDelegate;

    /// <summary>
    /// Passed to PELVONORColorBrush when the shared PELVONORGrid.rhColor is first built, by Paint
    /// or by SetFrame.
    /// </summary>
    public static int DefaultThemeId = 0;

    /// <summary>
    /// Rows kept under the panes for the time labels and the crosshair time box.
    /// </summary>
    private const int TimeAxisHeight = 18;
    /// <summary>
    /// Left margin for the value labels and the crosshair value box; ContentOffsetX toggles between
    /// this and 0.
    /// </summary>
    private const float AxisWidth = 60f;

    private readonly INBKLinePriceGrid _priceGrid;
    private readonly INBMAGrid _maGrid;
    /// <summary>
    /// Shared with every pane through SetFrame and rewritten by each Layout, so all panes map bars
    /// with the same begin, end and width.
    /// </summary>
    private readonly PELVONORIndicatorPos _pos = new PELVONORIndicatorPos();
    private List<INBKLineItemModel> _klines = new List<INBKLineItemModel>();
    /// <summary>
    /// Key of _klines[0] when the list was last set, used to count how many bars later arrive in
    /// front of it.
    /// </summary>
    private ulong _firstKey;
    /// <summary>
    /// When true, Layout moves the start to the last page so new bars stay in view; ScrollTo sets
    /// it when the view reaches the end.
    /// </summary>
    private bool _followEnd = true;
    /// <summary>
    /// Bar width picked by zooming (2 to 40 px); _itemSpace is the width Layout actually uses,
    /// which trend mode replaces.
    /// </summary>
    private float _klineSpace = 8f;
    private int _visibleCount = 1;
    private int _priceHeight;
    private int _techHeight;
    private bool _showMA;
    private bool _showCross;
    private bool _showGrid;
    /// <summary>
    /// The drawing being placed and the point count that completes it; while null, a left click
    /// starts a drag instead.
    /// </summary>
    private INBKLineConstant.UserDrawRecord _drawing;
    private int _drawingPoints;
    private Point _mouse;
    private bool _mouseIn;
    /// <summary>
    /// Pointer x where the drag began, or null when no drag; with _dragStartIndex it gives the new
    /// start from the pixel offset.
    /// </summary>
    private double? _dragFrom;
    private int _dragStartIndex;
    private bool _historyAsked;
    private INBKLineConstant.KLineType _lineType = INBKLineConstant.KLineType.KLineCandleType;
    private readonly List<INBKLineConstant.UserDrawRecord> _drawings = new List<INBKLineConstant.UserDrawRecord>();
    private readonly List<INBKLineConstant.TechRecord> _techs = new List<INBKLineConstant.TechRecord>();
    private List<INBKLineItemModel> _showItems = new List<INBKLineItemModel>();
    private float _itemSpace = 8f;
    private float _contentOffsetX = AxisWidth;
    private double _highestPrice;
    private double _lowestPrice;

    public INBKLineView()
    {
      _priceGrid = new INBKLinePriceGrid(this);
      _maGrid = new INBMAGrid(_priceGrid);
      ReqKlineCount = 1000;
    }

    public short TimeSpan { get; set; }
    public string WareId { get; set; }
    public string ConvertMarketWareId { get; set; }
    public bool IsShowPriceLab { get; set; }
    public int PreClose { get; set; }
    public long LastContQty { get; set; }
    public long LastContMoney { get; set; }
    public int ReqKlineCount { get; set; }

    public INBKLineConstant.KLineType KlneViewLineType
    {
      get { return _lineType; }
    }

    public List<INBKLineConstant.UserDrawRecord> DrawingsRecordList
    {
      get { return _drawings; }
    }

    /// <summary>
    /// List order is pane order from top to bottom; each Pane must be a PELVONORGrid because
    /// TechGrids and GridAt cast it.
    /// </summary>
    public List<INBKLineConstant.TechRecord> TechRecordList
    {
      get { return _techs; }
    }

    /// <summary>
    /// The first visible bar and the visible bars, as the last layout left them.
    /// </summary>
    public int ShowKLineStartIndex { get; set; }
    public List<INBKLineItemModel> ShowKLineItems
    {
      get { return _showItems; }
    }

    /// <summary>
    /// Width of one bar in pixels.
    /// </summary>
    public float ItemSpace
    {
      get { return _itemSpace; }
    }

    /// <summary>
    /// Blank rows above and below the prices in the price pane.
    /// </summary>
    public int KLineViewOffsetHeight
    {
      get { return 12; }
    }

    /// <summary>
    /// Left edge of the bars: the width of the axis labels, 0 when ShrinkageIn has hidden them.
    /// </summary>
    public float ContentOffsetX
    {
      get { return _contentOffsetX; }
    }

    /// <summary>
    /// The price range of the visible bars (prices * 1000).
    /// </summary>
    public double HighestPrice
    {
      get { return _highestPrice; }
    }

    public double LowestPrice
    {
      get { return _lowestPrice; }
    }

    /// <summary>
    /// The bars to show, oldest first. Bars that arrive in front of the old first bar (history)
    /// keep the view and the drawings on the same bars; a view showing the last bar follows it.
    /// </summary>
    public List<INBKLineItemModel> KlinesModels
    {
      get { return _klines; }
      set
      {
        _klines = value != null ? value : new List<INBKLineItemModel>();
        // Example: 200 history bars arrive in front, so FindIndex gives 200, a start of 5 becomes
        // 205 and a drawing point at 10.5 becomes 210.5. All stay on the same bars. A result of -1
        // or 0 moves nothing.
        int shift = _klines.FindIndex(b => Key(b) == _firstKey);
        if (shift > 0)
        {
          ShowKLineStartIndex += shift;
          foreach (INBKLineConstant.UserDrawRecord record in DrawingsRecordList)
          {
            record.Points = record.Points.ConvertAll(p => new Drawing.PointF(p.X + shift, p.Y));
          }
        }
        _firstKey = _klines.Count > 0 ? Key(_klines[0]) : 0;
        // History may be asked again once bars arrived in front, or other bars came.
        _historyAsked = _historyAsked && shift == 0;
        Draw();
      }
    }

    /// <summary>
    /// Start offset of the next history request: the bars of the period already stored.
    /// </summary>
    public int GetStartReqIndex(short period)
    {
      // Reads ConvertMarketWareId when it is set, else WareId.
      List<INBKLineItemModel> bars = PELVONORDataSourceCenter.SharedInstance.GetTrend(ConvertMarketWareId != null ? ConvertMarketWareId : WareId, period);
      return bars == null ? 0 : bars.Count;
    }

    public void Draw()
    {
      // Only schedules a WPF render, so several calls before the next render produce one OnRender.
      InvalidateVisual();
    }

    public void DrawTrend()
    {
      SetLineType(INBKLineConstant.KLineType.KLineTrendType);
    }

    public void DrawCandle()
    {
      SetLineType(INBKLineConstant.KLineType.KLineCandleType);
    }

    public void DrawAmericaLine()
    {
      SetLineType(INBKLineConstant.KLineType.KLineAmericaType);
    }

    private void SetLineType(INBKLineConstant.KLineType type)
    {
      _lineType = type;
      // The new mode opens on the last bars.
      _followEnd = true;
      Draw();
    }

    public void ShowEMALine(bool show = true)
    {
      // Paint reads this flag and skips the MA overlay in trend mode.
      _showMA = show;
      Draw();
    }

    /// <summary>
    /// Each factory runs only when its type is absent, so these methods add at most one pane per
    /// type.
    /// </summary>
    public void DrawTechVolume() { AddTech(INBKLineConstant.TechType.VolumeTech, () => new VolumeView(this)); }
    public void DrawTechMACD() { AddTech(INBKLineConstant.TechType.MACDTech, () => new MacdIndicatorViews.MacdView(this)); }
    public void DrawTechKDJ() { AddTech(INBKLineConstant.TechType.KDJTech, () => new KdjView(this)); }
    public void DrawTechRSI() { AddTech(INBKLineConstant.TechType.RSITech, () => new RisingRatioIndicators.RisingRatioView(this)); }
    public void DrawTechPSY() { AddTech(INBKLineConstant.TechType.PSYTech, () => new PsyView(this)); }
    public void DrawTechBIAS() { AddTech(INBKLineConstant.TechType.BIASTech, () => new BiasView(this)); }
    public void DrawTechWR() { AddTech(INBKLineConstant.TechType.WRTech, () => new UpShareIndicators.UpShareView(this)); }
    public void DrawTechBOLL() { AddTech(INBKLineConstant.TechType.BOLLTech, () => new BollView(this)); }
    public void DrawTechBRAR() { AddTech(INBKLineConstant.TechType.BRARTech, () => new BrarView(this)); }
    public void DrawTechCCI() { AddTech(INBKLineConstant.TechType.CCITech, () => new CciView(this)); }
    public void DrawTechDMI() { AddTech(INBKLineConstant.TechType.DMITech, () => new DmiView(this)); }
    public void DrawTechCR() { AddTech(INBKLineConstant.TechType.CRTech, () => new CrView(this)); }
    public void DrawTechDMA() { AddTech(INBKLineConstant.TechType.DMATech, () => new DmaView(this)); }
    public void DrawTechTRIX() { AddTech(INBKLineConstant.TechType.TRIXCTech, () => new TrixView(this)); }

    /// <summary>
    /// Adds a pane of the type below the others; a type already shown is not added again.
    /// </summary>
    private void AddTech(INBKLineConstant.TechType type, Func<PELVONORGrid> create)
    {
      if (!TechRecordList.Exists(r => r.Type == type))
      {
        TechRecordList.Add(new INBKLineConstant.TechRecord { Type = type, Pane = create() });
      }
      Draw();
    }

    /// <summary>
    /// Removes every pane of the type, with the lines drawn on them.
    /// </summary>
    public void DelateTechGrid(INBKLineConstant.TechType type)
    {
      // The panes are collected before RemoveAll so the drawings whose Pane is one of them can
      // still be matched and removed.
      List<object> panes = TechRecordList.Where(r => r.Type == type).Select(r => r.Pane).ToList();
      TechRecordList.RemoveAll(r => r.Type == type);
      DrawingsRecordList.RemoveAll(r => panes.Contains(r.Pane));
      Draw();
    }

    public void ShrinkageIn()
    {
      // At 0, WriteAxis takes its m_rc.X < 30 branch and writes the scale labels inside the pane.
      _contentOffsetX = ContentOffsetX > 0 ? 0f : AxisWidth;
      Draw();
    }

    public void DrawCrossLine()
    {
      _showCross = !_showCross;
      Draw();
    }

    public void DrawGrid()
    {
      _showGrid = !_showGrid;
      Draw();
    }

    public void EnlargeKLine()
    {
      // Steps by 1.25 (8, 10, 12.5 …) up to 40; LessenKLine divides by the same factor down to 2.
      Zoom(Math.Min(40f, _klineSpace * 1.25f));
    }

    public void LessenKLine()
    {
      Zoom(Math.Max(2f, _klineSpace / 1.25f));
    }

    /// <summary>
    /// Changes the bar width keeping the last visible bar in place.
    /// </summary>
    private void Zoom(float space)
    {
      int last = ShowKLineStartIndex + _visibleCount - 1;
      // Example: 100 bars visible at 8 px, zoomed to 10 px: 100 * 8 / 10 = 80 bars. The start
      // moves 20 bars right, so the last bar stays. The next Layout recomputes the count from the
      // width.
      _visibleCount = Math.Max(1, (int)(_visibleCount * _klineSpace / space));
      _klineSpace = space;
      ScrollTo(last - _visibleCount + 1);
    }

    public void MoveLeft()
    {
      ScrollTo(ShowKLineStartIndex - 1);
    }

    public void MoveRight()
    {
      ScrollTo(ShowKLineStartIndex + 1);
    }

    /// <summary>
    /// Scrolls so that start is the first visible bar; a start before the first bar asks for
    /// history, once until bars arrive in front.
    /// </summary>
    private void ScrollTo(int start)
    {
      // Layout always shows every trend point from index 0, so scrolling is ignored there, and
      // zooming in trend mode leaves the start alone.
      if (KlneViewLineType == INBKLineConstant.KLineType.KLineTrendType)
      {
        return;
      }
      // The start is still clamped to 0 below, so the view waits at bar 0 until history arrives.
      if (start < 0 && !_historyAsked)
      {
        _historyAsked = true;
        if (RequestHistoryDataDelegate != null)
        {
          RequestHistoryDataDelegate();
        }
      }
      ShowKLineStartIndex = Math.Max(0, start);
      // Example: 500 bars, 100 visible (count from the last layout), start 400 gives 500 ≥ 500, so
      // the view follows new bars.
      _followEnd = ShowKLineStartIndex + _visibleCount >= _klines.Count;
      Draw();
    }

    public void DrawTrendLine() { StartDrawing(INBKLineConstant.DrawLineType.TrendLine, 2); }
    public void DrawChannelLine() { StartDrawing(INBKLineConstant.DrawLineType.ParallelLine, 3); }
    public void DrawHorizontalLine() { StartDrawing(INBKLineConstant.DrawLineType.HorizontalLine, 1); }
    public void DrawVerticalLine() { StartDrawing(INBKLineConstant.DrawLineType.VerticalLine, 1); }
    public void DrawGoldenSectionLine() { StartDrawing(INBKLineConstant.DrawLineType.GoldenRationLine, 2); }
    public void DrawLabel() { StartDrawing(INBKLineConstant.DrawLineType.Signet, 1); }

    /// <summary>
    /// The next clicks on a pane place the points of a line of the type; the last one adds it to
    /// DrawingsRecordList.
    /// </summary>
    private void StartDrawing(INBKLineConstant.DrawLineType type, int points)
    {
      // Starting a drawing discards an unfinished one; its Pane stays unset until the first click
      // picks it.
      _drawing = new INBKLineConstant.UserDrawRecord { type = type };
      _drawingPoints = points;
    }

    private static ulong Key(INBKLineItemModel bar)
    {
      // Date fills the upper 32 bits and Time the lower, so two bars share a key only when both
      // fields match.
      return ((ulong)bar.Date << 32) | bar.Time;
    }

    private IEnumerable<PELVONORGrid> TechGrids
    {
      get { return TechRecordList.Select(r => (PELVONORGrid)r.Pane); }
    }

    /// <summary>
    /// Places the panes and the visible bars in a view of w x h pixels.
    /// </summary>
    private void Layout(int w, int h)
    {
      // Leaves ContentOffsetX on the left and 4 px on the right, and at least 1 px so the widths
      // below stay positive.
      int chartWidth = Math.Max(1, w - (int)ContentOffsetX - 4);
      int count = _klines.Count;
      if (KlneViewLineType == INBKLineConstant.KLineType.KLineTrendType)
      {
        // The trend spreads the day's trading minutes over the width.
        int minutes = PELVONORDataSourceCenter.SharedInstance.TradeSectionList.GroupBy(s => s.StartTime).Sum(s => s.First().SectMin);
        // Sections that share a StartTime count once. Example: 240 minutes on 600 px gives 2.5 px
        // per point until more points than minutes arrive.
        _itemSpace = (float)chartWidth / Math.Max(1, Math.Max(count, minutes));
        _visibleCount = Math.Max(1, count);
        ShowKLineStartIndex = 0;
      }
      else
      {
        _itemSpace = _klineSpace;
        // Example: 800 px at 8 px gives 100 bars; with 350 bars lastStart is 250, and a start not
        // following the end is clamped into 0..250.
        _visibleCount = Math.Max(1, (int)(chartWidth / _klineSpace));
        int lastStart = Math.Max(0, count - _visibleCount);
        ShowKLineStartIndex = _followEnd ? lastStart : Math.Max(0, Math.Min(ShowKLineStartIndex, lastStart));
      }
      // With fewer bars than fit, end stops at the last bar; with none, end is -1 and the visible
      // list is empty.
      int end = Math.Min(count, ShowKLineStartIndex + _visibleCount) - 1;
      _showItems = end >= ShowKLineStartIndex ? _klines.GetRange(ShowKLineStartIndex, end - ShowKLineStartIndex + 1) : new List<INBKLineItemModel>();
      _pos.m_Begin = ShowKLineStartIndex;
      _pos.m_End = end;
      _pos.m_Ratio = ItemSpace;

      if (KlneViewLineType == INBKLineConstant.KLineType.KLineTrendType)
      {
        // With no bars the range collapses to PreClose and is widened by 10 below.
        double high = ShowKLineItems.Count > 0 ? ShowKLineItems.Max(b => (double)b.Close) : PreClose;
        double low = ShowKLineItems.Count > 0 ? ShowKLineItems.Min(b => (double)b.Close) : PreClose;
        if (PreClose > 0)
        {
          // The trend is centred on the previous close.
          double range = Math.Max(high - PreClose, PreClose - low);
          // Example: PreClose 10000, high 10300, low 9900 gives a range of 300 and a scale of 9700
          // to 10300.
          high = PreClose + range;
          low = PreClose - range;
        }
        _highestPrice = high;
        _lowestPrice = low;
      }
      else
      {
        _highestPrice = ShowKLineItems.Count > 0 ? ShowKLineItems.Max(b => b.High) : 0;
        _lowestPrice = ShowKLineItems.Count > 0 ? ShowKLineItems.Min(b => b.Low) : 0;
      }
      if (HighestPrice <= LowestPrice)
      {
        // A flat range is widened by 10 on each side and the low kept at or above 0, so the
        // division by HighestPrice - LowestPrice in Paint stays nonzero.
        _highestPrice += 10;
        _lowestPrice = Math.Max(0, LowestPrice - 10);
      }

      // The price pane takes three shares of the height, each indicator pane one.
      int area = Math.Max(1, h - TimeAxisHeight);
      // Example: h = 418 leaves 400 rows. With two panes, 400 / 5 = 80 each and 240 for the price
      // pane, which also takes any remainder.
      _techHeight = area / (3 + TechRecordList.Count);
      _priceHeight = area - _techHeight * TechRecordList.Count;
      int x = (int)ContentOffsetX;
      // The frame runs from 0 to _priceHeight - 12 with 12 title rows, so values map into rows 12
      // to _priceHeight - 12, the same mapping the price label in Paint uses.
      _priceGrid.SetFrame(new Drawing.Rectangle(x, 0, chartWidth, _priceHeight - KLineViewOffsetHeight), KLineViewOffsetHeight, _priceHeight, _pos, _klines);
      _maGrid.m_kData = _klines;
      int top = _priceHeight;
      foreach (PELVONORGrid grid in TechGrids)
      {
        // Each indicator pane keeps 14 rows at its top for its title.
        grid.SetFrame(new Drawing.Rectangle(x, top, chartWidth, _techHeight), 14, _techHeight, _pos, _klines);
        top += _techHeight;
      }
      foreach (PELVONORGrid grid in TechGrids.Concat(new PELVONORGrid[] { _priceGrid, _maGrid }))
      {
        grid.IsShowGrid = _showGrid;
      }
    }

    /// <summary>
    /// The bar under pixel column x, or -1.
    /// </summary>
    private int IndexAt(double x)
    {
      // Example: ContentOffsetX 60, ItemSpace 8, x = 100: floor(40 / 8) = 5, so start + 5. Points
      // left of the bars or past the last visible bar give -1.
      int index = ShowKLineStartIndex + (int)Math.Floor((x - ContentOffsetX) / ItemSpace);
      return index >= ShowKLineStartIndex && index < ShowKLineStartIndex + ShowKLineItems.Count ? index : -1;
    }

    private PELVONORGrid GridAt(double y)
    {
      if (y < _priceHeight)
      {
        return _priceGrid;
      }
      // Rows below the last indicator pane (the time axis) give null.
      int k = (int)((y - _priceHeight) / Math.Max(1, _techHeight));
      return k < TechRecordList.Count ? (PELVONORGrid)TechRecordList[k].Pane : null;
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
      int w = (int)ActualWidth;
      int h = (int)ActualHeight;
      if (w <= 0 || h <= 0)
      {
        return;
      }
      // Premultiplied 32-bit ARGB has the same byte layout as WPF Pbgra32, so the locked pixels
      // are handed to BitmapSource.Create unchanged.
      using (Drawing.Bitmap bitmap = new Drawing.Bitmap(w, h, Drawing.Imaging.PixelFormat.Format32bppPArgb))
      {
        using (Drawing.Graphics g = Drawing.Graphics.FromImage(bitmap))
        {
          Paint(g, w, h);
        }
        Drawing.Imaging.BitmapData data = bitmap.LockBits(new Drawing.Rectangle(0, 0, w, h), Drawing.Imaging.ImageLockMode.ReadOnly, bitmap.PixelFormat);
        BitmapSource source = BitmapSource.Create(w, h, 96, 96, PixelFormats.Pbgra32, null, data.Scan0, data.Stride * h, data.Stride);
        bitmap.UnlockBits(data);
        drawingContext.DrawImage(source, new Rect(0, 0, w, h));
      }
    }

    private void Paint(Drawing.Graphics g, int w, int h)
    {
      SolidColorBrush brush = Background as SolidColorBrush;
      // A background that is not a solid brush paints black.
      Color background = brush != null ? brush.Color : Colors.Black;
      g.Clear(Drawing.Color.FromArgb(background.A, background.R, background.G, background.B));
      // Paint uses the colours before Layout reaches SetFrame, so it builds them itself when they
      // are missing.
      if (PELVONORGrid.rhColor == null)
      {
        PELVONORGrid.rhColor = new PELVONORColorBrush(DefaultThemeId);
      }
      PELVONORColorBrush colors = PELVONORGrid.rhColor;
      Layout(w, h);
      bool trend = KlneViewLineType == INBKLineConstant.KLineType.KLineTrendType;
      // Titles show the bar under the crosshair, else the last visible bar.
      int cross = _showCross && _mouseIn ? IndexAt(_mouse.X) : -1;
      int titleIndex = cross >= 0 ? cross : _pos.m_End;

      List<PELVONORGrid> panes = new List<PELVONORGrid> { _priceGrid };
      panes.AddRange(TechGrids);
      foreach (PELVONORGrid pane in panes)
      {
        Drawing.Rectangle frame = pane.Frame;
        // The price pane's band spans 0 to _priceHeight, including the 12 rows its frame leaves at
        // top and bottom.
        int top = pane == _priceGrid ? 0 : frame.Top;
        int bottom = pane == _priceGrid ? _priceHeight : frame.Bottom;
        if (_showGrid)
        {
          for (int k = 1; k < 4; k++)
          {
            // Three lines each way, at the quarters of the band.
            g.DrawLine(colors.clGrid, frame.Left, top + (bottom - top) * k / 4, frame.Right, top + (bottom - top) * k / 4);
            g.DrawLine(colors.clGrid, frame.Left + frame.Width * k / 4, top, frame.Left + frame.Width * k / 4, bottom);
          }
        }
        g.DrawRectangle(colors.clFrame, frame.Left, top, frame.Width, bottom - top);
        // Clips to the pane's band over the full width, so the scale labels in the left margin
        // still show but nothing spills into the next pane.
        g.SetClip(new Drawing.Rectangle(0, top, w, bottom - top));
        pane.Draw(g);
        if (pane == _priceGrid)
        {
          if (_showMA && !trend)
          {
            _maGrid.Draw(g);
            _maGrid.DrawTitle(g, titleIndex, 0);
          }
          if (IsShowPriceLab && _klines.Count > 0)
          {
            float last = _klines[_klines.Count - 1].Close;
            // Prices are stored times 1000, hence the division for the label, which sits 44 px
            // inside the right edge.
            float y = KLineViewOffsetHeight + (float)((HighestPrice - last) * (_priceHeight - 2 * KLineViewOffsetHeight) / (HighestPrice - LowestPrice));
            g.DrawString((last / 1000f).ToString("F2"), colors.ftText, Drawing.Brushes.White, frame.Right - 44, y - 6);
          }
        }
        else
        {
          pane.DrawTitle(g, titleIndex, top + 1);
        }
        g.ResetClip();
      }

      // The time axis: the first, middle and last visible bar.
      int axis = h - TimeAxisHeight;
      if (ShowKLineItems.Count > 0)
      {
        // The three labels are placed at the left, the centre and the right of the frame width.
        int[] marks = { _pos.m_Begin, (_pos.m_Begin + _pos.m_End) / 2, _pos.m_End };
        for (int k = 0; k < 3; k++)
        {
          string text = BarText(_klines[marks[k]]);
          float width = g.MeasureString(text, colors.ftText).Width;
          float x = ContentOffsetX + (_priceGrid.Frame.Width - width) * k / 2f;
          g.DrawString(text, colors.ftText, colors.clText, x, axis + 3);
        }
      }

      if (cross >= 0)
      {
        // The same x as XOf, the centre of the bar.
        float x = ContentOffsetX + ItemSpace / 2f + (cross - ShowKLineStartIndex) * ItemSpace;
        g.DrawLine(colors.clCross, x, 0, x, axis);
        g.DrawLine(colors.clCross, 0, (float)_mouse.Y, w, (float)_mouse.Y);
        PELVONORGrid pane = GridAt(_mouse.Y);
        if (pane != null)
        {
          // ValueAt uses the scale from this paint, divided by the TechBase that DrawCoordinate
          // last set for that pane.
          string value = (pane.ValueAt((float)_mouse.Y) / pane.TechBase).ToString("F2");
          g.FillRectangle(Drawing.Brushes.Navy, 0, (float)_mouse.Y - 7, AxisWidth, 14);
          g.DrawString(value, colors.ftText, Drawing.Brushes.White, 2, (float)_mouse.Y - 7);
        }
        string time = BarText(_klines[cross]);
        g.FillRectangle(Drawing.Brushes.Navy, x, axis, g.MeasureString(time, colors.ftText).Width + 4, TimeAxisHeight);
        g.DrawString(time, colors.ftText, Drawing.Brushes.White, x + 2, axis + 3);
      }
    }

    /// <summary>
    /// The date of a day bar or longer, the date and time of a minute bar, the time of a trend
    /// point.
    /// </summary>
    private string BarText(INBKLineItemModel bar)
    {
      uint d = bar.Date, t = bar.Time;
      if (KlneViewLineType == INBKLineConstant.KLineType.KLineTrendType)
      {
        // Time is read as digits hhmmss: 93000 gives "09:30".
        return string.Format("{0:00}:{1:00}", t / 10000, t / 100 % 100);
      }
      // A TimeSpan of 1500 or more gets the date alone, reading Date as digits yyyymmdd.
      if (TimeSpan >= 1500)
      {
        return string.Format("{0}-{1:00}-{2:00}", d / 10000, d / 100 % 100, d % 100);
      }
      return string.Format("{0:00}-{1:00} {2:00}:{3:00}", d / 100 % 100, d % 100, t / 10000, t / 100 % 100);
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
      base.OnMouseMove(e);
      _mouse = e.GetPosition(this);
      _mouseIn = true;
      int index = IndexAt(_mouse.X);
      if (index >= 0 && MouseStayKlineModelDelegate != null)
      {
        MouseStayKlineModelDelegate(_klines[index]);
      }
      if (_dragFrom.HasValue && e.LeftButton == MouseButtonState.Pressed)
      {
        // Example: ItemSpace 8, pointer 40 px right of the press gives start − 5, so dragging
        // right brings older bars in. The cast truncates toward zero.
        ScrollTo(_dragStartIndex - (int)((_mouse.X - _dragFrom.Value) / ItemSpace));
      }
      else if (_showCross)
      {
        Draw();
      }
    }

    protected override void OnMouseLeave(MouseEventArgs e)
    {
      base.OnMouseLeave(e);
      // The crosshair is drawn only while _mouseIn is set, so this repaint removes it.
      _mouseIn = false;
      Draw();
    }

    protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
    {
      base.OnMouseLeftButtonDown(e);
      Focus();
      Point point = e.GetPosition(this);
      if (_drawing == null)
      {
        _dragFrom = point.X;
        _dragStartIndex = ShowKLineStartIndex;
        // Capture keeps mouse moves and the button release coming while the pointer is outside the
        // control.
        CaptureMouse();
        return;
      }
      // Every point of a line lies on the pane of its first point.
      PELVONORGrid pane = _drawing.Pane as PELVONORGrid;
      if (pane == null)
      {
        pane = GridAt(point.Y);
      }
      if (pane == null)
      {
        return;
      }
      _drawing.Pane = pane;
      // Subtracting 0.5 matches the half-bar that XOf adds: start 100, offset 60, space 8 and x =
      // 88 (centre of bar 103) give 103.5 − 0.5 = 103.
      float index = ShowKLineStartIndex + (float)((point.X - ContentOffsetX) / ItemSpace) - 0.5f;
      _drawing.Points.Add(new Drawing.PointF(index, pane.ValueAt((float)point.Y)));
      // The completed record is added before DrawLabelDelegate runs, so the handler sees it in
      // DrawingsRecordList.
      if (_drawing.Points.Count == _drawingPoints)
      {
        INBKLineConstant.UserDrawRecord record = _drawing;
        _drawing = null;
        DrawingsRecordList.Add(record);
        if (record.type == INBKLineConstant.DrawLineType.Signet && DrawLabelDelegate != null)
        {
          DrawLabelDelegate(this);
        }
        Draw();
      }
    }

    protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
    {
      base.OnMouseLeftButtonUp(e);
      // Ends any drag; later moves only update the crosshair.
      _dragFrom = null;
      ReleaseMouseCapture();
    }
  }
}
