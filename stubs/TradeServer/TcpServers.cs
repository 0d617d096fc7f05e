// Stand-in (stubs/TradeServer): the trade server and the quote server over TCP, in the program's own
// packets (IPRCommunication, linked). A packet is cut by the total length in its HEAD; an answer
// carries the type of its request. Nothing but a simulated registration (0x30) is answered on a
// connection before its login.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using PELVONORCipher;
using TradeClient.NetWork.IPRCommunication;
using TradeClient.Utils;

namespace TradeServer
{
    public class Connection
    {
        public TcpClient Client;
        public Account Account;
        public bool QuoteLoggedIn;
        public HashSet<string> Subscribed = new HashSet<string>();

        public void Send(byte[] packet)
        {
            lock (this)
            {
                try
                {
                    Client.GetStream().Write(packet, 0, packet.Length);
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    // The program closed the connection; the read loop ends it.
                }
            }
        }
    }

    public abstract class PacketServer
    {
        protected readonly List<Connection> Connections = new List<Connection>();

        public void Start(int port)
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    Connection c = new Connection { Client = listener.AcceptTcpClient() };
                    lock (Store.Gate) { Connections.Add(c); }
                    new Thread(() => Serve(c)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        private void Serve(Connection c)
        {
            try
            {
                Stream stream = c.Client.GetStream();
                byte[] head = new byte[Marshal.SizeOf(typeof(HEAD))];
                while (ReadFull(stream, head, 0, head.Length))
                {
                    int length = ((HEAD)IPRUtil.BytesToStruct(head, typeof(HEAD))).m_nLen;
                    if (length < head.Length)
                    {
                        break;
                    }
                    byte[] packet = new byte[length];
                    head.CopyTo(packet, 0);
                    if (!ReadFull(stream, packet, head.Length, length - head.Length))
                    {
                        break;
                    }
                    lock (Store.Gate)
                    {
                        Handle(c, packet);
                    }
                }
            }
            catch (IOException)
            {
            }
            finally
            {
                lock (Store.Gate) { Connections.Remove(c); }
                c.Client.Close();
            }
        }

        private static bool ReadFull(Stream stream, byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                int n = stream.Read(buffer, offset, count);
                if (n <= 0)
                {
                    return false;
                }
                offset += n;
                count -= n;
            }
            return true;
        }

        protected abstract void Handle(Connection c, byte[] packet);

        protected static T Read<T>(byte[] packet) => (T)IPRUtil.BytesToStruct(packet, typeof(T));

        /// <summary>
        /// An answer: its fixed struct, then the records back to back, each padded to stride, then
        /// the tail; the HEAD gets the flag, the type and the total length.
        /// </summary>
        public static byte[] Packet(byte type, object answer, IEnumerable<object> records = null, int stride = 0, byte[] tail = null)
        {
            List<byte> bytes = new List<byte>(IPRUtil.StructToBytes(answer));
            foreach (object record in records ?? Enumerable.Empty<object>())
            {
                byte[] recordBytes = IPRUtil.StructToBytes(record);
                bytes.AddRange(recordBytes);
                bytes.AddRange(new byte[Math.Max(0, stride - recordBytes.Length)]);
            }
            bytes.AddRange(tail ?? new byte[0]);
            byte[] packet = bytes.ToArray();
            HEAD head = new HEAD { m_nFlag = 0x7E, m_nType = type, m_nLen = (ushort)packet.Length };
            IPRUtil.StructToBytes(head).CopyTo(packet, 0);
            return packet;
        }

        /// <summary>How many records of a type fit after a fixed struct in one packet (its length is a ushort).</summary>
        protected static int Fit(Type answer, Type record) => (ushort.MaxValue - Marshal.SizeOf(answer)) / Marshal.SizeOf(record);
    }

    public class TradeService : PacketServer
    {
        /// <summary>Where the quotes of the wares an order moved go.</summary>
        public Action<List<Ware>> QuotesMoved;

