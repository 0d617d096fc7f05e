using System;

namespace TradeClient.Model
{
    public partial class CoreWareModel
    {
        /// <summary>
        /// The wares of a sector that neither rose nor fell, never below 0: 100 - 60 - 50 gives 0.
        /// </summary>
        internal static long FlatCount(uint totalStock, ushort fallCount, ushort riseCount)
        {
            return Math.Max(0, (long)totalStock - fallCount - riseCount);
        }
    }
}
