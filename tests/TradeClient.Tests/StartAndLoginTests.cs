using System.Collections.Generic;
using System.Linq;
using TradeClient.UserInterface;
using Xunit;

namespace TradeClient.Tests
{
    // The start and the login: the sites 线路设置 lists from the server list of the start.
    public class StartAndLoginTests
    {
        // The 站点 column shows HostName: each site is named by its host.
        [Fact]
        public void EachSiteOfTheAddressWindowIsNamedByItsHost()
        {
            List<ServiceInfo2> servers = new List<ServiceInfo2>
            {
                new ServiceInfo2 { Host = "127.0.0.1", Port = "9988", Type = (int)ServerType.TRADE },
                new ServiceInfo2 { Host = "127.0.0.2", Port = "8889", Type = (int)ServerType.QUOTE }
            };
            Assert.Equal(new[] { "127.0.0.1", "127.0.0.2" }, ServiceInfo.SitesOf(servers).Select(s => s.HostName));
        }
    }
}
