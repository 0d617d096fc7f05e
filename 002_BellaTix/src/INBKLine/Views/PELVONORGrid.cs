using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using BellaTix.Constant;
using BellaTix.DataSource;
using BellaTix.Indicator;

namespace BellaTix.INBKLine.Views
{
  /// <summary>
  /// Base of the chart's panes. The view lays each pane out (m_rc, m_iTextH, m_pos, m_kData)
  /// before Draw; a pane computes its series into m_data and maps bar i to
  /// x = m_rc.X + m_Ratio/2 + (i - m_Begin) * m_Ratio and value v to
  /// y = m_rc.Y + m_iTextH + (m_max - v) / ((m_max - m_min) / (m_rc.Height - m_iTextH)).
  /// </summary>
  public abstract class PELVONORGrid
  {
    public static PELVONORColorBrush rhColor;

    public BellaTix.INBKLineView PELVONORViewCtl { get; set; }

    public List<INBKLineItemModel> m_kData;

    public float FrameHeight;
    public float FrameWidth;

    public bool IsShowGrid;

    /// <summary>
    /// Divisor of the values in the title; DrawCoordinate sets it to the divisor of the axis.
    /// </summary>
    public int TechBase = 1;

    protected ArrayList m_data;
    protected string m_strIndicatorName = "";
    protected string[] m_strParamName = new string[0];
    protected int m_iPrecision = 2;
    protected PELVONORIndicatorPos m_pos;
    protected Rectangle m_rc;
    protected int m_iTextH = 14;
    protected float m_max;
    protected float m_min;

    public abstract void Draw(Graphics g);

    public abstract void DrawGrid(Graphics g);

    public abstract void Calculate();

    internal Rectangle Frame
    {
      get { return m_rc; }
    }

    internal void SetFrame(Rectangle rc, int textH, float frameHeight, PELVONORIndicatorPos pos, List<INBKLineItemModel> data)
    {
      m_rc = rc;
      m_iTextH = textH;
      FrameHeight = frameHeight;
      FrameWidth = rc.Width;
      m_pos = pos;
      m_kData = data;
      if (rhColor == null)
      {
        rhColor = new PELVONORColorBrush(INBKLineView.DefaultThemeId);
      }
    }

    protected float XOf(int index)
    {
      return m_rc.X + m_pos.m_Ratio / 2f + (index - m_pos.m_Begin) * m_pos.m_Ratio;
    }

    protected float YOf(float value)
    {
      return m_rc.Y + m_iTextH + (m_max - value) / ((m_max - m_min) / (m_rc.Height - m_iTextH));
    }

    /// <summary>
    /// The value at pixel row y, by the scale of the last draw.
    /// </summary>
    internal float ValueAt(float y)
    {
      if (m_max - m_min <= 0 || m_rc.Height - m_iTextH <= 0)
      {
        return m_min;
      }
      return m_max - (y - m_rc.Y - m_iTextH) * (m_max - m_min) / (m_rc.Height - m_iTextH);
    }

    /// <summary>
    /// Draws the series as a line from the later of the first visible bar and firstValid.
    /// </summary>
    protected void DrawLine(Graphics g, float[] values, int firstValid, Pen pen)
    {
      if (values == null || m_pos == null || m_max - m_min <= 0 || m_rc.Height - m_iTextH <= 0)
      {
        return;
      }
      int end = Math.Min(m_pos.m_End, values.Length - 1);
      for (int i = Math.Max(m_pos.m_Begin, firstValid) + 1; i <= end; i++)
      {
        g.DrawLine(pen, XOf(i - 1), YOf(values[i - 1]), XOf(i), YOf(values[i]));
      }
    }

    /// <summary>
    /// Widens m_max/m_min to the visible values of the series from firstValid on; callers reset
    /// them first.
    /// </summary>
    protected void GetValueMaxMin(float[] values, int firstValid)
    {
      if (values == null || m_pos == null)
      {
        return;
      }
      int end = Math.Min(m_pos.m_End, values.Length - 1);
      for (int i = Math.Max(m_pos.m_Begin, firstValid); i <= end; i++)
      {
        m_max = Math.Max(m_max, values[i]);
        m_min = Math.Min(m_min, values[i]);
      }
    }

    /// <summary>
    /// Writes the maximum and the minimum of the scale beside the pane, divided by divisor and
    /// with the given decimals.
    /// </summary>
    protected void DrawCoordinate(Graphics g, int decimals, int divisor)
    {
      TechBase = divisor;
      if (m_max < m_min)
      {
        return;
      }
      string format = "F" + decimals;
      float h = rhColor.ftText.Height;
      WriteAxis(g, (m_max / divisor).ToString(format), m_rc.Y + m_iTextH - h / 2);
      WriteAxis(g, (m_min / divisor).ToString(format), m_rc.Bottom - h / 2);
    }

    private void WriteAxis(Graphics g, string text, float y)
    {
      y = Math.Max(m_rc.Y, Math.Min(y, m_rc.Bottom - rhColor.ftText.Height));
      if (m_rc.X >= 30)
      {
        StringFormat right = new StringFormat { Alignment = StringAlignment.Far };
        g.DrawString(text, rhColor.ftText, rhColor.clText, new RectangleF(0, y, m_rc.X - 2, rhColor.ftText.Height + 2), right);
      }
      else
      {
        g.DrawString(text, rhColor.ftText, rhColor.clText, m_rc.X + 2, y);
      }
    }