        protected override void Handle(Connection c, byte[] packet)
        {
            byte type = packet[1];
            if (type == 0x01)
            {
                TC_LOGIN_REQ req = Read<TC_LOGIN_REQ>(packet);
                Account account = Store.FindUser(IPRUtil.StringFromByteArray(req.m_nUser));
                bool ok = account != null && Store.Decrypt(req.m_cPassword) == account.PasswordMd5;
                c.Account = ok ? account : null;
                c.Send(Packet(type, new TC_LOGIN_ANSW { m_nErr = ok ? 0u : 2u, m_nTraderID = ok ? account.TraderId : 0 }));
                if (ok && !string.IsNullOrEmpty(Store.Data.PushMessage))
                {
                    // The system message the trade server pushes (0x13): its text follows; type 1 is read as UTF-8.
                    c.Send(Packet(0x13, new OM_MESSAGE_REQ { m_nMsgType = 1 }, tail: Encoding.UTF8.GetBytes(Store.Data.PushMessage)));
                }
                return;
            }
            if (type == 0x30)
            {
                // A simulated account: the next trader id, user sim<id> and a drawn six-digit password, sent AES-encrypted.
                long id = Store.Data.Accounts.Max(x => x.TraderId) + 1;
                string password = Random.Shared.Next(1000000).ToString("D6");
                Account sim = new Account { User = "sim" + id, TraderId = id, FirstLogin = true, FirstInout = true, PasswordMd5 = EncryptUtils.ToMD5Encrypt16(password) };
                sim.Info["Traderid"] = id;
                sim.Info["Nickname"] = sim.User;
                Store.Data.Accounts.Add(sim);
                c.Send(Packet(type, new OM_SIMULATE_REGISTER_ANSW
                {
                    m_nTrader = (uint)id, m_cUser = IPRUtil.CopyToByteArray(sim.User, 20), m_cPassword = INBAES.EncryptWithString(password)
                }));
                return;
            }
            Account a = c.Account;
            if (a == null || type == 0x04)
            {
                return;
            }
            switch (type)
            {
                case 0x10:
                    c.Send(Packet(type, Store.Money(a)));
                    break;
                case 0x3E:
                    {
                        TC_TRADER_WARE_QUANTITY_QUERY_REQ req = Read<TC_TRADER_WARE_QUANTITY_QUERY_REQ>(packet);
                        Ware w = Store.FindWare(IPRUtil.StringFromCharArray(req.m_cWare));
                        TC_TRADER_WARE_QUANTITY_QUERY_ANSW answ = new TC_TRADER_WARE_QUANTITY_QUERY_ANSW { m_cWare = req.m_cWare };
                        if (w != null && w.Lot > 0)
                        {
                            // Lots the free money buys at the price, brokerage included, and lots held that may be sold.
                            long price = req.m_nPrice > 0 ? req.m_nPrice : Store.LastPrice(w);
                            long units = w.BrokerageFlag == "A"
                                ? Math.Max(0, a.FreeCash - w.Brokerage) / Math.Max(1, price)
                                : a.FreeCash * 100000 / Math.Max(1, price * (100000 + w.Brokerage));
                            answ.m_nBuyQuantity = (uint)(units / w.Lot);
                            answ.m_nSaleQuantity = (uint)(Math.Max(0, a.Available(w.Id)) / w.Lot);
                        }
                        c.Send(Packet(type, answ));
                        break;
                    }
                case 0x07:
                    {
                        List<Ware> moved = new List<Ware>();
                        c.Send(Packet(type, Store.PlaceOrder(a, Read<TC_ORDER_REQ>(packet), moved)));
                        QuotesMoved?.Invoke(moved);
                        break;
                    }
                case 0x5C:
                    {
                        TC_ORDER_PAGE_QUERY_REQ req = Read<TC_ORDER_PAGE_QUERY_REQ>(packet);
                        // Today's orders that stand, resting or filled; the cancelled ones are 0x34's.
                        List<Order> all = a.Orders.OrderBy(o => o.No).ToList();
                        List<object> page = all.Skip((int)req.m_nOffset).Take((int)Math.Min(req.m_nCount, Fit(typeof(TC_ORDER_PAGE_QUERY_ANSW), typeof(TC_ORDER_QUERY_ANSW.COrder))))
                            .Select(o => (object)Store.OrderRecord(o)).ToList();
                        c.Send(Packet(type, new TC_ORDER_PAGE_QUERY_ANSW { m_nCount = (uint)page.Count, m_nTotal = (uint)all.Count, m_nOffset = req.m_nOffset }, page));
                        break;
                    }
                case 0x5D:
                    {
                        TC_CONTRACT_PAGE_QUERY_REQ req = Read<TC_CONTRACT_PAGE_QUERY_REQ>(packet);
                        List<object> page = a.Deals.Skip((int)req.m_nOffset).Take((int)Math.Min(req.m_nCount, Fit(typeof(TC_CONTRACT_PAGE_ANSW), typeof(TC_CONTRACT_ANSW.CContract))))
                            .Select(d => (object)new TC_CONTRACT_ANSW.CContract
                            {
                                m_nDate = d.Date, m_nContNo = d.No, m_nOrderDate = d.Date, m_nOrderNo = d.OrderNo, m_nTrader = a.TraderId,
                                m_nContNum = (uint)d.Qty, m_nContPrice = (int)d.Price, m_nBailMoney = d.Price * d.Qty, m_nBrokerage = d.Brokerage,
                                m_cWareID = d.Ware.CopyToCharArray(0, 12), m_cBuyOrSal = d.Side, m_cOpenOrFlat = 'A', m_nTime = d.Time
                            }).ToList();
                        c.Send(Packet(type, new TC_CONTRACT_PAGE_ANSW { m_nCount = (uint)page.Count, m_nTotal = (uint)a.Deals.Count, m_nOffset = req.m_nOffset }, page));
                        break;
                    }
                case 0x3B:
                    {
                        List<object> positions = a.Positions.Where(p => p.Value > 0)
                            .Select(p => (object)new TC_POSITION_ANSW.CPosition { m_cWareID = p.Key.CopyToCharArray(0, 12), m_nAvailNum = (uint)Math.Max(0, a.Available(p.Key)) }).ToList();
                        c.Send(Packet(type, new TC_POSITION_ANSW { m_nCount = (uint)positions.Count }, positions));
                        break;
                    }
                case 0x34:
                    {
                        OM_ORDER_QUERY_REQ req = Read<OM_ORDER_QUERY_REQ>(packet);
                        List<object> cancels = a.Cancels.Skip((int)req.m_nOffset).Take((int)Math.Min(req.m_nCount, Fit(typeof(OM_CANCELLATION_QUERY_ANSW), typeof(OM_CANCELLATION_QUERY_ANSW.COrder))))
                            .Select(o => (object)new OM_CANCELLATION_QUERY_ANSW.COrder
                            {
                                m_nDate = o.Date, m_nSerialNo = o.No, m_cWareID = o.Ware.CopyToCharArray(0, 12), m_nPrice = o.Price,
                                m_nQuotity = (uint)o.Qty, m_nContNum = (uint)o.Filled, m_nTime = o.Time, m_cBuyOrSal = o.Side, m_cOpenOrFlat = 'A'
                            }).ToList();
                        c.Send(Packet(type, new OM_CANCELLATION_QUERY_ANSW { m_nCount = (uint)cancels.Count }, cancels));
                        break;
                    }
            }
        }
    }

