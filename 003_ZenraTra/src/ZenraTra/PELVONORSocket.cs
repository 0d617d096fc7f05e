/*
 * Connects a TCP client to one IPv4 address and port in the background, and on a successful
 * connect starts a receive thread and a heartbeat thread. The receive thread adds incoming chunks
 * to a shared ByteBuffer and cuts out complete packets, whose total length is the 16-bit field at
 * offset 2, raising socketDataArrival once for each. The heartbeat thread sends HeartBeatBuff
 * every CheckHeartBeatTimeCnt seconds. A failed send closes the socket, raises socketDisconnected,
 * then waits until a later ConnectedCallback clears ReConnectting. Both threads loop while
 * stopReceiver is true, and ShutDownSocket sets it false.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.IO;

namespace ZenraTra
{
    public class PELVONORSocket
    {
        /// <summary>
        /// Status_Reconnect and Status_Disconnectted are given the value of Status_Connectted, so
        /// all three compare equal.
        /// </summary>
        public enum SockStatus
        {
            Status_None,
            Status_Connectting,
            Status_Connectted,            
            Status_Reconnect = Status_Connectted,
            Status_Disconnectted = Status_Connectted,
        };

        public delegate void delSocketConnected(bool isConnected);

        public delegate void delSocketDataArrival(byte[] data);

        public delegate void delSocketDisconnected(int port);

        /// <summary>
        /// Raised from ConnectedCallback while locker is held; on success, the receive and
        /// heartbeat threads are already running.
        /// </summary>
        public delSocketConnected socketConnected;

        /// <summary>
        /// Raised on the receive thread, inside receiveLocker, with one complete packet that
        /// includes its header.
        /// </summary>
        public delSocketDataArrival socketDataArrival;

        /// <summary>
        /// Raised by the heartbeat thread after a failed send has closed the socket; the argument
        /// is the configured port.
        /// </summary>
        public delSocketDisconnected socketDisconnected;

        // 连接socket
        public Socket theSocket;

        // 当前连接主机
        private string ipAddress ;

        // 当前连接主机端口
        private int port ;

        // 是否正处于重连状态（此时应无其他socket操作）
        private bool ReConnectting = false;

        // 当前Socket数据接收缓存
        public static int BULL_SOCKET_BUFFER_LEN = 1400;

        /// <summary>
        /// Apart from this initializer, only Reconnect assigns it, always to Status_Connectted.
        /// </summary>
        public SockStatus SocketStatus = SockStatus.Status_None;

        // 心跳间隔（秒）
        public int CheckHeartBeatTimeCnt = 10;

        // socket错误信息
        private string strErr = "";

        // ManualResetEvent instances signal completion.   
        private ManualResetEvent connectDone = new ManualResetEvent(false);
        /// <summary>
        /// Set by a successful connect and cleared by failed heartbeats, receive exceptions and
        /// Reconnect; checkSocketState reports it.
        /// </summary>
        private bool isConnectted = false;
        public object locker = new object();
        public object receiveLocker = new object();
        private ByteBuffer recvBuffer = new ByteBuffer();
        /// <summary>
        /// While true, the receive and heartbeat loops keep running; ShutDownSocket sets it false
        /// and nothing in this class sets it true again.
        /// </summary>
        private bool stopReceiver = true;
        /// <summary>
        /// Set this before the first connect completes, because the heartbeat thread copies the
        /// reference once when it starts; if it is null, every heartbeat counts as a failed send.
        /// </summary>
        public byte[] HeartBeatBuff;



        /// <summary>
        /// Each thread is created at most once; while a field is non-null, later connects reuse the
        /// running thread.
        /// </summary>
        private Thread thRecvSocket ;
        private Thread thChkSocketSend;

        /// <summary>
        /// Only stores the endpoint; nothing connects until StartConnectToServer or Reconnect.
        /// </summary>
        public PELVONORSocket(string strIp, int iPort)
        {
            this.ipAddress = strIp;
            this.port = iPort;
        }

        //发送心跳包
        public void SendHeartBeat()
        {
            this.send(this.HeartBeatBuff);
        }

        //发送心跳包
        private void AutoSendHeartBeat()
        {
            // Assigning a new array to HeartBeatBuff later does not change what this loop sends.
            byte[] data = HeartBeatBuff;
            while (stopReceiver)
            {
                Thread.Sleep(CheckHeartBeatTimeCnt * 1000);
                // Checked again after the sleep, so a shutdown during the wait ends the thread
                // instead of being handled as a lost connection.
                if (!stopReceiver)
                    return;
                if (!this.send(data))
                {
                    isConnectted = false;
                    // Only one thread at a time enters this branch; it then polls every 2 s until
                    // ConnectedCallback clears ReConnectting, which takes a new connect attempt
                    // such as Reconnect.
                    if (!ReConnectting)
                    {
                        ReConnectting = true;
                        if (stopReceiver)
                            DisconnectAndNotify();
                        while (ReConnectting)
                        {
                            Thread.Sleep(2000);
                        }
                        Thread.Sleep(1000);
                    }
                }

            }
        }

        // 关闭连接并通知断开
        private void DisconnectAndNotify()
        {
            // CloseSocket sleeps one heartbeat interval before returning, so socketDisconnected
            // fires that long after the socket closes.
            CloseSocket();
            if (this.socketDisconnected != null)
                this.socketDisconnected(this.port);
        }

        private void AutoSendHeartBeatNoWait()
        {
            byte[] data = HeartBeatBuff;
            while (stopReceiver)
            {
                Thread.Sleep(CheckHeartBeatTimeCnt * 1000);
                if (!this.send(data))
                {
                    isConnectted = false;
                    if (!ReConnectting)
                    {
                        ReConnectting = true;
                        while (ReConnectting)
                        {
                            Thread.Sleep(2000);
                        }
                        Thread.Sleep(1000);
                    }
                }
            }
        }

        // 启动socket连接
        private bool StartConnect()
        {
            try
            {
                // IPAddress.Parse accepts only a literal address, not a host name; a parse or
                // socket failure goes to strErr and raises no callback.
                IPEndPoint remoteIPE = new IPEndPoint(IPAddress.Parse(this.ipAddress), this.port);
                theSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                // Re-armed for each attempt; ConnectedCallback sets it once the attempt completes.
                connectDone.Reset();
                theSocket.Blocking = true;
                theSocket.NoDelay = true;
                theSocket.BeginConnect(remoteIPE,new AsyncCallback(ConnectedCallback), theSocket);
                // The return value is false on both paths; the real outcome arrives through
                // ConnectedCallback and socketConnected.
                return false;
            }
            catch (Exception ex)
            {
                strErr = ex.ToString();
                return false;
            }
        }

        //启动连接
        public void StartConnectToServer()
        {
            StartConnect();
        }

        //发送数据
        public bool send(byte[] buffer)
        {

            return this.SendByteData(buffer);
        }

        // 发送数据
        public Boolean SendByteData(byte[] data)
        {

            // Null data is reported as a failed send, and the heartbeat loop treats that as a lost
            // connection.
            if (data == null || data.Length < 0)
            {
                return false;
            }
            Boolean success = true;

            try
            {
                int iret;
                // A blocking send; if theSocket is null after CloseSocket, the exception is caught
                // below and the send reports false.
                iret = theSocket.Send(data);
                if (iret < 1)
                {
                    success = false;
                }
            }
            catch (Exception ex)
            {
                strErr = ex.ToString();
                success = false;
            }

            return success;

        }

        // 重新连接
        public bool Reconnect()
        {
            SocketStatus = SockStatus.Status_Connectted;
            // Drops any partial packet from the old connection so it is not joined to bytes from
            // the new stream.
            recvBuffer.Reset();
            isConnectted = false;

            return StartConnect();
        }

        public void ShutDownSocket()
        {
            try
            {
                stopReceiver = false;
                //判断是否被初始化过
                if (theSocket != null)
                {
                    theSocket.Shutdown(SocketShutdown.Both);
                    theSocket.Disconnect(true);
                    theSocket.Close();
                    theSocket = null;
                }

                // If no connect ever succeeded these fields are null; the exception from Abort is
                // caught, and the finally block still clears them.
                this.thRecvSocket.Abort();
                this.thRecvSocket = null;

                this.thChkSocketSend.Abort();
                this.thChkSocketSend = null;

            }
            catch (Exception ex1)
            {
                theSocket = null;
            }
            finally
            {
                this.thChkSocketSend = null;
                this.thRecvSocket = null;
                theSocket = null;
            }
        }

        //关闭socket连接
        public void CloseSocket()
        {
            try
            {
                //判断是否被初始化过
                if (theSocket != null)
                {
                    theSocket.Shutdown(SocketShutdown.Both);
                    theSocket.Disconnect(true);
                    theSocket.Close();
                    theSocket = null;
                }
            }
            catch (Exception ex1)
            {
                theSocket = null;
            }
            finally
            {
                theSocket = null;
                // Runs on every call, including failures, and delays the caller by
                // CheckHeartBeatTimeCnt seconds.
                Thread.Sleep(CheckHeartBeatTimeCnt * 1000);
            }
        }

        //检查当前socket连接
        private bool CheckConnectted()
        {
            bool IsAlive = true;
            bool blockingState = theSocket.Blocking;
            try
            {
                byte[] tmp = new byte[1];

                theSocket.Blocking = false;
                theSocket.Send(tmp, 0, SocketFlags.None);
                IsAlive = true;
            }
            catch (SocketException e)
            {
                IsAlive = e.NativeErrorCode.Equals(10035);
            }
            finally
            {
                theSocket.Blocking = blockingState;
            }

            return IsAlive;
        }

        // 心跳检查连接状态
        public bool IsSocketConnected(Socket s)
        {
            if (s == null)
                return false;

            // A read-ready Poll with no bytes available means the peer closed; the timeout is in
            // microseconds, so this waits at most 1 ms.
            return !((s.Poll(1000, SelectMode.SelectRead) && (s.Available == 0)) || !s.Connected);
        }

        // connect 回调函数
        private void ConnectedCallback(IAsyncResult iasyncResult)
        {
            Console.WriteLine("SocketLib:ConnectedCallback....remotePort=" + this.port);
            
            lock (locker)
            {
                // Cleared before the result is known, so a heartbeat thread waiting in its
                // reconnect loop is released whether or not this attempt succeeds.
                ReConnectting = false;
                Socket s = (Socket)iasyncResult.AsyncState;
                if (s.Connected)
                {
                    try
                    {
                        try
                        {
                            s.EndConnect(iasyncResult);
                            this.isConnectted = true;
                            // On reconnects the existing threads keep running and pick up the new
                            // socket, because they read theSocket on every pass.
                            this.BeginReceiveDataThread();
                        }
                        catch (Exception ex1)
                        {
                            Console.WriteLine(ex1.ToString());
                            this.strErr = ex1.ToString();
                            this.isConnectted = false;
                        }

                        if(this.socketConnected!=null)
                            this.socketConnected(this.isConnectted);
                    }
                    finally
                    {
                        // Signal that the connection has been made.
                        connectDone.Set();
                    }
                }
                else
                {
                    // A failed connect is ended with its error, its socket closed and the failure
                    // reported, like a connect that fails in EndConnect.
                    this.isConnectted = false;
                    try
                    {
                        s.EndConnect(iasyncResult);
                    }
                    catch (Exception ex1)
                    {
                        this.strErr = ex1.ToString();
                    }
                    s.Close();
                    if (this.socketConnected != null)
                        this.socketConnected(this.isConnectted);
                    connectDone.Set();
                }

            }
            
        }

        //创建数据侦听线程和心跳线程
        private void BeginReceiveDataThread()
        {

            //线程，用于侦听接收过来的数据。
            if (thRecvSocket == null)
            {
                // The receive loop; it reads the theSocket field each time, so it follows sockets
                // that StartConnect replaces.
                thRecvSocket = new Thread(new ThreadStart(ReceiveData));
                thRecvSocket.Start();
            }

            if (thChkSocketSend == null)
            {
                thChkSocketSend = new Thread(new ThreadStart(AutoSendHeartBeat));
                thChkSocketSend.Start();
            }
        }


        //从服务端接受数据的输入线程
        private void ReceiveData()
        {
            while (stopReceiver)
            {
                try
                {
                    // If theSocket is null after CloseSocket, this throws; the catch marks the
                    // connection down and retries every 1.5 s until a new socket is assigned.
                    if (theSocket.Connected)
                    {
                        byte[] received = new byte[BULL_SOCKET_BUFFER_LEN];
                        // Blocks until data or close; a 0 result is followed by a 1-second sleep
                        // and another read.
                        int receivedLength = theSocket.Receive(received);
                        if (receivedLength > 0)
                            ProcessReceiveData(received, receivedLength);
                        else
                        {
                            Thread.Sleep(1000);
                        }
                    }
                    else
                    {
                        Thread.Sleep(1000);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions after shutdown end the thread; otherwise they are treated as a
                    // lost connection and the loop retries.
                    if (!stopReceiver)
                        break;
                    isConnectted = false;
                    Thread.Sleep(1500);
                }

            }
            return;

        }

        /// <summary>
        /// Packet length is the ushort at offset 2 of each packet, read by BitConverter in the
        /// machine's byte order, and it counts the whole packet including its 4-byte header.
        /// </summary>
        private void ProcessReceiveData(byte[] received, int receivedLength)
        {
            lock (receiveLocker)
            {
                byte[] data = new byte[receivedLength];
                Array.ConstrainedCopy(received, 0, data, 0, receivedLength);
                recvBuffer.WriteBytes(data);
                int bufferedLength = recvBuffer.GetDataLength();
                // The first packet's length field is not complete yet, so keep the bytes and wait
                // for the next chunk.
                if (bufferedLength < 4)
                {
                    return;
                }
                int firstPacketLength = BitConverter.ToUInt16(recvBuffer.GetBuffer(), 2);
                // A length below 4 cannot cover its own header, so all buffered bytes are
                // discarded.
                if (firstPacketLength < 4)
                {
                    recvBuffer.Reset();
                    return;
                }
                // When fewer bytes than the first packet's length are buffered, neither branch
                // runs and the bytes wait for more data.
                if (bufferedLength == firstPacketLength)
                {
                    byte[] packet = new byte[firstPacketLength];
                    Array.ConstrainedCopy(recvBuffer.GetBuffer(), 0, packet, 0, firstPacketLength);

                    if (this.socketDataArrival != null)
                    {
                        this.socketDataArrival(packet);
                    }
                    recvBuffer.Reset();
                }
                else if (bufferedLength > firstPacketLength)
                {
                    // Example: with 10 bytes buffered, a 6-byte packet is delivered and position
                    // becomes 6; the next length field says 8, but only 4 bytes remain, so the
                    // loop breaks and those 4 bytes are kept.
                    int position = 0;
                    do
                    {
                        //截取字节数组

                        if ((bufferedLength - position) < 4)
                        {
                            break;
                        }
                        int packetLength = BitConverter.ToUInt16(recvBuffer.GetBuffer(), position + 2);
                        if (packetLength < 4)
                        {
                            recvBuffer.Reset();
                            return;
                        }
                        if ((bufferedLength - position) < packetLength)
                        {
                            break;
                        }
                        else
                        {
                            byte[] packet = new byte[packetLength];
                            Array.ConstrainedCopy(recvBuffer.GetBuffer(), position, packet, 0, packetLength);
                            if (this.socketDataArrival != null)
                            {
                                this.socketDataArrival(packet);
                            }

                            position += packetLength;
                        }


                    } while ((bufferedLength - position) > 0);

                    //剩余字节数>0
                    if ((bufferedLength - position) > 0)
                    {
                        // The tail is copied out before Reset replaces the array, then written
                        // back at offset 0, so the next length field is again at index 2.
                        byte[] rest = new byte[bufferedLength - position];
                        Array.ConstrainedCopy(recvBuffer.GetBuffer(), position, rest, 0, bufferedLength - position);
                        recvBuffer.Reset();
                        recvBuffer.WriteBytes(rest);
                    }
                    else
                    {
                        recvBuffer.Reset();
                        return;
                    }



                }


            }
        }

        /// <summary>
        /// Returns the last recorded state without probing the socket; IsSocketConnected does the
        /// live check.
        /// </summary>
        public bool checkSocketState()
        {
            return this.isConnectted;
        }

    }
}
