/*
 * Drives PELVONORSocket against a local TcpListener that acts as the server and writes packets in
 * awkward chunks. It checks that each packet comes out whole through socketDataArrival and that
 * the heartbeat reaches the server. It also checks that a refused connect raises socketConnected
 * with false. Events are handed to the test through BlockingCollection and waited on with
 * five-second limits, so a missing event fails the test instead of hanging it.
 */
using System;
using System.Collections.Concurrent;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;
using ZenraTra;

namespace TradeClient.Tests
{
    public class SocketFramingTests
    {
        // A packet as the servers send it: flag 0x7E, type, ushort total length at offset 2, then the body.
        private static byte[] Packet(byte type, int bodyLength)
        {
            byte[] p = new byte[4 + bodyLength];
            p[0] = 0x7E;
            p[1] = type;
            BitConverter.GetBytes((ushort)p.Length).CopyTo(p, 2);
            // Each body byte holds its own offset, so a packet cut in the wrong place would not
            // compare equal.
            for (int i = 4; i < p.Length; i++) p[i] = (byte)i;
            return p;
        }

        [Fact]
        public void PacketsAreCutByTheirHeadLengthAndTheHeartbeatIsSent()
        {
            // Port 0 lets the system pick a free port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            var arrived = new BlockingCollection<byte[]>();
            var connected = new ManualResetEventSlim();
            byte[] heartbeat = { 0x7E, 0x04, 0x04, 0x00 };

            var socket = new PELVONORSocket("127.0.0.1", port);
            socket.HeartBeatBuff = heartbeat;
            // A count of 1 lets the heartbeat, a bare 4-byte head of type 0x04, be sent in time
            // for the read at the end to see it.
            socket.CheckHeartBeatTimeCnt = 1;
            socket.socketDataArrival += data => arrived.Add(data);
            socket.socketConnected += ok => { if (ok) connected.Set(); };
            socket.StartConnectToServer();

            using (TcpClient server = listener.AcceptTcpClient())
            {
                Assert.True(connected.Wait(5000));
                NetworkStream stream = server.GetStream();
                byte[] first = Packet(0x11, 6), second = Packet(0x12, 30), third = Packet(0x13, 100);

                // Two packets go out in one write, and the socket must split them by the length at
                // offset 2.
                byte[] both = new byte[first.Length + second.Length];
                first.CopyTo(both, 0);
                second.CopyTo(both, first.Length);
                stream.Write(both, 0, both.Length);
                Assert.Equal(first, Take(arrived));
                Assert.Equal(second, Take(arrived));

                // The third packet is sent as 10 bytes, then the rest after a pause; it must still
                // come out once and whole, with nothing extra queued.
                stream.Write(third, 0, 10);
                stream.Flush();
                Thread.Sleep(200);
                stream.Write(third, 10, third.Length - 10);
                Assert.Equal(third, Take(arrived));
                Assert.Empty(arrived);

                byte[] received = new byte[4];
                server.ReceiveTimeout = 5000;
                int n = 0;
                while (n < 4) n += stream.Read(received, n, 4 - n);
                Assert.Equal(heartbeat, received);
            }
            socket.ShutDownSocket();
            listener.Stop();
        }

        [Fact]
        public void AFailedConnectIsReported()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            // Stopping the listener leaves a port that refuses the connect.
            listener.Stop();
            var reported = new BlockingCollection<bool>();

            var socket = new PELVONORSocket("127.0.0.1", port);
            socket.socketConnected += ok => reported.Add(ok);
            socket.StartConnectToServer();

            Assert.True(reported.TryTake(out bool connected, 5000), "the failed connect was not reported");
            Assert.False(connected);
        }

        private static byte[] Take(BlockingCollection<byte[]> arrived)
        {
            Assert.True(arrived.TryTake(out byte[] data, 5000), "no packet arrived");
            return data;
        }
    }
}