    public class QuoteService : PacketServer
    {
        private static readonly int PushStride = Math.Max(Marshal.SizeOf(typeof(QC_WARE_QUOT_ANSW.WareQuot)), Marshal.SizeOf(typeof(QC_WARE_QUOT_ANSW.WareIndexQuot)));

        protected override void Handle(Connection c, byte[] packet)
        {
            byte type = packet[1];
            if (type == 0x01)
            {
                QC_LOGIN_REQ req = Read<QC_LOGIN_REQ>(packet);
                QuoteAccount account = Store.Data.QuoteAccount;
                c.QuoteLoggedIn = IPRUtil.StringFromByteArray(req.m_nUser) == account.User && IPRUtil.StringFromByteArray(req.m_cPassword) == account.Password;
                List<Section> sections = Store.Data.Sections;
                Section last = sections.Last();
                c.Send(Packet(type, new QC_LOGIN_ANSW
                {
                    m_nErr = c.QuoteLoggedIn ? 0u : 2u, m_nBeginTime = sections[0].Start, m_nEndTime = last.Start + last.Minutes * 60,
                    m_nStepMin = Store.Data.StepMin, m_nSectionCount = sections.Count
                }, sections.Select(s => (object)new QC_LOGIN_ANSW.TradingSection { m_nStartTime = s.Start, m_nSectMin = s.Minutes, m_nSectType = s.Type })));
                return;
            }
            if (!c.QuoteLoggedIn || type == 0x04)
            {
                return;
            }
            switch (type)
            {
                case 0x0B:
                    // The market table first, then the wares (0x0D), which opens the main window.
                    c.Send(Packet(type, new QC_INIT_MARKET_ANSW { m_nMarketCount = (uint)Store.Data.Markets.Count },
                        Store.Data.Markets.Select(m => (object)new QC_INIT_MARKET_ANSW.Market { m_nMarket = m.Id, m_cName = m.Name.CopyToCharArray(0, 20) })));
                    c.Send(Packet(0x0D, new QC_INIT_WARE_ANSW { m_nCount = (uint)Store.Data.Wares.Count },
                        Store.Data.Wares.Select(w => (object)new QC_INIT_WARE_ANSW.Ware
                        {
                            m_cWare = w.Id.CopyToCharArray(0, 12), m_cWareName = w.Name.CopyToCharArray(0, 20), m_nMarket = w.Market,
                            m_nQuantityHand = w.Lot, m_nMinOrderUnit = w.MinUnit, m_nMaxOrderQty = w.MaxQty, m_nMinOrderPrice = w.Tick,
                            m_nUpLimitPrice = w.UpLimit, m_nDwLimitPrice = w.DownLimit, m_cBrokerageFlag = w.BrokerageFlag[0], m_nBrokerageValue = w.Brokerage
                        })));
                    break;
                case 0x0E:
                    {
                        // HEAD, the request kind, the count, then 12 bytes a ware (QuotWareRecordSender).
                        int count = BitConverter.ToUInt16(packet, 6);
                        List<Ware> wares = new List<Ware>();
                        for (int i = 0; i < count && 8 + (i + 1) * 12 <= packet.Length; i++)
                        {
                            Ware w = Store.FindWare(IPRUtil.StringFromByteArray(packet.Skip(8 + i * 12).Take(12).ToArray()));
                            if (w != null)
                            {
                                wares.Add(w);
                                c.Subscribed.Add(w.Id);
                            }
                        }
                        c.Send(Packet(type, new QC_WARE_QUOT_ANSW { m_nCount = (uint)wares.Count }, wares.Select(w => (object)Store.Quote(w))));
                        break;
                    }
                case 0x0F:
                case 0x11:
                    {
                        QC_WARE_TREND_REQ req = Read<QC_WARE_TREND_REQ>(packet);
                        Ware w = Store.FindWare(IPRUtil.StringFromCharArray(req.m_cWare));
                        List<QC_WARE_TREND_ANSW.WareTrend> bars = w == null ? new List<QC_WARE_TREND_ANSW.WareTrend>() : Store.Bars(w, req.m_nPeriod, type == 0x0F);
                        // m_nStart bars back from the newest, m_nCount of them, oldest first. The program
                        // counts every bar it holds, for 0x11 the current period's bars of 0x0F too.
                        long held = w == null || type == 0x0F ? 0 : Store.Bars(w, req.m_nPeriod, true).Count;
                        int end = Math.Max(0, bars.Count - (int)Math.Min(Math.Max(0, req.m_nStart - held), bars.Count));
                        int take = Math.Min(Math.Max(0, (int)req.m_nCount), Fit(typeof(QC_WARE_TREND_ANSW), typeof(QC_WARE_TREND_ANSW.WareTrend)));
                        List<object> window = bars.Skip(Math.Max(0, end - take)).Take(Math.Min(end, take)).Select(b => (object)b).ToList();
                        c.Send(Packet(type, new QC_WARE_TREND_ANSW { m_cWare = req.m_cWare, m_nPeriod = (ushort)req.m_nPeriod, m_nCount = (ushort)window.Count }, window));
                        break;
                    }
                case 0x40:
                    {
                        QC_WARE_TICK_REQ req = Read<QC_WARE_TICK_REQ>(packet);
                        Ware w = Store.FindWare(IPRUtil.StringFromCharArray(req.m_cWare));
                        List<Tick> ticks = w == null ? new List<Tick>() : Store.TodayOf(w);
                        List<object> page = ticks.Skip((int)Math.Min(req.m_nStart, (uint)ticks.Count))
                            .Take(Math.Min(Math.Max(0, (int)req.m_nCount), Fit(typeof(QC_WARE_TICK_ANSW), typeof(QC_WARE_TICK_ANSW.WareTick))))
                            .Select(t => (object)new QC_WARE_TICK_ANSW.WareTick { m_nDate = t.Date, m_nTime = t.Time, m_nLastPrice = t.Price, m_nQuantity = (uint)Store.BothSidesLots(w, t.Qty), m_nCount = 1 }).ToList();
                        c.Send(Packet(type, new QC_WARE_TICK_ANSW { m_cWare = req.m_cWare, m_nTotal = (uint)ticks.Count, m_nStart = req.m_nStart, m_nCount = (uint)page.Count }, page));
                        break;
                    }
                case 0x66:
                    c.Send(Packet(type, new QC_IDLE { m_nTime = Store.Now << 8 }));
                    break;
            }
        }

        /// <summary>A pushed quote: one record a packet, at the stride the program reads pushes with.</summary>
        public void Push(List<Ware> moved)
        {
            foreach (Ware w in moved.Distinct())
            {
                byte[] packet = Packet(0x0E, new QC_WARE_QUOT_ANSW { m_nCount = 1 }, new object[] { Store.Quote(w) }, PushStride);
                foreach (Connection c in Connections.Where(c => c.Subscribed.Contains(w.Id)))
                {
                    c.Send(packet);
                }
            }
        }
    }
}
