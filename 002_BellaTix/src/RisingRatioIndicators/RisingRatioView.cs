/*
 * Draws two RSI-named lines for windows of 12 and 24 bars, each the share of rising closes in the
 * window as a percentage. Draw calculates the series, gathers the value range starting at each
 * period's index, writes axis labels, then draws each line from that same index.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using BellaTix.INBKLine.Views;

namespace RisingRatioIndicators
{
  internal class RisingRatioView : PELVONORGrid
  {
    private int[] m_periods = { 12, 24 };

    public RisingRatioView(BellaTix.INBKLineView view)
    {
      PELVONORViewCtl = view;
      m_strIndicatorName = "RSI";
      int count = m_periods.Count();

      m_strParamName = new string[count];

      for (int i = 0; i < count; ++i)
      {
        m_strParamName[i] = "RSI" + m_periods[i];
      }
      m_iPrecision = 2;
    }

    public override void Draw(Graphics g)
    {
      if (m_kData == null)
      {
        return;
      }
      //1.计算各集
      Calculate();
      m_max = -10000.0f; m_min = 10000.0f;
      //
      for (int i = 0; i < m_periods.Count(); ++i)
      {
        GetValueMaxMin((float[])m_data[i], m_periods[i]);
      }
      //
      DrawCoordinate(g, 2, 1);//按小数点保留n位，写最大值与最小值
      //2.绘制线段
      for (int i = 0; i < m_periods.Count(); ++i)
      {
        DrawLine(g, (float[])m_data[i], m_periods[i], rhColor.clIndicator[i]);
      }
      //3.
      DrawUserAnalyTechLines(g);
    }

    public override void DrawGrid(Graphics g)
    {
      //这个指标里没有网格
    }

    public override void Calculate()
    {
      m_data = new ArrayList();
      for (int i = 0; i < 3; ++i)
      {
        m_data.Add(new float[m_kData.Count]);
      }
      //
      if (m_kData == null || m_kData.Count() == 0)
      {
        return;
      }
      for (int i = 0; i < m_periods.Count(); ++i)
      {
        // A period longer than the candle count, or not positive, leaves its series all zero.
        if (m_periods[i] <= m_kData.Count() && m_periods[i] > 0)
        {
          m_data[i] = new float[m_kData.Count()];
          Rsi((float[])m_data[i], m_periods[i]);
        }
      }
    }//end void Calculate

    private void Rsi(float[] rsi, int N)
    {
      if (rsi == null)
        return;

      // sum counts rising closes; the first loop covers the N-1 changes ending at index N-1.
      double sum = 0.0;
      //////1.前N天先求和
      for (int i = 1; i < N; i++)
      {
        if (m_kData[i].Close > m_kData[i - 1].Close)
          sum++;
      }

      // Each step adds change i to make N changes, stores the percentage, then drops the oldest
      // change i-N+1 so the next step slides by one; with N 12 and 9 rises, rsi[i] is 75.
      for (int i = N; i < m_kData.Count; i++)
      {
        if (m_kData[i].Close > m_kData[i - 1].Close)
          sum++;
        rsi[i] = (float)(sum / N * 100);

        int idx = i - N + 1;
        if (m_kData[idx].Close > m_kData[idx - 1].Close)
          sum--;
      }
    }
    //end 函数 Rsi计算
  }
}
