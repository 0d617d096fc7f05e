using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TradeClient.UserInterface;
using TradeClient.Utils;
using Xunit;

namespace TradeClient.Tests
{
    // The server address job (线路设置) from the server list of the start, and the main window's
    // period buttons.
    public class StartAndChartTests
    {
        // The answer to message 223 as CheckUpdateWindow reads it: two hosts, each with a trade
        // and a quote server.
        private const string ServerList =
            "[{\"Id\":1,\"Host\":\"127.0.0.1\",\"Port\":\"9988\",\"Type\":1},{\"Id\":2,\"Host\":\"127.0.0.1\",\"Port\":\"8888\",\"Type\":2}," +
            "{\"Id\":3,\"Host\":\"127.0.0.2\",\"Port\":\"9989\",\"Type\":1},{\"Id\":4,\"Host\":\"127.0.0.2\",\"Port\":\"8889\",\"Type\":2}]";

        [Fact]
        public void TheSiteUsedInTheAddressWindowIsTheServerTheLoginConnectsTo()
        {
            List<ServiceInfo2> servers = ServerList.JsonToObject(new List<ServiceInfo2>());
            List<ServiceInfo> sites = ServiceInfo.SitesOf(servers);
            // The 站点 column shows HostName: each site is named by its host.
            Assert.Equal(new[] { ("127.0.0.1", "127.0.0.1", "9988", "8888"), ("127.0.0.2", "127.0.0.2", "9989", "8889") },
                sites.Select(s => (s.HostName, s.Host, s.TradePort, s.QuotPort)));

            // "使用" writes the second site's host and trade port to the settings; the login then
            // starts the trade list over (SetServiceConfig(1, true)).
            List<ServiceInfo2> trade = servers.Where(s => s.Type == (int)ServerType.TRADE).ToList();
            Assert.Equal("9989", ServiceInfo2.Next(trade, true, sites[1].Host, int.Parse(sites[1].TradePort)).Port);
            // A full server (trade error 12) moves on to the one not yet used, then none is left.
            Assert.Equal("9988", ServiceInfo2.Next(trade, false, sites[1].Host, int.Parse(sites[1].TradePort)).Port);
            Assert.Null(ServiceInfo2.Next(trade, false, sites[1].Host, int.Parse(sites[1].TradePort)));
            // Settings naming no listed server start from the first.
            Assert.Equal("9988", ServiceInfo2.Next(trade, true, "localhost", 1).Port);
        }

        // The period a button sends to the quote server and files its bars under is the code the
        // chart's toolbar, the bar store and QC_WARE_TREND_REQ use: minutes, 1500 day, 1600 week,
        // 1700 month.
        [Fact]
        public void ThePeriodButtonsSendTheChartsPeriodCodes()
        {
            Dictionary<string, int> tags = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Linked", "IPRMainWindow.xaml"))
                .Descendants().Where(e => e.Name.LocalName == "TimeSpanButton" && e.Attribute("Tag") != null)
                .ToDictionary(e => (string)e.Attribute("Content"), e => int.Parse((string)e.Attribute("Tag")));
            var periods = new Dictionary<string, int>
            {
                { "1分钟", 1 }, { "5分钟", 5 }, { "15分钟", 15 }, { "30分钟", 30 }, { "1小时", 60 },
                { "2小时", 120 }, { "4小时", 240 }, { "日K", 1500 }, { "周K", 1600 }, { "月K", 1700 }
            };
            Assert.Equal(periods.OrderBy(p => p.Key), tags.OrderBy(p => p.Key));
        }
    }
}
