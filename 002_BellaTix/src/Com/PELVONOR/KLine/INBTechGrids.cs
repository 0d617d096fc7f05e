/*
 * Computes and draws the indicator panes below the price pane. Each pane's Draw returns when the
 * bar list is null, rebuilds m_data through Calculate and then hands the series to the base
 * drawing, with the first index at which each holds a value; VolumeView draws its bars itself. The
 * series come from INBKLineFormula, whose MA, Sum and EMA leave every entry before the first valid
 * index at 0. The first indexes passed in Draw must therefore follow the n - 1 offsets used in
 * Calculate. Bars hold uint prices, so differences are taken after casting to float or double.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BellaTix.DataSource;
using BellaTix.INBKLine.Views;

namespace BellaTix.Com.PELVONOR.KLine
{
  /// <summary>
  /// Series arithmetic of the indicator panes. A result is 0 before its first valid index.
  /// </summary>
  internal static class INBKLineFormula
  {
    /// <summary>
    /// Projects one field of every bar into a float series of the same length.
    /// </summary>
    public static float[] Of(List<INBKLineItemModel> bars, Func<INBKLineItemModel, float> field)
    {
      return bars.Select(field).ToArray();
    }

    /// <summary>
    /// Simple average over n values, valid from first + n - 1.
    /// </summary>
    public static float[] MA(float[] x, int n, int first)
    {
      // Entries before first + n - 1 stay 0; with n = 5 and first = 0, r[4] is the mean of
      // x[0..4].
      float[] r = new float[x.Length];
      for (int i = first + n - 1; i < x.Length; i++)
      {
        // The sum is taken in double and recomputed for each i, so rounding does not build up
        // along the series.
        double sum = 0;
        for (int k = i - n + 1; k <= i; k++)
        {
          sum += x[k];
        }
        r[i] = (float)(sum / n);
      }
      return r;
    }

    /// <summary>
    /// Sum over n values, valid from first + n - 1.
    /// </summary>
    public static float[] Sum(float[] x, int n, int first)
    {
      // Multiplies the average back by n, so the zeros before the first valid index stay 0.
      float[] r = MA(x, n, first);
      for (int i = 0; i < r.Length; i++)
      {
        r[i] *= n;
      }
      return r;
    }

    /// <summary>
    /// Exponential average with weight 2/(n+1), seeded with x[first].
    /// </summary>
    public static float[] EMA(float[] x, int n, int first)
    {
      float[] r = new float[x.Length];
      for (int i = first; i < x.Length; i++)
      {
        // With n = 12 each value is (2x + 11 * previous) / 13.
        r[i] = i == first ? x[i] : (2 * x[i] + (n - 1) * r[i - 1]) / (n + 1);
      }
      return r;
    }

    /// <summary>
    /// 100 * a / b, or 0 where b is 0.
    /// </summary>
    public static float Percent(double a, double b)
    {
      // A zero divisor gives 0 rather than infinity, so a flat window draws at 0.
      return b == 0 ? 0f : (float)(a * 100 / b);
    }
  }

  /// <summary>
  /// Volume bars, rising bars red and falling ones cyan, with the 5 and 10 bar averages.
  /// </summary>
  internal class VolumeView : PELVONORGrid
  {
    /// <summary>
    /// These are the averaging lengths of the MA5 and MA10 lines; m_data[k + 1] holds the average
    /// of m_periods[k].
    /// </summary>
    private int[] m_periods = { 5, 10 };

    public VolumeView(BellaTix.INBKLineView view)
    {
      PELVONORViewCtl = view;
      m_strIndicatorName = "VOL";
      m_strParamName = new string[] { "VOL", "MA5", "MA10" };
      m_iPrecision = 0;
    }

    public override void Draw(Graphics g)
    {
      if (m_kData == null || m_kData.Count == 0)
      {
        return;
      }
      Calculate();
      float[] volume = (float[])m_data[0];
      // The range is reset before GetValueMaxMin reads the volume series.
      m_max = 0f;
      m_min = 0f;
      GetValueMaxMin(volume, 0);
      DrawCoordinate(g, 0, 1);
      // Without a positive highest volume there is no scale, so only the axes are drawn.
      if (m_max <= 0 || m_rc.Height - m_iTextH <= 0)
      {
        return;
      }
      bool trend = PELVONORViewCtl.KlneViewLineType == BellaTix.Constant.INBKLineConstant.KLineType.KLineTrendType;
      // Below a half width of 1.5, that is m_Ratio under about 4.3, bars are single strokes;
      // m_Ratio 6 gives a box 4.2 px wide.
      float half = Math.Max(0.5f, m_pos.m_Ratio * 0.35f);
      // Every bar is drawn up from the y of volume 0.
      float zero = YOf(0f);
      int end = Math.Min(m_pos.m_End, volume.Length - 1);
      for (int i = Math.Max(0, m_pos.m_Begin); i <= end; i++)
      {
        // In the trend a bar rises against the close before it, in the K-line against its open.
        uint from = trend ? (i > 0 ? m_kData[i - 1].Close : m_kData[i].Close) : m_kData[i].Open;
        // In the trend the first point has no earlier close, so it compares with itself and counts
        // as rising.
        Pen pen = m_kData[i].Close >= from ? rhColor.clIncrease : rhColor.clDecrease;
        float y = YOf(volume[i]);
        if (trend || half < 1.5f)
        {
          g.DrawLine(pen, XOf(i), zero, XOf(i), y);
        }
        else
        {
          // Volume boxes are only outlined, whether rising or falling.
          g.DrawRectangle(pen, XOf(i) - half, y, 2 * half, Math.Max(0f, zero - y));
        }
      }
      // The trend pane shows only the volume, without the averages.
      if (!trend)
      {
        for (int k = 0; k < m_periods.Length; k++)
        {
          // m_periods[k] - 1 is the first index at which MA(volume, n, 0) holds a value.
          DrawLine(g, (float[])m_data[k + 1], m_periods[k] - 1, rhColor.clIndicator[k + 1]);
        }
      }
      DrawUserAnalyTechLines(g);
    }

    public override void DrawGrid(Graphics g)
    {
    }

    public override void Calculate()
    {
      m_data = new ArrayList();
      // Calculate is reached from Draw after its empty check; m_data[0] is the volume, followed by
      // one average per m_periods entry.
      float[] volume = INBKLineFormula.Of(m_kData, b => b.Volume);
      m_data.Add(volume);
      foreach (int n in m_periods)
      {
        m_data.Add(INBKLineFormula.MA(volume, n, 0));
      }
    }
  }

  /// <summary>
  /// KDJ(9,3,3): RSV = (C - lowest low) / (highest high - lowest low) * 100 over 9 bars,
  /// K = (2K' + RSV) / 3, D = (2D' + K) / 3, both starting from 50, J = 3K - 2D.
  /// </summary>
  internal class KdjView : PELVONORGrid
  {
    /// <summary>
    /// The window length comes first, then the divisors of the K and D smoothing.
    /// </summary>
    private int[] m_params = { 9, 3, 3 };

    public KdjView(BellaTix.INBKLineView view)
    {
      PELVONORViewCtl = view;
      m_strIndicatorName = "KDJ(" + m_params[0] + "," + m_params[1] + "," + m_params[2] + ")";
      m_strParamName = new string[] { "K", "D", "J" };
    }

    public override void Draw(Graphics g)
    {
      if (m_kData == null)
      {
        return;
      }
      Calculate();
      int first = m_params[0] - 1;
      // All three lines start at index 8, the first bar with a full 9 bar window.
      DrawIndicatorLines(g, new int[] { first, first, first }, 2, 1);
    }

    public override void DrawGrid(Graphics g)
    {
    }

    public override void Calculate()
    {
      int count = m_kData.Count;
      float[] k = new float[count], d = new float[count], j = new float[count];
      m_data = new ArrayList { k, d, j };
      // K and D start from 50 and carry from bar to bar, so each value depends on every earlier
      // one.
      float lastK = 50f, lastD = 50f;
      // With fewer than 9 bars the loop does not run and all three series stay 0.
      for (int i = m_params[0] - 1; i < count; i++)
      {
        uint high = 0, low = uint.MaxValue;
        for (int n = i - m_params[0] + 1; n <= i; n++)
        {
          high = Math.Max(high, m_kData[n].High);
          low = Math.Min(low, m_kData[n].Low);
        }
        // A window whose high equals its low gives an RSV of 50; the subtraction runs in double,
        // so the uint values cannot wrap.
        float rsv = high > low ? (float)(m_kData[i].Close - (double)low) * 100f / (high - low) : 50f;
        // For example, K' 50 and RSV 80 give K = (2 * 50 + 80) / 3 = 60, then D = (2 * 50 + 60) /
        // 3 = 53.33 and J = 180 - 106.67 = 73.33.
        k[i] = lastK = ((m_params[1] - 1) * lastK + rsv) / m_params[1];
        d[i] = lastD = ((m_params[2] - 1) * lastD + lastK) / m_params[2];
        j[i] = 3 * k[i] - 2 * d[i];
      }
    }
  }

  /// <summary>
  /// BOLL(20,2): the 20 bar average of the close, and bands two standard deviations above and
  /// below it.
  /// </summary>
  internal class BollView : PELVONORGrid
  {
    /// <summary>
    /// The window length comes first, then the band width in standard deviations.
    /// </summary>
    private int[] m_params = { 20, 2 };

    public BollView(BellaTix.INBKLineView view)
    {
      PELVONORViewCtl = view;
      m_strIndicatorName = "BOLL(" + m_params[0] + "," + m_params[1] + ")";
      m_strParamName = new string[] { "MID", "UPPER", "LOWER" };
    }

    public override void Draw(Graphics g)
    {
      if (m_kData == null)
      {
        return;
      }
      Calculate();
      int first = m_params[0] - 1;
      // BOLL and DMA, whose values are in bar price units, pass 1000 where the percent panes pass
      // 1.
      DrawIndicatorLines(g, new int[] { first, first, first }, 2, 1000);
    }

    public override void DrawGrid(Graphics g)
    {
    }

    public override void Calculate()
    {
      int n = m_params[0];
      float[] close = INBKLineFormula.Of(m_kData, b => b.Close);
      float[] mid = INBKLineFormula.MA(close, n, 0);
      float[] upper = new float[close.Length], lower = new float[close.Length];
      // The n > 1 test keeps the n - 1 divisor from being 0.
      for (int i = n - 1; i < close.Length && n > 1; i++)
      {
        double sum = 0;
        for (int k = i - n + 1; k <= i; k++)
        {
          sum += (close[k] - mid[i]) * (double)(close[k] - mid[i]);
        }
        // This is the sample deviation over the window around mid[i], times 2; a window of equal
        // closes puts both bands on the middle line.
        float width = (float)(m_params[1] * Math.Sqrt(sum / (n - 1)));
        upper[i] = mid[i] + width;
        lower[i] = mid[i] - width;
      }
      m_data = new ArrayList { mid, upper, lower };
    }
  }

  /// <summary>
  /// PSY(12,6): the share of rising closes among the last 12 changes, and its 6 bar average.
  /// </summary>
  internal class PsyView : PELVONORGrid
  {
    /// <summary>
    /// The counting window comes first, then the averaging length of the PSYMA line.
    /// </summary>
    private int[] m_params = { 12, 6 };

    public PsyView(BellaTix.INBKLineView view)
    {
      PELVONORViewCtl = view;
      m_strIndicatorName = "PSY(" + m_params[0] + "," + m_params[1] + ")";
      m_strParamName = new string[] { "PSY", "PSYMA" };
    }

    public override void Draw(Graphics g)
    {
      if (m_kData == null)
      {
        return;
      }
      Calculate();
      // PSY is valid from index 12 and PSYMA from 12 + 6 - 1 = 17, matching the first arguments
      // used in Calculate.
      DrawIndicatorLines(g, new int[] { m_params[0], m_params[0] + m_params[1] - 1 }, 2, 1);
    }

    public override void DrawGrid(Graphics g)
    {
    }

    public override void Calculate()
    {
      float[] rise = new float[m_kData.Count];
      for (int i = 1; i < rise.Length; i++)
      {
        // Index 0 has no earlier close and stays 0; the MA below starts at 1, so it is never
        // counted.
        rise[i] = m_kData[i].Close > m_kData[i - 1].Close ? 100f : 0f;
      }
      // Each value is the share of rising bars in the window: 7 rises in 12 give 58.33.
      float[] psy = INBKLineFormula.MA(rise, m_params[0], 1);
      m_data = new ArrayList { psy, INBKLineFormula.MA(psy, m_params[1], m_params[0]) };
    }
  }

  /// <summary>
  /// BIAS(6,12,24): how far the close stands from its 6, 12 and 24 bar averages, in percent.
  /// </summary>
  internal class BiasView : PELVONORGrid
  {
    /// <summary>
    /// There is one BIAS line per averaging length.
    /// </summary>
    private int[] m_periods = { 6, 12, 24 };

    public BiasView(BellaTix.INBKLineView view)
    {
      PELVONORViewCtl = view;
      m_strIndicatorName = "BIAS(" + m_periods[0] + "," + m_periods[1] + "," + m_periods[2] + ")";
      m_strParamName = new string[] { "BIAS1", "BIAS2", "BIAS3" };
    }

    public override void Draw(Graphics g)
    {
      if (m_kData == null)
      {
        return;
      }
      Calculate();
      DrawIndicatorLines(g, m_periods.Select(n => n - 1).ToArray(), 2, 1);
    }

    public override void DrawGrid(Graphics g)
    {
    }

    public override void Calculate()
    {
      float[] close = INBKLineFormula.Of(m_kData, b => b.Close);
      m_data = new ArrayList();
      foreach (int n in m_periods)
      {
        float[] ma = INBKLineFormula.MA(close, n, 0);
        float[] bias = new float[close.Length];
        for (int i = n - 1; i < close.Length; i++)
        {
          // A close of 10500 against an average of 10000 gives 5; a zero average gives 0.
          bias[i] = INBKLineFormula.Percent(close[i] - ma[i], ma[i]);
        }
        m_data.Add(bias);
      }
    }
  }

  /// <summary>
  /// BRAR(26): BR = sum of (high - previous close) rises / sum of (previous close - low) falls,
  /// AR = sum of (high - open) / sum of (open - low), both over 26 bars, in percent.
  /// </summary>
  internal class BrarView : PELVONORGrid
  {
    /// <summary>
    /// This is the window length of all four sums.
    /// </summary>
    private int m_period = 26;

    public BrarView(BellaTix.INBKLineView view)
    {
      PELVONORViewCtl = view;
      m_strIndicatorName = "BRAR(" + m_period + ")";
      m_strParamName = new string[] { "BR", "AR" };
    }

    public override void Draw(Graphics g)
    {
      if (m_kData == null)
      {
        return;
      }
      Calculate();
      // BR needs a previous close, so it starts at 26, while AR starts at 25.
      DrawIndicatorLines(g, new int[] { m_period, m_period - 1 }, 2, 1);
    }

    public override void DrawGrid(Graphics g)
    {
    }

    public override void Calculate()
    {
      int count = m_kData.Count;
      float[] up = new float[count], down = new float[count], highOpen = new float[count], openLow = new float[count];
      for (int i = 0; i < count; i++)
      {
        INBKLineItemModel bar = m_kData[i];
        // The value is cast to float before subtracting, so a negative difference stays negative
        // instead of wrapping as uint.
        highOpen[i] = (float)bar.High - bar.Open;
        openLow[i] = (float)bar.Open - bar.Low;
        if (i > 0)
        {
          // Only the part of the move beyond the previous close counts; bar 0 has no previous
          // close and stays 0.
          up[i] = Math.Max(0f, (float)bar.High - m_kData[i - 1].Close);
          down[i] = Math.Max(0f, (float)m_kData[i - 1].Close - bar.Low);
        }
      }
      // Started at 1, the up and down sums are valid from index 26; the open-based sums start at 0
      // and are valid from 25.
      float[] upSum = INBKLineFormula.Sum(up, m_period, 1), downSum = INBKLineFormula.Sum(down, m_period, 1);
      float[] hoSum = INBKLineFormula.Sum(highOpen, m_period, 0), olSum = INBKLineFormula.Sum(openLow, m_period, 0);
      float[] br = new float[count], ar = new float[count];
      for (int i = 0; i < count; i++)
      {
        // Before its first valid index a sum is 0, and Percent turns the 0 divisor into 0.
        br[i] = INBKLineFormula.Percent(upSum[i], downSum[i]);
        ar[i] = INBKLineFormula.Percent(hoSum[i], olSum[i]);
      }
      m_data = new ArrayList { br, ar };
    }
  }

  /// <summary>
  /// CCI(14): (typical price - its 14 bar average) / (0.015 * mean deviation), the typical price
  /// being (high + low + close) / 3.
  /// </summary>
  internal class CciView : PELVONORGrid
  {
    /// <summary>
    /// This is the window length of both the average and the mean deviation.
    /// </summary>
    private int m_period = 14;

    public CciView(BellaTix.INBKLineView view)
    {
      PELVONORViewCtl = view;
      m_strIndicatorName = "CCI(" + m_period + ")";
      m_strParamName = new string[] { "CCI" };
    }

    public override void Draw(Graphics g)
    {
      if (m_kData == null)
      {
        return;
      }
      Calculate();
      DrawIndicatorLines(g, new int[] { m_period - 1 }, 2, 1);
    }

    public override void DrawGrid(Graphics g)
    {
    }

    public override void Calculate()
    {
      // High, low and close are added as floats, so the uint sum cannot overflow.
      float[] typical = INBKLineFormula.Of(m_kData, b => ((float)b.High + b.Low + b.Close) / 3f);
      float[] ma = INBKLineFormula.MA(typical, m_period, 0);
      float[] cci = new float[typical.Length];
      for (int i = m_period - 1; i < typical.Length; i++)
      {
        double deviation = 0;
        for (int k = i - m_period + 1; k <= i; k++)
        {
          // The mean deviation is taken around the current average ma[i] across the whole window.
          deviation += Math.Abs(typical[k] - ma[i]);
        }
        // Percent multiplies by 100, so dividing by 1.5 * mean deviation equals dividing by 0.015
        // * mean deviation; a flat window gives 0.
        cci[i] = INBKLineFormula.Percent(typical[i] - ma[i], 1.5 * deviation / m_period);
      }
      m_data = new ArrayList { cci };
    }
  }

  /// <summary>
  /// DMI(14,6): PDI and MDI are the 14 bar sums of the directional moves over the sum of the
  /// true range, in percent; ADX is the 6 bar average of |MDI - PDI| / (MDI + PDI) * 100, and
  /// ADXR the mean of ADX and ADX 6 bars before.
  /// </summary>
  internal class DmiView : PELVONORGrid
  {
    /// <summary>
    /// The length of the sums comes first, then the ADX averaging length, which is also the ADXR
    /// lag.
    /// </summary>
    private int[] m_params = { 14, 6 };

    public DmiView(BellaTix.INBKLineView view)
    {
      PELVONORViewCtl = view;
      m_strIndicatorName = "DMI(" + m_params[0] + "," + m_params[1] + ")";
      m_strParamName = new string[] { "PDI", "MDI", "ADX", "ADXR" };
    }

    public override void Draw(Graphics g)
    {
      if (m_kData == null)
      {
        return;
      }
      Calculate();
      int first = m_params[0];
      // PDI and MDI are valid from 14, ADX from 14 + 6 - 1 = 19, and ADXR from 19 + 6 = 25.
      DrawIndicatorLines(g, new int[] { first, first, first + m_params[1] - 1, first + 2 * m_params[1] - 1 }, 2, 1);
    }

    public override void DrawGrid(Graphics g)
    {
    }

    public override void Calculate()
    {
      int n = m_params[0], m = m_params[1], count = m_kData.Count;
      float[] tr = new float[count], plus = new float[count], minus = new float[count];
      for (int i = 1; i < count; i++)
      {
        float high = m_kData[i].High, low = m_kData[i].Low, close = m_kData[i - 1].Close;
        // The true range is the widest of high - low and the two gaps to the previous close.
        tr[i] = Math.Max(high - low, Math.Max(Math.Abs(high - close), Math.Abs(low - close)));
        float hd = high - m_kData[i - 1].High, ld = m_kData[i - 1].Low - low;
        // Only the larger of the up and down moves counts, and only when it is positive; equal
        // moves count for neither.
        plus[i] = hd > 0 && hd > ld ? hd : 0f;
        minus[i] = ld > 0 && ld > hd ? ld : 0f;
      }
      // The sums start at 1, as bar 0 has no previous bar, so they are valid from index 14.
      float[] trSum = INBKLineFormula.Sum(tr, n, 1), plusSum = INBKLineFormula.Sum(plus, n, 1), minusSum = INBKLineFormula.Sum(minus, n, 1);
      float[] pdi = new float[count], mdi = new float[count], dx = new float[count], adxr = new float[count];
      for (int i = n; i < count; i++)
      {
        pdi[i] = INBKLineFormula.Percent(plusSum[i], trSum[i]);
        mdi[i] = INBKLineFormula.Percent(minusSum[i], trSum[i]);
        dx[i] = INBKLineFormula.Percent(Math.Abs(mdi[i] - pdi[i]), mdi[i] + pdi[i]);
      }
      // ADX averages DX from 14 on, so it is valid from 19.
      float[] adx = INBKLineFormula.MA(dx, m, n);
      for (int i = n + 2 * m - 1; i < count; i++)
      {
        // adx[i - 6] is valid from index 25 on, which is why the loop starts there.
        adxr[i] = (adx[i] + adx[i - m]) / 2;
      }
      m_data = new ArrayList { pdi, mdi, adx, adxr };
    }
  }

  /// <summary>
  /// CR(26): against the middle (high + low) / 2 of the bar before, the 26 bar sum of the highs
  /// above it over the sum of the lows below it, in percent.
  /// </summary>
  internal class CrView : PELVONORGrid
  {
    /// <summary>
    /// This is the window length of both sums.
    /// </summary>
    private int m_period = 26;

    public CrView(BellaTix.INBKLineView view)
    {
      PELVONORViewCtl = view;
      m_strIndicatorName = "CR(" + m_period + ")";
      m_strParamName = new string[] { "CR" };
    }

    public override void Draw(Graphics g)
    {
      if (m_kData == null)
      {
        return;
      }
      Calculate();
      DrawIndicatorLines(g, new int[] { m_period }, 2, 1);
    }

    public override void DrawGrid(Graphics g)
    {
    }

    public override void Calculate()
    {
      int count = m_kData.Count;
      float[] up = new float[count], down = new float[count];
      for (int i = 1; i < count; i++)
      {
        // The middle of the previous bar is computed in float.
        float mid = ((float)m_kData[i - 1].High + m_kData[i - 1].Low) / 2f;
        up[i] = Math.Max(0f, m_kData[i].High - mid);
        down[i] = Math.Max(0f, mid - m_kData[i].Low);
      }
      float[] upSum = INBKLineFormula.Sum(up, m_period, 1), downSum = INBKLineFormula.Sum(down, m_period, 1);
      float[] cr = new float[count];
      // The sums start at 1, so CR is valid from 26 and earlier entries stay 0.
      for (int i = m_period; i < count; i++)
      {
        cr[i] = INBKLineFormula.Percent(upSum[i], downSum[i]);
      }
      m_data = new ArrayList { cr };
    }
  }

  /// <summary>
  /// DMA(10,50,10): DIF = 10 bar average - 50 bar average of the close, AMA = 10 bar average
  /// of DIF.
  /// </summary>
  internal class DmaView : PELVONORGrid
  {
    /// <summary>
    /// The short and long averaging lengths come first, then the AMA length.
    /// </summary>
    private int[] m_params = { 10, 50, 10 };

    public DmaView(BellaTix.INBKLineView view)
    {
      PELVONORViewCtl = view;
      m_strIndicatorName = "DMA(" + m_params[0] + "," + m_params[1] + "," + m_params[2] + ")";
      m_strParamName = new string[] { "DIF", "AMA" };
      m_iPrecision = 3;
    }

    public override void Draw(Graphics g)
    {
      if (m_kData == null)
      {
        return;
      }
      Calculate();
      // DIF is valid from 49, once the 50 bar average is; AMA is valid from 49 + 10 - 1 = 58.
      DrawIndicatorLines(g, new int[] { m_params[1] - 1, m_params[1] + m_params[2] - 2 }, 2, 1000);
    }

    public override void DrawGrid(Graphics g)
    {
    }

    public override void Calculate()
    {
      float[] close = INBKLineFormula.Of(m_kData, b => b.Close);
      float[] shortMa = INBKLineFormula.MA(close, m_params[0], 0), longMa = INBKLineFormula.MA(close, m_params[1], 0);
      float[] dif = new float[close.Length];
      for (int i = m_params[1] - 1; i < close.Length; i++)
      {
        dif[i] = shortMa[i] - longMa[i];
      }
      // The AMA average starts at 49, so it never reads the zeros before DIF is valid.
      m_data = new ArrayList { dif, INBKLineFormula.MA(dif, m_params[2], m_params[1] - 1) };
    }
  }

  /// <summary>
  /// TRIX(12,9): the close smoothed by three 12 bar exponential averages, its change from the bar
  /// before in percent, and the 9 bar average of that.
  /// </summary>
  internal class TrixView : PELVONORGrid
  {
    /// <summary>
    /// The length of each exponential average comes first, then the MATRIX length.
    /// </summary>
    private int[] m_params = { 12, 9 };

    public TrixView(BellaTix.INBKLineView view)
    {
      PELVONORViewCtl = view;
      m_strIndicatorName = "TRIX(" + m_params[0] + "," + m_params[1] + ")";
      m_strParamName = new string[] { "TRIX", "MATRIX" };
      m_iPrecision = 3;
    }

    public override void Draw(Graphics g)
    {
      if (m_kData == null)
      {
        return;
      }
      Calculate();
      DrawIndicatorLines(g, new int[] { 1, m_params[1] }, 3, 1);
    }

    public override void DrawGrid(Graphics g)
    {
    }

    public override void Calculate()
    {
      float[] close = INBKLineFormula.Of(m_kData, b => b.Close);
      int n = m_params[0];
      // Each EMA is seeded at bar 0, so the triple average is defined for every bar.
      float[] triple = INBKLineFormula.EMA(INBKLineFormula.EMA(INBKLineFormula.EMA(close, n, 0), n, 0), n, 0);
      float[] trix = new float[close.Length];
      for (int i = 1; i < close.Length; i++)
      {
        // This is the percent change from the bar before; index 0 stays 0, and a previous value of
        // 0 gives 0.
        trix[i] = INBKLineFormula.Percent(triple[i] - triple[i - 1], triple[i - 1]);
      }
      // MATRIX averages from index 1 and is valid from 9, the first index Draw passes for it.
      m_data = new ArrayList { trix, INBKLineFormula.MA(trix, m_params[1], 1) };
    }
  }
}
