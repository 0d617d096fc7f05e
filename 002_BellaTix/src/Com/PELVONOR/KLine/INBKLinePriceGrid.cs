/*
 * Draws the price pane from the bars in m_kData. Draw takes the vertical range from the view's
 * HighestPrice and LowestPrice rather than from the bars. It then draws either the close line with
 * a previous-close reference line, or one candle or OHLC mark per visible bar, and ends with the
 * user's drawn lines. Calculate only stores the closes, as the single series the trend line reads.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;
using BellaTix.Constant;
using BellaTix.DataSource;
using BellaTix.INBKLine.Views;

namespace BellaTix.Com.PELVONOR.KLine
{
  /// <summary>
  /// The price pane: the intraday trend line, candles or American lines of the visible bars, on
  /// the view's price range (HighestPrice, LowestPrice), which the MA overlay shares.
  /// </summary>
  public class INBKLinePriceGrid : PELVONORGrid
  {
    public INBKLinePriceGrid(INBKLineView view)
    {
      PELVONORViewCtl = view;
      TechBase = 1000;
    }

    public override void Draw(Graphics g)
    {
      // Nothing is drawn, not even the axes, when there are no bars.
      if (m_kData == null || m_kData.Count == 0)
      {
        return;
      }
      // Calculate must run before the trend branch, which reads m_data[0].
      Calculate();
      m_max = (float)PELVONORViewCtl.HighestPrice;
      m_min = (float)PELVONORViewCtl.LowestPrice;
      DrawCoordinate(g, 2, 1000);
      // A flat or inverted range, or a pane no taller than its text row, leaves only the axes.
      if (m_max - m_min <= 0 || m_rc.Height - m_iTextH <= 0)
      {
        return;
      }
      INBKLineConstant.KLineType type = PELVONORViewCtl.KlneViewLineType;
      if (type == INBKLineConstant.KLineType.KLineTrendType)
      {
        // A previous close of 0 means none is known, so the reference line is left out.
        if (PELVONORViewCtl.PreClose > 0)
        {
          float y = YOf(PELVONORViewCtl.PreClose);
          g.DrawLine(rhColor.clGrid, m_rc.Left, y, m_rc.Right, y);
        }
        // The close line starts at bar 0, as every close is valid.
        DrawLine(g, (float[])m_data[0], 0, rhColor.clIndicator[0]);
      }
      else
      {
        // This is half the body width, at least 1 px: with m_Ratio 10 the body is 7 px wide, and
        // with m_Ratio 2 it is 2 px.
        float half = Math.Max(1f, m_pos.m_Ratio * 0.35f);
        // The visible range is clipped to the bars that exist.
        int end = Math.Min(m_pos.m_End, m_kData.Count - 1);
        for (int i = Math.Max(0, m_pos.m_Begin); i <= end; i++)
        {
          INBKLineItemModel bar = m_kData[i];
          float x = XOf(i);
          // A bar closing at its open counts as rising.
          Pen pen = bar.Close >= bar.Open ? rhColor.clIncrease : rhColor.clDecrease;
          float yOpen = YOf(bar.Open);
          float yClose = YOf(bar.Close);
          if (type == INBKLineConstant.KLineType.KLineCandleType)
          {
            float top = Math.Min(yOpen, yClose);
            float bottom = Math.Max(yOpen, yClose);
            g.DrawLine(pen, x, YOf(bar.High), x, top);
            g.DrawLine(pen, x, bottom, x, YOf(bar.Low));
            // Rising candles are hollow, falling ones filled.
            if (bar.Close >= bar.Open)
            {
              // Bodies get at least 1 px of height, so a bar whose open equals its close still
              // shows.
              g.DrawRectangle(pen, x - half, top, 2 * half, Math.Max(1f, bottom - top));
            }
            else
            {
              using (SolidBrush brush = new SolidBrush(pen.Color))
              {
                g.FillRectangle(brush, x - half, top, 2 * half, Math.Max(1f, bottom - top));
              }
            }
          }
          else
          {
            // An American bar is a high-to-low stroke with the open ticked to the left and the
            // close to the right.
            g.DrawLine(pen, x, YOf(bar.High), x, YOf(bar.Low));
            g.DrawLine(pen, x - half, yOpen, x, yOpen);
            g.DrawLine(pen, x, yClose, x + half, yClose);
          }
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
      if (m_kData != null)
      {
        m_data.Add(m_kData.Select(b => (float)b.Close).ToArray());
      }
    }
  }
}
