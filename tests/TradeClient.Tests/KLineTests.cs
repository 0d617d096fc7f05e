/*
 * Tests the K-line bar store and the MACD calculation. History answers merged by AppendTrend must
 * come out date- and time-ordered with no duplicate bars. Live quotes sent through AppendWareQout
 * must update the last bar of every period or open a new minute bar. Repair quotes must open flat
 * bars only inside a trading section. GetCurrentDayTrend must keep only the last date. MacdView is
 * driven through reflection so its DIF, DEA and histogram series can be read at the first indexes
 * that get values.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using BellaTix.DataSource;
using Xunit;

namespace TradeClient.Tests
{
    // The chart's bar store as AppDataCenter feeds it (one shared instance, so each test uses its own ware),
    // and the MACD pane's arithmetic.
    public class KLineTests
    {
        private static readonly PELVONORDataSourceCenter Store = PELVONORDataSourceCenter.SharedInstance;

        /// <summary>
        /// The bar is flat: open, high, low and close all equal the price, and volume defaults to
        /// zero.
        /// </summary>
        private static INBKLineItemModel Bar(uint date, uint time, uint price, long volume = 0)
        {
            return new INBKLineItemModel { Date = date, Time = time, Open = price, High = price, Low = price, Close = price, Volume = volume };
        }

        // As AppDataCenter sends it: the previous cumulative quantity first, then the quote.
        private static void Quote(string ware, int time, int price, long lastQty, long qty)
        {
            // The bar's added volume is the gap between ContQty and this previous total. For
            // example, a quote with qty 130 after lastQty 100 adds 30.
            Store.nLastContQty = lastQty;
            Store.nLastContMoney = 0;
            Store.AppendWareQout(new PELVONORWareQuot { WareId = ware, Date = 20240105, Time = time, NewPrice = price, ContQty = qty }, false);
        }

        [Fact]
        public void OverlappingTrendAnswersMergeIntoOneOrderedListWithoutDuplicates()
        {
            Store.AppendTrend("MERGE", 1, new List<INBKLineItemModel> { Bar(20240105, 93000, 1000), Bar(20240105, 93100, 1010), Bar(20240105, 93200, 1020) });
            // The second answer overlaps the first, and is sorted by date only.
            Store.AppendTrend("MERGE", 1, new List<INBKLineItemModel> { Bar(20240104, 150000, 990), Bar(20240105, 93300, 1030), Bar(20240105, 93100, 1011) });

            List<INBKLineItemModel> bars = Store.GetTrend("MERGE", 1);
            // The bar from the day before sorts first even though its time, 150000, is the
            // largest.
            Assert.Equal(new[] { 150000u, 93000u, 93100u, 93200u, 93300u }, bars.Select(b => b.Time));
            Assert.Equal(1011u, bars[2].Close);
        }

        [Fact]
        public void ALiveQuoteMovesTheLastBarOfEachPeriodAndANewMinuteOpensABar()
        {
            Store.AppendTrend("LIVE", 1, new List<INBKLineItemModel> { Bar(20240105, 93000, 1000, 5) });
            Store.AppendTrend("LIVE", 5, new List<INBKLineItemModel> { Bar(20240105, 93000, 1000, 5) });

            Quote("LIVE", 93020, 1020, 100, 130);
            Quote("LIVE", 93040, 990, 130, 140);
            INBKLineItemModel bar = Store.GetTrend("LIVE", 1).Single();
            // Volume is 5 + (130 − 100) + (140 − 130) = 45. High takes 1020, then low and close
            // take 990.
            Assert.Equal((1000u, 1020u, 990u, 990u, 45L), (bar.Open, bar.High, bar.Low, bar.Close, bar.Volume));

            Quote("LIVE", 93105, 1005, 140, 150);
            List<INBKLineItemModel> minutes = Store.GetTrend("LIVE", 1);
            Assert.Equal(2, minutes.Count);
            // The quote at 09:31:05 opens a bar stamped 93100 with open and close at 1005 and
            // volume 150 − 140 = 10.
            Assert.Equal((93100u, 1005u, 1005u, 10L), (minutes[1].Time, minutes[1].Open, minutes[1].Close, minutes[1].Volume));
            // 09:31 is still in the five minutes from 09:30.
            INBKLineItemModel five = Store.GetTrend("LIVE", 5).Single();
            // The five-minute bar sums every quote: 5 + 30 + 10 + 10 = 55.
            Assert.Equal((1005u, 55L), (five.Close, five.Volume));
        }

        [Fact]
        public void TheIdleTimeOpensFlatBarsOnlyInsideTheTradingSections()
        {
            // The section starts at 32400 seconds (09:00) and lasts 150 minutes, so it ends at
            // 11:30.
            var morning = new PELVONORTradeSection { StartTime = 9 * 3600, SectMin = 150 };
            Store.TradeSectionList.Add(morning);
            try
            {
                Store.AppendTrend("IDLE", 1, new List<INBKLineItemModel> { Bar(20240105, 93000, 1000, 5) });
                // The previous total equals each quote's ContQty, so the repair quotes add no
                // volume.
                Store.nLastContQty = 100;
                Store.AppendRepairWareQout(new PELVONORWareQuot { WareId = "IDLE", Date = 20240105, Time = 93010, NewPrice = 1000, ContQty = 100 });
                Store.AppendRepairWareQout(new PELVONORWareQuot { WareId = "IDLE", Date = 20240105, Time = 93205, NewPrice = 1000, ContQty = 100 });
                // The quote at 12:00 falls after the 11:30 end, so it opens no bar.
                Store.AppendRepairWareQout(new PELVONORWareQuot { WareId = "IDLE", Date = 20240105, Time = 120000, NewPrice = 1000, ContQty = 100 });

                List<INBKLineItemModel> bars = Store.GetTrend("IDLE", 1);
                // The quote at 09:32:05 opens only the 09:32 bar, with zero volume.
                Assert.Equal(new[] { 93000u, 93200u }, bars.Select(b => b.Time));
                Assert.Equal((5L, 0L), (bars[0].Volume, bars[1].Volume));
            }
            finally
            {
                // The store is shared, so the section is removed again for the other tests.
                Store.TradeSectionList.Remove(morning);
            }
        }

        [Fact]
        public void TheCurrentDayTrendHoldsTheLastDayAndIsEmptyForAnUnknownWare()
        {
            Assert.Empty(Store.GetCurrentDayTrend("NO-SUCH-WARE", 1));

            Store.AppendTrend("DAY", 1, new List<INBKLineItemModel> { Bar(20240104, 145900, 990), Bar(20240105, 93000, 1000), Bar(20240105, 93100, 1010) });
            Assert.Equal(new[] { 93000u, 93100u }, Store.GetCurrentDayTrend("DAY", 1).Select(b => b.Time));
        }

        [Fact]
        public void MacdStartsDifAtTheLongSeedAndDeaAtTheSignalSeed()
        {
            // On closes rising 10 a bar, the 12 and 26 bar averages lag by 55 and 125: DIF = DEA = 70.
            var macd = (MacdIndicatorViews.MacdView)RuntimeHelpers.GetUninitializedObject(typeof(MacdIndicatorViews.MacdView));
            typeof(MacdIndicatorViews.MacdView).GetField("m_params", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(macd, new[] { 12, 26, 9 });
            // These are forty bars whose closes rise 10 per bar, starting at 1000.
            macd.m_kData = Enumerable.Range(0, 40).Select(i => Bar(20240105, (uint)i, (uint)(1000 + 10 * i))).ToList();
            macd.Calculate();

            // The series live in the base grid's private m_data, in the order DIF, DEA, histogram.
            var data = (ArrayList)typeof(BellaTix.INBKLine.Views.PELVONORGrid).GetField("m_data", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(macd);
            float[] dif = (float[])data[0], dea = (float[])data[1], histogram = (float[])data[2];
            // DIF first gets a value at index 25, the 26th bar. DEA needs 9 DIF values more, so it
            // starts at 25 + 9 − 1 = 33.
            Assert.Equal((0f, 70f), (dif[24], dif[25]));
            Assert.Equal((0f, 70f), (dea[32], dea[33]));
            // DIF equals DEA at index 33, so the histogram there is zero to three decimal places.
            Assert.Equal(0f, histogram[33], 3);
        }
    }
}
