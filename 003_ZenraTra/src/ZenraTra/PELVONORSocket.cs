using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.IO;

namespace ZenraTra
{
    public class PELVONORSocket
    {
        public enum SockSatus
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

        public delSocketConnected socketConnected;

        public delSocketDataArrival socketDataArrival;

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

        public SockSatus SocketStatus = SockSatus.Status_None;

        // 心跳间隔（秒）
        public int CheckHeartBeatTimeCnt = 10;

        // socket错误信息
        private string strErr = "";

        // ManualResetEvent instances signal completion.   
        private ManualResetEvent connectDone = new ManualResetEvent(false);
        private bool isConnectted = false;
        public object locker = new object();
        public object locker2 = new object();
        private ByteBuffer recvBuffer = new ByteBuffer();
        private bool stopReceiver = true;
        public byte[] HeartBeatBuff;



        private Thread thRecvSocket ;
        private Thread thChkSocketSend;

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
            byte[] data = HeartBeatBuff;
            while (stopReceiver)
            {
                Thread.Sleep(CheckHeartBeatTimeCnt * 1000);
                if (!stopReceiver)
                    return;
                if (!this.send(data))
                {
                    isConnectted = false;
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
                System.Net.IPEndPoint remoteIPE = new IPEndPoint(IPAddress.Parse(this.ipAddress), this.port);
                theSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                connectDone.Reset();
                theSocket.Blocking = true;
                theSocket.NoDelay = true;
                theSocket.BeginConnect(remoteIPE,new AsyncCallback(ConnectedCallback), theSocket);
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

            if (data == null || data.Length < 0)
            {
                return false;
            }
            Boolean success = true;

            try
            {
                int iret;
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
            SocketStatus = SockSatus.Status_Connectted;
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

            return !((s.Poll(1000, SelectMode.SelectRead) && (s.Available == 0)) || !s.Connected);
        }

        // connect 回调函数
        private void ConnectedCallback(IAsyncResult iasyncResult)
        {
            Console.WriteLine("SocketLib:ConnectedCallback....remotePort=" + this.port);
            
            lock (locker)
            {
                ReConnectting = false;
                Socket s = (Socket)iasyncResult.AsyncState;
                if (s.Connected==true)
                {
                    try
                    {
                        try
                        {
                            s.EndConnect(iasyncResult);
                            this.isConnectted = true;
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
                    if (theSocket.Connected)
                    {
                        byte[] recbytes1 = new byte[BULL_SOCKET_BUFFER_LEN];
                        int inumberofbytesreceived = theSocket.Receive(recbytes1);
                        if (inumberofbytesreceived > 0)
                            ProcessReceiveData(recbytes1, inumberofbytesreceived);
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
                    if (stopReceiver==false)
                        break;
                    isConnectted = false;
                    Thread.Sleep(1500);
                }

            }
            return;

        }

        private void ProcessReceiveData(byte[] strRecBuff, int iLength)
        {
            lock (locker2)
            {
                byte[] strBuffer = new byte[iLength];
                Array.ConstrainedCopy(strRecBuff, 0, strBuffer, 0, iLength);
                recvBuffer.WriteBytes(strBuffer);
                int lengthPerRecv = recvBuffer.GetDataLength();
                if (lengthPerRecv < 4)
                {
                    return;
                }
                int lenPerDay = BitConverter.ToUInt16(recvBuffer.GetBuffer(), 2);
                if (lenPerDay < 4)
                {
                    recvBuffer.Reset();
                    return;
                }
                if (lengthPerRecv == lenPerDay)
                {
                    byte[] tmpRecv = new byte[lenPerDay];
                    Array.ConstrainedCopy(recvBuffer.GetBuffer(), 0, tmpRecv, 0, lenPerDay);

                    if (this.socketDataArrival != null)
                    {
                        this.socketDataArrival(tmpRecv);
                    }
                    recvBuffer.Reset();
                }
                else if (lengthPerRecv > lenPerDay)
                {
                    int iCurPos = 0;
                    do
                    {
                        //截取字节数组

                        if ((lengthPerRecv - iCurPos) < 4)
                        {
                            break;
                        }
                        int lenStr = BitConverter.ToUInt16(recvBuffer.GetBuffer(), iCurPos + 2);
                        if (lenStr < 4)
                        {
                            recvBuffer.Reset();
                            return;
                        }
                        if ((lengthPerRecv - iCurPos) < lenStr)
                        {
                            break;
                        }
                        else
                        {
                            byte[] tmpRecv = new byte[lenStr];
                            Array.ConstrainedCopy(recvBuffer.GetBuffer(), iCurPos, tmpRecv, 0, lenStr);
                            if (this.socketDataArrival != null)
                            {
                                this.socketDataArrival(tmpRecv);
                            }

                            iCurPos += lenStr;
                        }


                    } while ((lengthPerRecv - iCurPos) > 0);

                    //剩余字节数>0
                    if ((lengthPerRecv - iCurPos) > 0)
                    {
                        byte[] tmpExtend = new byte[lengthPerRecv - iCurPos];
                        Array.ConstrainedCopy(recvBuffer.GetBuffer(), iCurPos, tmpExtend, 0, lengthPerRecv - iCurPos);
                        recvBuffer.Reset();
                        recvBuffer.WriteBytes(tmpExtend);
                    }
                    else
                    {
                        recvBuffer.Reset();
                        return;
                    }



                }


            }
        }

        public bool checkSocketState()
        {
            return this.isConnectted;
        }

    }
}
