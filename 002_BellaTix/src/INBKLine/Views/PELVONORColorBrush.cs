using System.Drawing;

namespace BellaTix.INBKLine.Views
{
  /// <summary>
  /// Pens, brushes and the font the panes draw with. There is one theme, on a dark background.
  /// </summary>
  public class PELVONORColorBrush
  {
    /// <summary>
    /// One pen per series of an indicator, in series order.
    /// </summary>
    public Pen[] clIndicator;
    /// <summary>
    /// Rising bars (close at or above open) and falling bars.
    /// </summary>
    public Pen clIncrease;
    public Pen clDecrease;
    public Pen clGrid;
    public Pen clFrame;
    public Pen clCross;
    public Pen clDrawing;
    public Brush clText;
    public Font ftText;

    public PELVONORColorBrush(int themeId)
    {
      clIndicator = new Pen[]
      {
        new Pen(Color.White), new Pen(Color.Yellow), new Pen(Color.Magenta),
        new Pen(Color.LimeGreen), new Pen(Color.DeepSkyBlue), new Pen(Color.Orange)
      };
      clIncrease = new Pen(Color.Red);
      clDecrease = new Pen(Color.Cyan);
      clGrid = new Pen(Color.FromArgb(0x60, 0, 0)) { DashStyle = System.Drawing.Drawing2D.DashStyle.Dot };
      clFrame = new Pen(Color.FromArgb(0xB0, 0, 0));
      clCross = new Pen(Color.Gainsboro);
      clDrawing = new Pen(Color.Gold);
      clText = new SolidBrush(Color.Silver);
      ftText = new Font("Arial", 11f, GraphicsUnit.Pixel);
    }
  }
}
