/*
 * Computes and draws MACD for the view's candles with fixed parameters 12, 26 and 9. Draw
 * optionally calls the empty DrawGrid. DrawIndicator then recomputes DIF, DEA and their difference
 * into m_data, resets the value range and widens it over the valid part of each series. It then
 * writes the axis labels and draws DIF and DEA as lines and MACD as up or down bars.
 */
using System;
using System.Collections;
using System.Drawing;
using BellaTix.INBKLine.Views;

namespace MacdIndicatorViews
{
  internal class MacdView : PELVONORGrid
  {
    private Pen yellowPen;///使用系统默认画笔
    private Pen redPen;
    private Pen bluePen;

    private int[] m_params = { 12, 26, 9 };

    public MacdView(BellaTix.INBKLineView view)
    {
      yellowPen = new Pen(Color.Yellow);
      redPen = new Pen(Color.Red);
      bluePen = new Pen(Color.Blue);

      PELVONORViewCtl = view;

      m_strIndicatorName = "MACD(" + m_params[0] + "," + m_params[1] + "," + m_params[2] + ")";
      m_strParamName = new string[] { "DIF", "DEA", "MACD" };
      m_iPrecision = 3;
    }

    public override void Draw(Graphics g)
    {
      //0.1绘背景
      if (IsShowGrid)
      {
        DrawGrid(g);
      }
      //1.按线段绘
      DrawIndicator(g);
    }

    private void DrawIndicator(Graphics g)
    {
      //2.计算各集
      Calculate();
      // The range is reset on every draw so only the current series count. The skip counts passed
      // on match where Calculate's values become real: DIF from index 25, DEA and MACD from index
      // 33.
      m_max = 0.0f; m_min = 10000.0f;
      if (m_data == null)
      {
        return;
      }
      GetValueMaxMin((float[])m_data[0], (m_params[1] - 1));
      GetValueMaxMin((float[])m_data[1], (m_params[1] + m_params[2] - 2));
      GetValueMaxMin((float[])m_data[2], (m_params[1] + m_params[2] - 2));
      DrawCoordinate(g, 2, 1000);//按小数点保留n位，写最大值与最小值
      //3.绘制线段
      DrawLine(g, (float[])m_data[0], m_params[1] - 1, rhColor.clIndicator[0]);
      DrawLine(g, (float[])m_data[1], m_params[1] + m_params[2] - 2, rhColor.clIndicator[1]);
      DrawHistogram(g, (float[])m_data[2], m_params[1] + m_params[2] - 2, rhColor.clIncrease, rhColor.clDecrease);
      DrawUserAnalyTechLines(g);
    }

    public override void DrawGrid(Graphics g)
    {
    }

    public override void Calculate()
    {
      if (m_kData == null)
      {
        return;
      }
      // The three arrays are added before the parameter check, so with fewer than 26 candles
      // m_data still holds three all-zero series.
      m_data = new ArrayList();
      for (int i = 0; i < 3; ++i)
      {
        m_data.Add(new float[m_kData.Count]);
      }
      for (int i = 0; i < 3; i++)
      {
        if ((m_params[i] > m_kData.Count) || (m_params[i] < 1))
        {
          return;
        }
      }
      float[] dif = (float[])m_data[0];
      float[] dea = (float[])m_data[1];
      float[] macd = (float[])m_data[2];

      float close = 0.0f;
      float emaS = 0.0f;
      float emaL = 0.0f;

      float[] ratio = new float[3];
      float[] sumClose = new float[3];
      for (int g = 0; g < 3; g++)
      {
        // Smoothing factor 2/(n+1): 2/13 for the short average and 2/27 for the long one.
        ratio[g] = (float)2 / (m_params[g] + 1);
        sumClose[g] = 0.0f;
      }
      for (int i = 0; i < m_kData.Count; ++i)
      {
        close = (float)m_kData[i].Close;
        // Each average is 0 until its n-th close, where it is seeded with the plain mean of the
        // first n closes, then updated exponentially; with 12 the seed lands at index 11.
        if (i < m_params[0])
        {
          sumClose[0] += close;
          emaS = (i == m_params[0] - 1) ? sumClose[0] / m_params[0] : 0.0f;
        }
        else
        {
          emaS = (close - emaS) * ratio[0] + emaS;
        }
        if (i < m_params[1])
        {
          sumClose[1] += close;
          emaL = (i == m_params[1] - 1) ? sumClose[1] / m_params[1] : 0.0f;
        }
        else
        {
          emaL = (close - emaL) * ratio[1] + emaL;
        }
        dif[i] = (i < m_params[0] - 1 || i < m_params[1] - 1) ? 0.0f : emaS - emaL;
        if (i < m_params[1] + m_params[2] - 1)
        {
          sumClose[2] += dif[i];
          // DEA is seeded at index long+signal-2 with the average of the first signal DIF values;
          // the leading zero DIFs add nothing to that sum.
          dea[i] = (i != m_params[1] + m_params[2] - 2) ? 0.0f : sumClose[2] / m_params[2];
        }
        else
        {
          // The factor 0.2 equals 2/(9+1), the signal smoothing factor for the shown parameters.
          dea[i] = (float)((dif[i] - dea[i - 1]) * 0.2) + dea[i - 1];
        }
        macd[i] = dif[i] - dea[i];
      }
    }//end void Calculate

    private void DrawHistogram(Graphics g, float[] values, int firstValid, Pen risePen, Pen fallPen)
    {

      if (values == null)
        return;

      if (m_max - m_min <= 0 || m_rc.Height - m_iTextH <= 0)
        return;

      int begin = (m_pos.m_Begin > firstValid ? m_pos.m_Begin : firstValid);
      int end = m_pos.m_End;
      if (begin > end)
        return;
      // x starts at the centre of the first drawn slot, shifted by the number of visible items
      // skipped to reach firstValid.
      float x = m_rc.X + m_pos.m_Ratio / 2f + (begin - m_pos.m_Begin) * m_pos.m_Ratio;
      // Each bar runs from the zero line, zeroY, to its own value.
      float valuePerPixel = (m_max - m_min) / (m_rc.Height - m_iTextH);
      // Example: with m_max 2, m_min -2 and 100 drawable pixels, each pixel is 0.04 and zeroY sits
      // 50 pixels below the plotting top.
      int zeroY = m_rc.Y + m_iTextH + (int)((m_max - 0f) / valuePerPixel);

      for (int i = begin; i <= end; i++)
      {
        // Positive values use risePen; zero and negative values use fallPen.
        if (values[i] > 0.0)
        {
          g.DrawLine(risePen, (int)x, zeroY, (int)x, m_rc.Y + m_iTextH + (int)((m_max - values[i]) / valuePerPixel));
        }
        else
        {
          g.DrawLine(fallPen, (int)x, zeroY, (int)x, m_rc.Y + m_iTextH + (int)((m_max - values[i]) / valuePerPixel));
        }
        x += m_pos.m_Ratio;
      }
    }//end void DrawHistogram
  }
}
