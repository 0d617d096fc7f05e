namespace BellaTix.Indicator
{
  /// <summary>
  /// The visible bars of a pane: first and last bar index, and the width of one bar in pixels.
  /// </summary>
  public class PELVONORIndicatorPos
  {
    public int m_Begin;
    public int m_End;
    public float m_Ratio;
  }
}
