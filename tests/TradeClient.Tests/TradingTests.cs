/*
 * Checks the requests the trading pages build before sending them. It covers order structs filled
 * by IPROrderControl.SetOrderValues, the account report's date range, a withdrawal's JSON body,
 * the day's pre-order file path and the slip array of a pick-up reply. Each test calls the page's
 * own helper and compares the fields the server reads.
 */
using System;
using LitJson;
using PELVONORCipher;
using TradeClient.Model;
using TradeClient.NetWork.IPRCommunication;
using TradeClient.UserInterface.CommonTrade;
using TradeClient.UserInterface.InOutManager;
using TradeClient.Utils;
using Xunit;

namespace TradeClient.Tests
{
    /// <summary>Orders, queries and money: the requests the trading pages build, as the servers read them.</summary>
    public class TradingTests
    {
        [Fact]
        public void AnOrderTakesSideTypePriceAndLotsFromTheForm()
        {
            TC_ORDER_REQ order = new TC_ORDER_REQ();

            // EntrustBuy gives side 'B', order type 0 and open flag 'A'. The price text goes in
            // thousandths, 12.34 becoming 12340, and the lots text becomes a long.
            IPROrderControl.SetOrderValues(ref order, IPROrderControl.DoOrderType.EntrustBuy, 880001, "600001", "12.34", "3");

            Assert.Equal(('B', (short)0, 12340u, 3L), (order.m_cBuyOrSal, order.m_nOrderType, order.m_nPrice, order.m_nQuotity));
            Assert.Equal(("600001", 'A', 880001L), (IPRUtil.StringFromCharArray(order.m_cWare), order.m_cOpenOrFlat, order.m_nTraderID));

            // A market sale goes at the first bid the quote shows.
            IPROrderControl.SetOrderValues(ref order, IPROrderControl.DoOrderType.MarketSale, 880001, "600001", "12.30", "2");

            // The same struct is refilled through ref, and MarketSale gives side 'S' and order
            // type 1.
            Assert.Equal(('S', (short)1, 12300u, 2L), (order.m_cBuyOrSal, order.m_nOrderType, order.m_nPrice, order.m_nQuotity));
        }

        [Fact]
        public void TheAccountReportAsksForItsDatesAsYyyyMMddNumbers()
        {
            ChartCondition condition = new ChartCondition { Deal_num = 880001, BeginTime = "2024-01-05", EndTime = "2024-02-29" };

            // The dates lose their dashes and become yyyyMMdd numbers, and with no dates Begin is
            // 0.
            Assert.Equal((20240105u, 20240229u), (condition.Begin, condition.End));
            Assert.Equal(0u, new ChartCondition().Begin);
        }

        [Fact]
        public void AWithdrawalAsksForTheAmountInThousandthsWithTheCombosValues()
        {
            UserInfo user = new UserInfo { Account_name = "张三", Bank_no = "6222020000000001" };

            // 2.01 * 1000 is 2009.9999… as a double: the amount must still be 2010.
            JsonData body = DALNOMEXInOutMoneyPage.OutMoneyRequest("2.01", 880001, "123456", user, "ICBC", 3);

            // The amount is rounded to thousandths, not truncated, and the password is sent as the
            // INBAES base64 of its 16-character MD5.
            Assert.Equal(2010L, (long)body["Amount"]);
            Assert.Equal(1, (int)body["In_or_out"]);
            Assert.Equal(880001L, (long)body["Trader"]);
            Assert.Equal("6222020000000001", (string)body["Account_no"]);
            Assert.Equal("ICBC", (string)body["Bank_name"]);
            Assert.Equal(3, (int)body["Pay_type"]);
            Assert.Equal("PC", (string)body["Terminal"]);
            Assert.Equal(INBAES.EncryptToBase64String(EncryptUtils.ToMD5Encrypt16("123456")), (string)body["Nickpwd"]);
        }

        [Fact]
        public void PreOrdersGoToTheFileOfTheDayTheyAreSavedOn()
        {
            // A run of the program that started on an earlier day: a path computed once at start-up still holds that day.
            var once = typeof(IPRConfig).GetField("PRE_ORDER_LOCAL_PATH_END");
            // GetField returns null when no such static field exists, and then only today's file
            // name is checked.
            if (once != null) once.SetValue(null, "\\20000101.xml");

            Assert.Equal("\\" + DateTime.Now.ToString("yyyyMMdd") + ".xml", IPRConfig.PRE_ORDER_LOCAL_PATH_END);
        }

        [Fact]
        public void ThePickUpListReadsTheSlipsArrayOfItsReply()
        {
            MyJsonData reply = MyJsonMapper.ToObject("{\"Page\":{\"PageIndex\":1,\"PageSize\":20,\"TotalCount\":1},\"Wpus\":[{\"Id\":7,\"Ware_id\":\"600101\",\"Quantity\":100}]}");

            // The Wpus array serializes back to the same JSON text the reply held.
            Assert.Equal("[{\"Id\":7,\"Ware_id\":\"600101\",\"Quantity\":100}]", ((MyJsonData)reply["Wpus"]).ToJson());
        }
    }
}
