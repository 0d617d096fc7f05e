using System.Collections.Generic;
using System.Drawing;

namespace BellaTix.Constant
{
  public static class INBKLineConstant
  {
    /// <summary>
    /// How the price pane draws the bars: the intraday trend line, candles, or American (OHLC)
    /// lines.
    /// </summary>
    public enum KLineType
    {
      KLineTrendType,
      KLineCandleType,
      KLineAmericaType
    }

    public enum DrawLineType
    {
      TrendLine,
      HorizontalLine,
      VerticalLine,
      ParallelLine,
      GoldenRationLine,
      Signet,
      Fibonacci,
      Analyze_Area
    }

    public enum TechType
    {
      VolumeTech,
      MACDTech,
      KDJTech,
      RSITech,
      BOLLTech,
      WRTech,
      PSYTech,
      BIASTech,
      BRARTech,
      CCITech,
      DMITech,
      CRTech,
      DMATech,
      TRIXCTech
    }

    /// <summary>
    /// A line the user drew. Points are (bar index, value) so the drawing follows scrolling and
    /// zoom; Pane is the pane it was drawn on.
    /// </summary>
    public class UserDrawRecord
    {
      public DrawLineType type;
      public List<PointF> Points = new List<PointF>();
      public object Pane;
    }

    /// <summary>
    /// One indicator pane of the chart; Pane is the pane itself.
    /// </summary>
    public class TechRecord
    {
      public TechType Type { get; set; }
      public object Pane { get; set; }
    }
  }
}
