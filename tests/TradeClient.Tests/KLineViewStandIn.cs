using System.Collections.Generic;
using BellaTix.Constant;

namespace BellaTix
{
    // Test stand-in of the chart view (a WPF element): only what the linked pane base reads.
    public class INBKLineView
    {
        public static int DefaultThemeId;
        public List<INBKLineConstant.UserDrawRecord> DrawingsRecordList = new List<INBKLineConstant.UserDrawRecord>();
    }
}
