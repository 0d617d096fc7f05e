/*
 * Converts color strings such as "#FF7B9643" into WPF Color values through ColorConverter and
 * exposes the toolbar background color built that way.
 */
using System.Windows.Media;

namespace TradeClient.Utils
{
    class IPRMixColor
    {
        /// <summary>
        /// 返回16进制的颜色值
        /// </summary>
        /// <param name="hexColor"></param>
        /// <returns></returns>
        public static Color ColorFromHex(string hexColor)
        {
            // An unparsable string makes ColorConverter throw; nothing here catches it.
            return (Color)ColorConverter.ConvertFromString(hexColor);
        }

        /// <summary>
        /// 软件工具栏的背景墨绿色
        /// </summary>
        public static Color ToolBarBgDarkGreen
        {
            get
            {
                return ColorFromHex("#FF7B9643");
            }
        }
    }
}
