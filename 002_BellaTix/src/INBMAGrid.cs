/*
 * Draws moving-average lines for periods 5, 10, 20, 30 and 60 over the candlestick area of a
 * parent grid, sharing that grid's view control and candle data. Each Draw first refreshes the
 * visible index range, pixel rectangle and price range from the view control and parent frame.
 * Then, when candles exist, it rebuilds one float array per period through AverageClose and draws
 * each line, skipping its first period-1 entries.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Linq;

using BellaTix.INBKLine.Views;
using BellaTix.Indicator;

namespace BellaTix
{
  public class INBMAGrid : PELVONORGrid
  {
    /// <summary>
    /// Each period yields one parameter name, one data array and one colour slot, matched by index.
    /// </summary>
    private int[] m_periods = { 5, 10, 20, 30, 60 };
    private PELVONORGrid m_parentGrid;

    public INBMAGrid() { }
    public INBMAGrid(PELVONORGrid parentGrid)
    {
      m_parentGrid = parentGrid;
      this.PELVONORViewCtl = m_parentGrid.PELVONORViewCtl;
      m_strIndicatorName = "MA";
      TechBase = 1000;
      int length = m_periods.Count();
      m_strParamName = new string[length];
      for (int i = 0; i < m_periods.Count(); ++i)
      {
        m_strParamName[i] = "MA" + m_periods[i];
      }
      BaseParams();
    }

    private void BaseParams()
    {
      if (m_pos == null)
      {
        m_pos = new PELVONORIndicatorPos();
      }
      // Begin and End are absolute candle indices of the first and last visible items; 100 items
      // shown from index 400 give 400 and 499.
      m_pos.m_Begin = PELVONORViewCtl.ShowKLineStartIndex;
      m_pos.m_End = PELVONORViewCtl.ShowKLineStartIndex + PELVONORViewCtl.ShowKLineItems.Count - 1;
      m_pos.m_Ratio = PELVONORViewCtl.ItemSpace;
      //
      m_rc.Height = (int)m_parentGrid.FrameHeight - 2 * PELVONORViewCtl.KLineViewOffsetHeight;
      m_rc.Width = (int)m_parentGrid.FrameWidth;
      m_rc.X = (int)PELVONORViewCtl.ContentOffsetX;
      m_rc.Y = 12;
      m_iTextH = 0;
      m_max = (float)PELVONORViewCtl.HighestPrice;
      m_min = (float)PELVONORViewCtl.LowestPrice;
      if (PELVONORGrid.rhColor == null)
      {
        rhColor = new PELVONORColorBrush(INBKLineView.DefaultThemeId);
      }
    }

    public override void Draw(Graphics graphic)
    {
      BaseParams();
      if (m_parentGrid.m_kData == null || m_parentGrid.m_kData.Count == 0)
      {
        return;
      }
      Calculate();
      for (int i = 0; i < m_periods.Count(); ++i)
      {
        DrawLine(graphic, (float[])m_data[i], m_periods[i] - 1, PELVONORGrid.rhColor.clIndicator[i]);
      }
      DrawUserAnalyTechLines(graphic);
    }

    public override void DrawGrid(Graphics graphic)
    {
    }

    public override void Calculate()
    {
      m_data = new ArrayList();
      if (m_parentGrid.m_kData == null || m_parentGrid.m_kData.Count() == 0)
      {
        return;
      }
      for (int i = 0; i < m_periods.Count(); ++i)
      {
        m_data.Add(new float[m_parentGrid.m_kData.Count()]);
        AverageClose(m_periods[i], (float[])m_data[i]);
      }
    }
  }
}