    /// <summary>
    /// Moving average of the close over period bars; 0 before index period-1.
    /// </summary>
    protected void AverageClose(int period, float[] output)
    {
      if (m_kData == null || output == null || period < 1)
      {
        return;
      }
      double sum = 0;
      for (int i = 0; i < m_kData.Count && i < output.Length; i++)
      {
        sum += m_kData[i].Close;
        if (i >= period)
        {
          sum -= m_kData[i - period].Close;
        }
        output[i] = i >= period - 1 ? (float)(sum / period) : 0f;
      }
    }

    /// <summary>
    /// Scales, labels and draws every series of m_data as a line, series k from first[k]. Used by
    /// the panes whose series are all lines.
    /// </summary>
    protected void DrawIndicatorLines(Graphics g, int[] first, int decimals, int divisor)
    {
      if (m_data == null)
      {
        return;
      }
      m_max = float.MinValue;
      m_min = float.MaxValue;
      for (int k = 0; k < m_data.Count; k++)
      {
        GetValueMaxMin((float[])m_data[k], first[k]);
      }
      DrawCoordinate(g, decimals, divisor);
      for (int k = 0; k < m_data.Count; k++)
      {
        DrawLine(g, (float[])m_data[k], first[k], rhColor.clIndicator[k % rhColor.clIndicator.Length]);
      }
      DrawUserAnalyTechLines(g);
    }

    /// <summary>
    /// Writes the name of the indicator and the value of each series at bar index, from x = m_rc.X
    /// at row y.
    /// </summary>
    internal void DrawTitle(Graphics g, int index, float y)
    {
      float x = m_rc.X + 2;
      g.DrawString(m_strIndicatorName, rhColor.ftText, rhColor.clText, x, y);
      x += g.MeasureString(m_strIndicatorName, rhColor.ftText).Width + 4;
      for (int k = 0; m_data != null && k < m_data.Count && k < m_strParamName.Length; k++)
      {
        float[] values = (float[])m_data[k];
        if (index < 0 || index >= values.Length)
        {
          continue;
        }
        string text = m_strParamName[k] + ":" + (values[index] / TechBase).ToString("F" + m_iPrecision);
        using (SolidBrush brush = new SolidBrush(rhColor.clIndicator[k % rhColor.clIndicator.Length].Color))
        {
          g.DrawString(text, rhColor.ftText, brush, x, y);
        }
        x += g.MeasureString(text, rhColor.ftText).Width + 4;
      }
    }

    /// <summary>
    /// Draws the user's lines that were drawn on this pane.
    /// </summary>
    protected void DrawUserAnalyTechLines(Graphics g)
    {
      if (PELVONORViewCtl == null || m_pos == null || m_max - m_min <= 0 || m_rc.Height - m_iTextH <= 0)
      {
        return;
      }
      Pen pen = rhColor.clDrawing;
      foreach (INBKLineConstant.UserDrawRecord record in PELVONORViewCtl.DrawingsRecordList)
      {
        if (record.Pane != this || record.Points.Count == 0)
        {
          continue;
        }
        List<PointF> p = record.Points.ConvertAll(d => new PointF(m_rc.X + m_pos.m_Ratio / 2f + (d.X - m_pos.m_Begin) * m_pos.m_Ratio, YOf(d.Y)));
        switch (record.type)
        {
          case INBKLineConstant.DrawLineType.TrendLine:
            if (p.Count >= 2) g.DrawLine(pen, p[0], p[1]);
            break;
          case INBKLineConstant.DrawLineType.ParallelLine:
            if (p.Count >= 3)
            {
              // The parallel runs through the third point, over the same bars as the first line.
              float dx = p[1].X - p[0].X;
              float lineY = dx == 0 ? p[0].Y : p[0].Y + (p[1].Y - p[0].Y) * (p[2].X - p[0].X) / dx;
              float dy = p[2].Y - lineY;
              g.DrawLine(pen, p[0], p[1]);
              g.DrawLine(pen, p[0].X, p[0].Y + dy, p[1].X, p[1].Y + dy);
            }
            break;
          case INBKLineConstant.DrawLineType.HorizontalLine:
            g.DrawLine(pen, m_rc.Left, p[0].Y, m_rc.Right, p[0].Y);
            break;
          case INBKLineConstant.DrawLineType.VerticalLine:
            g.DrawLine(pen, p[0].X, m_rc.Top + m_iTextH, p[0].X, m_rc.Bottom);
            break;
          case INBKLineConstant.DrawLineType.GoldenRationLine:
            if (p.Count >= 2)
            {
              foreach (float ratio in new float[] { 0f, 0.382f, 0.5f, 0.618f, 1f })
              {
                float value = record.Points[1].Y + (record.Points[0].Y - record.Points[1].Y) * ratio;
                float y = YOf(value);
                g.DrawLine(pen, m_rc.Left, y, m_rc.Right, y);
                g.DrawString(ratio.ToString("0.000") + "  " + (value / TechBase).ToString("F2"), rhColor.ftText, rhColor.clText, m_rc.Left + 2, y - rhColor.ftText.Height);
              }
            }
            break;
          case INBKLineConstant.DrawLineType.Signet:
            g.FillEllipse(Brushes.Gold, p[0].X - 3, p[0].Y - 3, 6, 6);
            g.DrawString((record.Points[0].Y / TechBase).ToString("F2"), rhColor.ftText, Brushes.Gold, p[0].X + 5, p[0].Y - rhColor.ftText.Height / 2);
            break;
        }
      }
    }
  }
}
