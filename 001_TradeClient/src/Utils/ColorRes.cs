using System.Windows.Media;

namespace TradeClient.Utils
{
    /// <summary>
    /// Named colours of the quote rows (X11 names).
    /// </summary>
    public static class ColorRes
    {
        public static readonly Color LightGreen = Color.FromRgb(0x90, 0xEE, 0x90);
        public static readonly Color Firebrick3 = Color.FromRgb(0xCD, 0x26, 0x26);
    }
}
