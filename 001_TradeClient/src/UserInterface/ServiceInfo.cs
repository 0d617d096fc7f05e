using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TradeClient.Utils;

namespace TradeClient.UserInterface
{
    /// <summary>
    /// Server row in the address list. Status raises change notification so ping results refresh
    /// the grid cell; the other properties do not.
    /// </summary>
    class ServiceInfo : NotifyProperty
    {
        string status;

        public string Host
        {
            get;
            set;
        }
        public string Port
        {
            get;
            set;
        }
        public int Type
        {
            get;
            set;
        }
        public string HostName
        {
            get;
            set;
        }
        public bool IsUsed
        {
            get;
            set;
        }
        public long ResponseTime
        {
            get;
            set;
        }
        public bool IsValid
        {
            get;
            set;
        }
        public string HTTPPort
        {
            get;
            set;
        }
        public string TradePort
        {
            get;
            set;
        }
        public string QuotPort
        {
            get;
            set;
        }
        public string Status
        {
            get
            {
                return status;
            }
            set
            {
                status = value;
                OnChangedProperties("Status");
            }
        }

        /// <summary>
        /// The sites 线路设置 lists, from the server list of the start (message 223): one per host,
        /// named by the host, with that host's trade and quote ports (the configured one where the
        /// host serves only one of them) and the HTTP port in use.
        /// </summary>
        internal static List<ServiceInfo> SitesOf(List<ServiceInfo2> servers)
        {
            return servers.GroupBy(s => s.Host).Select(host => new ServiceInfo
            {
                Host = host.Key,
                HostName = host.Key,
                TradePort = PortOf(host, ServerType.TRADE) ?? IPRConfig.SOCKET_PORT_TRADE.ToString(),
                QuotPort = PortOf(host, ServerType.QUOTE) ?? IPRConfig.SOCKET_PORT_QUOT.ToString(),
                HTTPPort = IPRConfig.PORT_HTTP
            }).ToList();
        }

        private static string PortOf(IEnumerable<ServiceInfo2> servers, ServerType type)
        {
            ServiceInfo2 server = servers.FirstOrDefault(s => s.Type == (int)type);
            return server != null ? server.Port : null;
        }
    }

    /// <summary>
    /// Data-contract form of a server entry. IsUsed has no DataMember attribute, so it is not
    /// serialised with the others.
    /// </summary>
    [Serializable]
    [DataContract]
    class ServiceInfo2
    {
        [DataMember]
        public int Id
        {
            get;
            set;
        }
        [DataMember]
        public string Host
        {
            get;
            set;
        }
        [DataMember]
        public string Port
        {
            get;
            set;
        }
        [DataMember]
        public int Type
        {
            get;
            set;
        }
        [DataMember]
        public int Nettype
        {
            get;
            set;
        }
        [DataMember]
        public string Ndate
        {
            get;
            set;
        }
        /// <summary>
        /// true:正在使用中,不用配置
        /// false:初始状态[不管有没有配置]
        /// </summary>
        public bool IsUsed
        {
            get;
            set;
        }

        /// <summary>
        /// The server of the list a connection takes next, marked used: after a reset the one at
        /// host:port (the settings, as 线路设置's "使用" leaves them) if it is listed, else the
        /// first not yet used; null when none is left.
        /// </summary>
        internal static ServiceInfo2 Next(List<ServiceInfo2> list, bool reset, string host, int port)
        {
            if (reset)
            {
                list.ForEach(s => s.IsUsed = false);
            }
            ServiceInfo2 server = (reset ? list.Find(s => s.Host == host && s.Port == port.ToString()) : null) ?? list.Find(s => !s.IsUsed);
            if (server != null)
            {
                server.IsUsed = true;
            }
            return server;
        }
    }
}
