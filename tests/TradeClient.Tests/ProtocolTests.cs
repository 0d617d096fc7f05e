/*
 * Checks the bytes the trade and quote servers read. Order and quote requests are packed with
 * IPRUtil and checked at fixed offsets, and a bare header is unpacked into a page answer. Gateway
 * frames are built, and zlib replies are unpacked, using a local helper that builds a server
 * reply. It also pins how IPRUtil shows prices, times and dates, and how the JSON helpers treat
 * success and unreadable text. Each packet starts with the flag 0x7E and a type byte, then a
 * length at offset 2: a ushort for socket structs and a uint for gateway frames.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using TradeClient.NetWork.IPRCommunication;
using TradeClient.UserInterface.CommonTrade;
using TradeClient.Utils;
using Xunit;

namespace TradeClient.Tests
{
    public class ProtocolTests
    {
        [Fact]
        public void OrderIsTheBytesTheServerReadsAndBack()
        {
            // Filled as the order form fills it, with the head CoreOrderControl.DoOrder gives it.
            TC_ORDER_REQ order = new TC_ORDER_REQ();
            // m_nLen must be the full struct size, 72 bytes, because ParserPackageLength reads the
            // packet length back from the head.
            order.m_Head = new HEAD { m_nFlag = 126, m_nType = 0x07, m_nLen = (ushort)IPRUtil.SizeOfStruct(typeof(TC_ORDER_REQ)) };
            IPROrderControl.SetOrderValues(ref order, IPROrderControl.DoOrderType.EntrustBuy, 880001, "600001", "12.34", "300");

            byte[] bytes = IPRUtil.StructToBytes(order);

            // The layout checked below puts the ware code in bytes 4 to 15, padded with NULs. Then
            // come the open flag 'A' at 20, the side at 21, the price as a uint at 22, the lots as
            // a long at 26 and the trader id as a long at 56.
            Assert.Equal(72, bytes.Length);
            Assert.Equal(72, IPRUtil.ParserPackageLength(bytes));
            Assert.Equal("600001\0\0\0\0\0\0", Encoding.ASCII.GetString(bytes, 4, 12));
            Assert.Equal((byte)'A', bytes[20]);
            Assert.Equal((byte)'B', bytes[21]);
            // The price text is sent in thousandths, so "12.34" becomes 12340.
            Assert.Equal(12340u, BitConverter.ToUInt32(bytes, 22));
            Assert.Equal(300L, BitConverter.ToInt64(bytes, 26));
            Assert.Equal(880001L, BitConverter.ToInt64(bytes, 56));
            TC_ORDER_REQ back = (TC_ORDER_REQ)IPRUtil.BytesToStruct(bytes, typeof(TC_ORDER_REQ));
            Assert.Equal("600001", IPRUtil.StringFromCharArray(back.m_cWare));
            Assert.Equal('B', back.m_cBuyOrSal);
            Assert.Equal(12340u, back.m_nPrice);
        }

        [Fact]
        public void QuoteRequestCarriesItsLengthAndTwelveBytesPerWare()
        {
            QC_WARE_QUOT_REQ req;
            req.m_Head.m_nFlag = 126;
            req.m_Head.m_nType = 0x0E;
            // This is left at 0, yet the length asserted below reads 32, so StructToByteArray
            // writes the length into the head itself.
            req.m_Head.m_nLen = 0;
            req.m_nWareType = (ushort)QC_WARE_QUOT_REQ.QC_QUOT_REQ_TYPE.WARE_SUBSCRIBE;
            req.m_nCount = 2;
            // Each ware code takes 12 bytes, so two wares give 8 + 24 = 32 bytes, with the second
            // code starting at offset 20.
            req.m_pData = ("600001".PadRight(12, '\0') + "800013".PadRight(12, '\0')).ToCharArray();

            byte[] bytes = IPRUtil.StructToByteArray(req);

            Assert.Equal(32, bytes.Length);
            Assert.Equal(32, IPRUtil.ParserPackageLength(bytes));
            Assert.Equal(2, BitConverter.ToUInt16(bytes, 6));
            Assert.Equal("800013", Encoding.ASCII.GetString(bytes, 20, 6));
        }

        [Fact]
        public void BareHeaderAnswerReadsAsAnEmptyPage()
        {
            // This is only the 8-byte head, with length 8 in the ushort at offset 2, so the count
            // and total that are not there must read as 0.
            byte[] bare = { 0x7E, 0x5C, 8, 0, 0, 0, 0, 0 };

            TC_ORDER_PAGE_QUERY_ANSW page = (TC_ORDER_PAGE_QUERY_ANSW)IPRUtil.BytesToStruct(bare, typeof(TC_ORDER_PAGE_QUERY_ANSW));

            Assert.Equal(8, IPRUtil.ParserPackageLength(bare));
            Assert.Equal(0x5C, page.m_Head.m_nType);
            Assert.Equal(0u, page.m_nCount);
            Assert.Equal(0u, page.m_nTotal);
        }

        // A gateway reply: 8-byte head (flag, type, total length, reserved), then the zlib body.
        private static byte[] Reply(byte type, string json, int declaredExtra = 0)
        {
            MemoryStream body = new MemoryStream();
            // The zlib stream is closed before the body is copied, so every compressed byte has
            // been written; leaveOpen true keeps the MemoryStream usable after that.
            using (ZLibStream zlib = new ZLibStream(body, CompressionLevel.Optimal, true))
            {
                byte[] text = Encoding.UTF8.GetBytes(json);
                zlib.Write(text, 0, text.Length);
            }
            byte[] reply = new byte[8 + body.Length];
            reply[0] = 0x7E;
            reply[1] = type;
            // declaredExtra makes the uint length claim more bytes than the reply holds, for
            // example 5 more for a refused reply below.
            BitConverter.GetBytes((uint)(reply.Length + declaredExtra)).CopyTo(reply, 2);
            body.ToArray().CopyTo(reply, 8);
            return reply;
        }

        [Fact]
        public void HttpRequestFrameCarriesTypeLengthAndBody()
        {
            byte[] json = Encoding.UTF8.GetBytes("{\"Traderid\":880001,\"Name\":\"张三\"}");

            // The result is form text: "body=" followed by the base64 of the frame, with '+' sent
            // as %2B because a raw '+' in form data reads as a space.
            byte[] request = IPRUtil.BuildBodyAndAddPrefixWithDataAndType(json, 165, "TC");

            string form = Encoding.ASCII.GetString(request);
            Assert.StartsWith("body=", form);
            Assert.DoesNotContain("+", form);
            byte[] frame = Convert.FromBase64String(form.Substring(5).Replace("%2B", "+"));
            Assert.Equal(0x7E, frame[0]);
            Assert.Equal(165, frame[1]);
            // The frame length counts the 8-byte head plus the JSON bytes, and the JSON follows
            // the head unchanged.
            Assert.Equal((uint)(8 + json.Length), BitConverter.ToUInt32(frame, 2));
            Assert.Equal(json, frame[8..]);
        }

        [Fact]
        public void CompressedReplyComesBackAsItsJson()
        {
            string json = "{\"SuccMsg\":\"成功\",\"Banks\":[{\"Bank_name\":\"ICBC\"}]}";

            // Decompress undoes the zlib body and ParseBodyJsonString returns the JSON text; a
            // reply with SuccMsg counts as a success.
            string body = IPRUtil.ParseBodyJsonString(IPRUtil.Decompress(Reply(75, json)));

            Assert.Equal(json, body);
            Assert.True(body.IsJsonStringSuccess());
        }

        [Fact]
        public void ShortOrMislabelledReplyIsRefused()
        {
            byte[] wrongFlag = Reply(75, "{\"SuccMsg\":\"x\"}");
            wrongFlag[0] = (byte)'h';

            // Each of these yields an empty string: a 3-byte frame shorter than the head, a first
            // byte that is not 0x7E, and a declared length 5 bytes longer than the frame. Neither
            // empty text nor a reply carrying only ErrMsg counts as a success.
            Assert.Equal("", IPRUtil.ParseBodyJsonString(IPRUtil.Decompress(new byte[] { 0x7E, 75, 3 })));
            Assert.Equal("", IPRUtil.ParseBodyJsonString(IPRUtil.Decompress(wrongFlag)));
            Assert.Equal("", IPRUtil.ParseBodyJsonString(IPRUtil.Decompress(Reply(75, "{\"SuccMsg\":\"x\"}", 5))));
            Assert.False("".IsJsonStringSuccess());
            Assert.False("{\"ErrMsg\":\"密码错误\"}".IsJsonStringSuccess());
        }

        [Fact]
        public void UnreadableJsonGivesTheFallback()
        {
            var fallback = new System.Collections.Generic.List<int>();

            // When the text cannot be parsed, the call returns the same fallback instance it was
            // given.
            Assert.Same(fallback, "<html>".JsonToObject(fallback));
            Assert.Equal(new[] { 1, 2 }, "[1,2]".JsonToObject(fallback));
        }

        [Fact]
        public void PricesShowAsTheScreensShowThem()
        {
            CultureInfo culture = CultureInfo.CurrentCulture;
            // The invariant culture fixes '.' as the decimal mark in the expected strings, and
            // finally restores the caller's culture even when an assert fails.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            try
            {
                // Worked cases: 12340 over the default 1000 gives 12.34, -500 gives -0.50, and
                // 1500 over 10000 gives 0.15. A "-" passes through and a zero price shows as "-".
                // "12.34" parses back to 12340, and "-" parses to 0.
                Assert.Equal("12.34", IPRUtil.GetShowPriceString("12340"));
                Assert.Equal("12.34", "12340".GetShowPriceString(1000));
                Assert.Equal("-0.50", IPRUtil.GetShowPriceString("-500"));
                Assert.Equal("0.15", IPRUtil.GetShowPriceString("1500", 10000));
                Assert.Equal("-", IPRUtil.GetShowPriceString("-"));
                Assert.Equal("-", IPRUtil.CheckPriceValidity("0.00"));
                Assert.Equal("12.34", IPRUtil.CheckPriceValidity("12.34"));
                Assert.Equal(12340u, IPRUtil.GetPriceFormValue("12.34"));
                Assert.Equal(0u, IPRUtil.GetPriceFormValue("-"));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void TimesAndDatesShowAsTheScreensShowThem()
        {
            // A numeric time shows as 09:30:05 for 93005, so it is padded to six digits, and dates
            // in yyyyMMdd form gain dashes.
            Assert.Equal("09:30:05", IPRUtil.TimeToHHMMSSssFromUInt32(93005));
            Assert.Equal("23:59:59", IPRUtil.StringTimeHHMMSSFromInt(235959));
            Assert.Equal("2024-01-05", IPRUtil.UInt32DateToYYYYMMDDFromUInt32(20240105));
            Assert.Equal("2024-01-05", IPRUtil.UInt32StrDateToYYYYMMDDFromUInt32Str("20240105"));
        }
    }
}
