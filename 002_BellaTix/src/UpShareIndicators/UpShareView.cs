/*
 * Draws three MFI-named lines over windows of 6, 12 and 24 bars, each giving rising close movement
 * as a percentage of all close movement in the window. Draw returns when there are no candles.
 * Otherwise it recomputes the series, gathers the value range from each period's index, writes
 * axis labels and draws the lines from that same index.
 */
using System.Collections;
using System.Drawing;
using BellaTix.INBKLine.Views;


namespace UpShareIndicators
{
  internal class UpShareView : PELVONORGrid
  {
    private Pen yellowPen;//使用系统默认画笔
    private Pen greenPen;
    private Pen bluePen;

    private int[] m_periods = { 6, 12, 24 };

    public UpShareView(BellaTix.INBKLineView view)
    {
      yellowPen = new Pen(Color.Yellow);
      greenPen = new Pen(Color.Green);
      bluePen = new Pen(Color.Blue);

      PELVONORViewCtl = view;

      m_strIndicatorName = "MFI(" + m_periods[0] + "," + m_periods[1] + "," + m_periods[2] + ")";
      m_strParamName = new string[] { "MFI1", "MFI2", "MFI3" };
      m_iPrecision = 2;
    }

    public override void Draw(Graphics g)
    {
      //比较特殊，没有坐标网格
      if (m_kData == null)
      {
        return;
      }
      //1.按线段绘
      DrawIndicator(g);
    }

    private void DrawIndicator(Graphics g)
    {
      //2.计算各集
      Calculate();
      // The range is reset on each draw before the three series are scanned.
      m_max = 0.0f; m_min = 10000.0f;
      //
      for (int i = 0; i < 3; ++i)
      {
        GetValueMaxMin((float[])m_data[i], m_periods[i]);
      }
      //
      DrawCoordinate(g, 2, 1);//按小数点保留n位，写最大值与最小值
      //3.绘制线段
      for (int i = 0; i < 3; ++i)
      {
        DrawLine(g, (float[])m_data[i], m_periods[i], rhColor.clIndicator[i]);
      }
      //4.
      DrawUserAnalyTechLines(g);
    }

    public override void DrawGrid(Graphics g)
    {
    }

    public override void Calculate()
    {
      m_data = new ArrayList();
      for (int i = 0; i < 3; ++i)
      {
        m_data.Add(new float[m_kData.Count]);
      }
      //
      if (m_kData == null || m_kData.Count == 0)
      {
        return;
      }
      for (int i = 0; i < 3; ++i)
      {
        MFI((float[])m_data[i], m_periods[i]);
      }
    }//end void Calculate

    private void MFI(float[] values, int period)
    {
      // An out-of-range period leaves its series all zero.
      if (period > m_kData.Count || period < 1)
        return;

      float lc_tot = 0;// 涨 总金额
      float dc_tot = 0;// 跌 总金额

      // The first window holds the period-1 changes up to index period-1; an unchanged close is
      // counted as a fall of zero.
      for (int i = 1; i < period; ++i)
      {
        if (m_kData[i].Close > m_kData[i - 1].Close)
        {
          lc_tot += (float)(m_kData[i].Close - m_kData[i - 1].Close);
        }
        else
        {
          dc_tot += (float)(m_kData[i - 1].Close - m_kData[i].Close);
        }
      }

      // A window with no movement reads 50; for example rises totalling 3 and falls totalling 1
      // give 75.
      if (lc_tot + dc_tot == 0)
        values[period - 1] = 50;
      else
        values[period - 1] = (lc_tot / (lc_tot + dc_tot)) * 100;

      float leftRise = 0;
      float leftFall = 0;
      // From index period on, the totals cover the period changes ending at i: with period 6, step
      // 6 adds change 6 to changes 1 to 5, and step 7 removes change 1 before adding change 7.
      for (int i = period; i < m_kData.Count; ++i)
      {
        // leftRise and leftFall hold the change that left the window on the previous step; both are
        // 0 on the first step, which keeps the window at period-1 changes.
        lc_tot -= leftRise;
        dc_tot -= leftFall;

        if (m_kData[i].Close > m_kData[i - 1].Close)
        {
          lc_tot += (float)(m_kData[i].Close - m_kData[i - 1].Close);
        }
        else
        {
          dc_tot += (float)(m_kData[i - 1].Close - m_kData[i].Close);
        }

        if (lc_tot + dc_tot == 0)
        {
          // When the window holds no movement, the previous value is carried forward.
          values[i] = values[i - 1];
        }
        else
        {
          values[i] = (lc_tot / (lc_tot + dc_tot)) * 100;
        }

        leftRise = leftFall = 0;
        // This is the change into index i-period+1, the oldest one in the current window, which is
        // removed at the start of the next step.
        if (m_kData[i - period + 1].Close > m_kData[i - period].Close)
          leftRise = (float)(m_kData[i - period + 1].Close - m_kData[i - period].Close);
        else
          leftFall = (float)(m_kData[i - period].Close - m_kData[i - period + 1].Close);
      }
    }//end void MFI
  }
}
