/*
 * Keeps one socket connection per server role, trading or quotes, and turns requests into fixed
 * binary packets and incoming packets back into structs. Callers get an instance from
 * SharedTraderRequestManager or SharedQuotRequestManager. They call StartConnectToServer and then
 * send a login; every later request fills a HEAD (flag, type code, length) and goes out
 * synchronously. socketDataArrivalHandler reads the HEAD of each incoming packet and routes it by
 * type code to a Handle method. That method parses a header plus repeated records and passes the
 * result to AppDataCenter or a controller, often on the UI thread. The static ports and addresses
 * set by UpdateServiceConfig decide each instance's role. The bReConnect flag, set on disconnect,
 * turns the next connect into an automatic relogin and sends the next login answer to the relogin
 * handlers.
 */
using PELVONOR;
using PELVONOR.UI;
using PELVONORCipher;
using BellaTix.DataSource;
using ZenraTra;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using TradeClient.Controllers;
using TradeClient.DataCenter;
using TradeClient.Model;
using TradeClient.UserInterface.SelectFunction;
using TradeClient.Utils;
using TradeClient.NetWork.IPRCommunication;
namespace TradeClient.NetWork
{
    /// <summary>
    /// Each instance owns one socket bound to one port, and its whole role comes from comparing
    /// that port with the static trade and quote ports. That role sets which heartbeat buffer it
    /// gets, which handler reads a 0x01 login answer, and which relogin runs after a reconnect.
    /// Most requests are answered with the same type code they were sent with, which is how the
    /// dispatcher pairs them.
    /// </summary>
    public class IPRRequstManager
    {
        #region 批量发送请求的大小

        //商品行情响应包头大小及单个商品行情大小
        private int packSize = IPRUtil.SizeOfStruct(typeof(QC_WARE_QUOT_ANSW));
        /// <summary>
        /// Byte size of the quote answer header and of one quote record. HandleQuotWareRecord
        /// compares a packet's length with their sum to tell a requested quote list from a single
        /// pushed update. The local packSize variables in other handlers hide this field and hold
        /// other header sizes.
        /// </summary>
        private int quotSize = IPRUtil.SizeOfStruct(typeof(QC_WARE_QUOT_ANSW.WareQuot));
        #endregion

        /// <summary>
        /// Taken only by HandleQuotWareRecord, so quote packets handled on this instance are handed
        /// to the UI one call at a time.
        /// </summary>
        private object lockObj_ = new object();

        #region
        /// <summary>
        /// Called from socketConnected for every connect notification except a successful automatic
        /// reconnect; a null delegate means no one is told.
        /// </summary>
        public delegate void OnConnected(bool isConnected);  //连接成功? 
        public OnConnected onConnected = null;
        /// <summary>
        /// Static and zero until UpdateServiceConfig runs. The constructor and the dispatcher
        /// compare SERVER_PORT with these, so they must be loaded before an instance is built; both
        /// shared properties do this.
        /// </summary>
        private static int PORT_TRADE;
        private static int PORT_QUOT;
        #endregion

        /// <summary>
        /// Set by UpdateServiceConfig to either a DNS-resolved address text or the configured host
        /// text, unchanged.
        /// </summary>
        private static string TRADE_SERVER_URL;
        private static string QUOT_SERVER_URL;
        /// <summary>
        /// Port this instance was built with. It never changes for the instance's lifetime and is
        /// the only thing that marks it as the trade or the quote connection.
        /// </summary>
        private int SERVER_PORT;  //服务端端口
        /// <summary>
        /// Set true by socketDisconnectedHandler. While true, a successful connect triggers an
        /// automatic relogin and the next 0x01 answer goes to a relogin handler, which the
        /// dispatcher follows by clearing the flag.
        /// </summary>
        private bool bReConnect = false;  //是否断开重连

        /// <summary>
        /// Created in the constructor and cleared by SetIPRequestManagerNull. Every send,
        /// StartConnectToServer and GetSocketManager reads it, so an instance must not be used
        /// after that method has run.
        /// </summary>
        private PELVONORSocket socketManager; //IPR的Socket管理

        /// <summary>
        /// Holds the value passed to TradeLogin; it starts at 1 until the first call.
        /// </summary>
        private int tradeLoginType = 1;


        /// <summary>
        /// Builds the socket for the given address and port, picks a heartbeat buffer by role and
        /// subscribes the three socket events. It does not connect; StartConnectToServer must be
        /// called afterwards.
        /// </summary>
        public IPRRequstManager(String serverURL, int port)
        {
            // In a freshly constructed object this field is still null, so the block runs for
            // every construction.
            if (socketManager == null)
            {
                // SERVER_PORT is stored before the role checks below, which compare it with the
                // static ports.
                SERVER_PORT = port;
                socketManager = new PELVONORSocket(serverURL, port);

                // This sets a static value, so every PELVONORSocket in the process gets the 1400-byte
                // buffer length, not only this one.
                PELVONORSocket.BULL_SOCKET_BUFFER_LEN = ConstUtil.IPR_SOCKET_BUFFER_LEN;
                // Role choice: a port equal to PORT_TRADE gets the trade heartbeat, otherwise a
                // port equal to PORT_QUOT gets the quote one. A port matching neither leaves the
                // socket's HeartBeatBuff untouched, and if both configured ports are equal the
                // trade branch wins.
                if (SERVER_PORT == PORT_TRADE)
                {
                    socketManager.HeartBeatBuff = GetTCHeartBeatBuff();
                }
                else if (SERVER_PORT == PORT_QUOT)
                {
                    socketManager.HeartBeatBuff = GetQCHeartBeatBuff();
                }

                //注册处理方法
                socketManager.socketDataArrival += new PELVONORSocket.delSocketDataArrival(socketDataArrivalHandler);
                // The handlers are instance methods, so the socket's event delegates keep this
                // manager referenced; nothing in this class unsubscribes them.
                socketManager.socketDisconnected += new PELVONORSocket.delSocketDisconnected(socketDisconnectedHandler);
                socketManager.socketConnected += new PELVONORSocket.delSocketConnected(socketConnected);
            }
        }

        /// <summary>
        /// Builds a header-only IPR_IDLE packet whose length field equals the size of HEAD, so the
        /// packet declares no body. The bytes are handed to the socket as HeartBeatBuff rather than
        /// sent from here.
        /// </summary>
        private byte[] GetTCHeartBeatBuff()
        {
            //发送心跳  客户端 向 服务器交易核心 发起请求  m_nType = 0x04;
            HEAD head;
            head.m_nFlag = ConstUtil.IPR_PACKET_FLAG;  // 标准请求包HEAD
            head.m_nType = ConstUtil.IPR_IDLE;
            head.m_nLen = (ushort)Marshal.SizeOf(typeof(HEAD));

            byte[] datas = IPRUtil.StructToBytes(head);
            return datas;
        }

        /// <summary>
        /// Produces the same bytes as GetTCHeartBeatBuff; the constructor picks one of the two
        /// according to the role check.
        /// </summary>
        private byte[] GetQCHeartBeatBuff()
        {
            // QC:queto-core 行情核心
            //发送行情心跳  客户端 向 服务器行情核心 发起请求  m_nType = 0x04;
            HEAD head;
            head.m_nFlag = ConstUtil.IPR_PACKET_FLAG;   // 标准请求包HEAD
            head.m_nType = ConstUtil.IPR_IDLE;
            head.m_nLen = (ushort)Marshal.SizeOf(typeof(HEAD));

            byte[] datas = IPRUtil.StructToBytes(head);
            return datas;
        }

        /// <summary>
        /// 返回socket 服务
        /// </summary>
        /// <returns></returns>
        public PELVONORSocket GetSocketManager()
        {
            // Returns the raw socket, which is null once SetIPRequestManagerNull has run on this
            // instance.
            return socketManager;
        }

        /// <summary>
        /// A third builder of the same header-only idle packet as the two role-specific ones.
        /// </summary>
        private byte[] GetHeartBeatBuff()
        {
            //发送交易核心 心跳  客户端 向 服务器交易核心 发起请求  m_nType = 0x04;
            HEAD head;
            head.m_nFlag = ConstUtil.IPR_PACKET_FLAG;
            head.m_nType = ConstUtil.IPR_IDLE;
            head.m_nLen = (ushort)Marshal.SizeOf(typeof(HEAD));

            byte[] datas = IPRUtil.StructToBytes(head);
            return datas;
        }

        /// <summary>
        /// One lazily created instance per role. SetIPRequestManagerNull clears both; TSShutDown
        /// clears only the trade one and QSShutDown only the quote one. The next property access
        /// then builds a fresh instance.
        /// </summary>
        private static IPRRequstManager _sharedQuotRequestManager;
        private static IPRRequstManager _sharedTraderRequestManager;
        /// <summary>
        /// 返回 行情服务
        /// </summary>
        public static IPRRequstManager SharedQuotRequestManager
        {
            get
            {
                //如果属性没有创建，则创建 行情management
                if (_sharedQuotRequestManager == null)
                {
                    // Config and DNS are reloaded only when a new instance is made. The reload
                    // also rewrites both static ports, which the other role's live instance
                    // compares against in its own dispatch.
                    UpdateServiceConfig();
                    // Constructing only prepares the socket; no connection exists until
                    // StartConnectToServer is called on the returned instance.
                    _sharedQuotRequestManager = new IPRRequstManager(QUOT_SERVER_URL, PORT_QUOT);
                }
                return _sharedQuotRequestManager;
            }
        }
        /// <summary>
        /// 返回 交易 服务
        /// </summary>
        public static IPRRequstManager SharedTraderRequestManager
        {
            get
            {
                //如果属性没有创建，则创建 交易management
                if (_sharedTraderRequestManager == null)
                {
                    // Same reload as for the quote instance, so creating the trade instance also
                    // refreshes the quote port and address.
                    UpdateServiceConfig();
                    _sharedTraderRequestManager = new IPRRequstManager(TRADE_SERVER_URL, PORT_TRADE);
                }
                return _sharedTraderRequestManager;
            }
        }
        /// <summary>
        /// 当用户注销时需要把 IPRRequestManager设置成null。
        /// </summary>
        public static void SetIPRequestManagerNull()
        {
            // Drops each socket reference and then the instance itself, without calling
            // ShutDownSocket. Closing a connection is the job of TSShutDown and QSShutDown; this
            // only makes the next property access build new instances.
            if (_sharedQuotRequestManager != null)
            {
                _sharedQuotRequestManager.socketManager = null;
            }
            _sharedQuotRequestManager = null;

            if (_sharedTraderRequestManager != null)
            {
                _sharedTraderRequestManager.socketManager = null;
            }
            _sharedTraderRequestManager = null;
        }
        /// <summary>
        /// Copies both ports from IPRConfig and turns each configured server into the text used to
        /// open the socket.
        /// </summary>
        internal static void UpdateServiceConfig()
        {
            PORT_TRADE = IPRConfig.SOCKET_PORT_TRADE;
            PORT_QUOT = IPRConfig.SOCKET_PORT_QUOT;

            if (IPRConfig.SOCKET_SERVER_TRADE_URL.EndsWith("com") || IPRConfig.SOCKET_SERVER_TRADE_URL.EndsWith("cn"))
            {
                // GetHostEntry blocks and throws a SocketException when the name cannot be
                // resolved. That exception leaves the calling shared property getter with its
                // singleton still null. Only the first address in the returned list is used.
                TRADE_SERVER_URL = System.Net.Dns.GetHostEntry(IPRConfig.SOCKET_SERVER_TRADE_URL).AddressList[0].ToString();
            }
            else
            {
                TRADE_SERVER_URL = IPRConfig.SOCKET_SERVER_TRADE_URL;
            }

            // Same suffix rule and DNS step as for the trade server, applied to the quote host.
            if (IPRConfig.SOCKET_SERVER_QUOT_URL.EndsWith("com") || IPRConfig.SOCKET_SERVER_QUOT_URL.EndsWith("cn"))
            {
                QUOT_SERVER_URL = System.Net.Dns.GetHostEntry(IPRConfig.SOCKET_SERVER_QUOT_URL).AddressList[0].ToString();
            }
            else
            {
                QUOT_SERVER_URL = IPRConfig.SOCKET_SERVER_QUOT_URL;
            }

        }

        /// <summary>
        /// 异步发送请求包
        /// </summary>
        /// <param name="data"></param>
        private void _AsynSend(byte[] data)
        {
            // Starts a new thread for each packet and returns at once, so packets sent this way
            // from close calls can leave in any order; the result is only logged.
            new Thread(
                 () =>
                 {
                     // send reports failure by returning false; here that is logged and the packet
                     // is not retried.
                     if (!socketManager.send(data))
                     {
                         CCLog.Info("====IPRRequstManager===94行============发送失败！！");
                     }
                     else
                     {
                         CCLog.Info("发送请求包成功.");
                     }
                 }).Start();
        }
        /// <summary>
        /// 同步发送请求包
        /// </summary>
        /// <param name="data"></param>
        private void _SynSend(byte[] data)
        {
            // Blocks the caller until the socket's send returns. All requests built in this class
            // go through this path, and a false result only produces a log line, so callers cannot
            // tell a failed send.
            if (!socketManager.send(data))
            {
                CCLog.Info("====IPRRequstManager===108行============发送失败！！");
            }
            else
            {
                CCLog.Info("发送请求包成功.");
            }
        }
        #region 网络请求区

        /// <summary>
        /// 发送交易核心心跳包
        /// </summary>
        public void HeartBeat(TimeSpan span)
        {
            // Builds an idle header and sends it synchronously on the caller's thread.
            HEAD head;
            head.m_nFlag = ConstUtil.IPR_PACKET_FLAG;
            head.m_nType = ConstUtil.IPR_IDLE;
            head.m_nLen = (ushort)Marshal.SizeOf(typeof(TC_IDLE));
            byte[] data = IPRUtil.StructToBytes(head);
            _SynSend(data);
        }
        /// <summary>
        /// 处理交易心跳包
        /// </summary>
        /// <param name="pHead"></param>
        /// <param name="data"></param>
        private int HandleHeartBeat(HEAD pHead, byte[] data)
        {
            // Trade idle answers and packet types 0x02 and 0x03 end here and are dropped; like
            // every handler it returns 0.
            return 0;
        }

        /// <summary>
        /// 处理行情心跳
        /// </summary>
        /// <param name="pHead"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private int HandleQsHeartBeat(HEAD pHead, byte[] data)
        {
            // Parsing and every state change run inside the UI-thread action, so the captured data
            // array is read there, not on the socket thread.
            IPRUtil.DoActionInUIThread(() => {
                TC_IDLE idle = (TC_IDLE)IPRUtil.BytesToStruct(data, typeof(TC_IDLE));
                // The cast happens before the shift, so the shift works on an int. For example,
                // 0x00123456 becomes 0x1234 and the low 8 bits are dropped. A value with its top
                // bit set turns negative after the cast and stays negative through the arithmetic
                // shift.
                int nTime = (int)idle.m_nTime >> 8;
                // The time is appended first and then stored as CurrentQSTime, so
                // UpdateCurrentQSTime runs after both have been written.
                AppDataCenter.SharedInstance.AppendIdleWareQuot(nTime);

                AppDataCenter.SharedInstance.CurrentQSTime = nTime;
                CoreQuotControl.GetInstance.UpdateCurrentQSTime();
            });
            return 0;
        }


        /// <summary>
        /// 发送时间校准服务请求
        /// </summary>
        public void SendGetQSTime()
        {
            // Header-only request whose type code matches case 0x66 in the dispatcher, which
            // routes the answer to HandleGetQsTime.
            HEAD head;
            head.m_nFlag = ConstUtil.IPR_PACKET_FLAG;
            // 0x066 is the same value as 0x66 and as decimal 102.
            head.m_nType = 0x066;   //QC_IDLE   102  
            head.m_nLen = (ushort)Marshal.SizeOf(typeof(HEAD));
            byte[] data = IPRUtil.StructToBytes(head);
            _SynSend(data);
        }


        /// <summary>
        /// 处理时间校正服务响应
        /// </summary>
        /// <param name="pHead"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private int HandleGetQsTime(HEAD pHead, byte[] data)
        {
            // Same steps as HandleQsHeartBeat, but the body is parsed as QC_IDLE and the time is
            // also written to the console.
            IPRUtil.DoActionInUIThread(() => {
                QC_IDLE idle = (QC_IDLE)IPRUtil.BytesToStruct(data, typeof(QC_IDLE));
                // Same shift as in the heartbeat handler: the cast runs first and then the low 8
                // bits are dropped.
                int nTime = (int)idle.m_nTime >> 8;
                Console.WriteLine("Get QS Server time !" + nTime);
                AppDataCenter.SharedInstance.AppendIdleWareQuot(nTime);

                AppDataCenter.SharedInstance.CurrentQSTime = nTime;
                CoreQuotControl.GetInstance.UpdateCurrentQSTime();
            });
            return 0;
        }

        /// <summary>
        /// 启动socket连接
        /// </summary>
        public void StartConnectToServer()
        {
            // The result arrives through socketConnected, which passes a first connect on to
            // onConnected.
            socketManager.StartConnectToServer();
        }


        /// <summary>
        /// 发送登录交易服务
        /// </summary>
        public void TradeLogin(string userName, string userPasswd, int tradeLoginType)
        {
            // The login type is stored in the field before the packet is sent; the 0x01 answer
            // reaches HandleTradeLogin unless bReConnect is set.
            this.tradeLoginType = tradeLoginType;
            TC_LOGIN_REQ req;
            req.m_Head.m_nFlag = ConstUtil.IPR_PACKET_FLAG;
            // Trade and quote logins share type 0x01; the dispatcher tells the answers apart by
            // this instance's port, not by the packet.
            req.m_Head.m_nType = 0x01;
            req.m_Head.m_nLen = (ushort)Marshal.SizeOf(typeof(TC_LOGIN_REQ));

            // The user name is copied into a 20-byte field.
            req.m_nUser = IPRUtil.CopyToByteArray(userName, 20);
            // The password is first hashed with ToMD5Encrypt16 and the result is encrypted with
            // INBAES, so the typed text itself is not placed in the packet.
            req.m_cPassword = INBAES.EncryptWithString(EncryptUtils.ToMD5Encrypt16(userPasswd));
            req.m_nStype = 0x41;
            req.m_bFlag = 0x00;
            req.m_cReserve = IPRUtil.CopyToByteArray("        ", 2);

            // The struct is serialized with the fixed length set in m_nLen above.
            byte[] datas = IPRUtil.StructToBytes(req);

            _SynSend(datas);
        }
        /// <summary>
        /// Control第一次发起核心交易登录申请
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private int HandleTradeLogin(byte[] data)
        {
            // No error code is checked here; the whole answer goes to CoreLoginControl, which
            // decides how the first login turned out.
            CCLog.Info("============ 交易核心登录响应 ================");
            TC_LOGIN_ANSW answer = (TC_LOGIN_ANSW)IPRUtil.BytesToStruct(data, typeof(TC_LOGIN_ANSW));

            // Runs on the socket callback thread; any switch to the UI thread is up to the login
            // controller.
            CoreLoginControl.SharedLoginControl.HandleCoreTradeLogin(answer);
            return 0;
        }




        /// <summary>
        /// 发送重新登录交易服务
        /// </summary>
        public void TradeReLogin(string userName, string userPasswd)
        {
            // Builds the same packet as TradeLogin but leaves tradeLoginType as it was.
            // socketConnected calls it with the credentials stored in AppDataCenter.
            TC_LOGIN_REQ req;
            req.m_Head.m_nFlag = ConstUtil.IPR_PACKET_FLAG;
            req.m_Head.m_nType = 0x01;
            req.m_Head.m_nLen = (ushort)Marshal.SizeOf(typeof(TC_LOGIN_REQ));

            req.m_nUser = IPRUtil.CopyToByteArray(userName, 20);
            // Same hash-then-encrypt step as the first login, so a relogin sends the same password
            // bytes.
            req.m_cPassword = INBAES.EncryptWithString(EncryptUtils.ToMD5Encrypt16(userPasswd));
            req.m_nStype = 0x41;
            req.m_bFlag = 0x00;
            req.m_cReserve = IPRUtil.CopyToByteArray("        ", 2);

            byte[] datas = IPRUtil.StructToBytes(req);

            _SynSend(datas);
        }
        /// <summary>
        /// 重新登录 交易登录请求响应
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private int HandleTradeReLogin(byte[] data)
        {
            // Only logs whether m_nErr is 0. The dispatcher clears bReConnect after this returns,
            // whatever the code was.
            CCLog.Info("==========处理重新连接交易核心登录请求了。。。。=============");
            TC_LOGIN_ANSW answer = (TC_LOGIN_ANSW)IPRUtil.BytesToStruct(data, typeof(TC_LOGIN_ANSW));
            if (answer.m_nErr == 0)
            {
                CCLog.Info("连接核心交易服务成功！");
            }
            else
            {
                CCLog.Info("连接核心交易服务有误！");
            }
      
            return 0;
        }/// <summary>
         /// 发送登录行情服务
         /// </summary>
        public void QuotLogin(String userName, string userPasswd)
        {
            // Same 0x01 type as the trade login, but the answer is routed by this instance's quote
            // port.
            QC_LOGIN_REQ req;
            req.m_Head.m_nFlag = ConstUtil.IPR_PACKET_FLAG;
            req.m_Head.m_nType = 0x01;
            req.m_Head.m_nLen = (ushort)Marshal.SizeOf(typeof(QC_LOGIN_REQ));

            req.m_nUser = IPRUtil.CopyToByteArray(userName, 20);
            // Unlike TradeLogin, the password text is copied straight into a 16-byte field with no
            // hashing or encryption.
            req.m_cPassword = IPRUtil.CopyToByteArray(userPasswd, 16);
            req.m_nStype = 0x21;    // 0x21
            // The reserve field gets 3 chars taken from the space text.
            req.m_cReserve = IPRUtil.CopyToCharArray("    ", 0, 3);
            byte[] datas = IPRUtil.StructToBytes(req);
            _SynSend(datas);
        }
        /// <summary>
        /// 处理行情服务登录请求，初始化客户端市场参数
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private int HandleQuotLogin(byte[] data)
        {
            // The login answer struct is followed in data by m_nSectionCount TradingSection
            // records, which are read one by one below.
            CCLog.Info("==========处理行情登录请求了。。。。=============");
            QC_LOGIN_ANSW answer = (QC_LOGIN_ANSW)IPRUtil.BytesToStruct(data, typeof(QC_LOGIN_ANSW));//返回数据包的解析
            /*int       m_nBeginTime; //行情开始时间 
               int       m_nEndTime;   //行情截止时间 
               int       m_nStepMin;   //统计数据归档周期（30或60分钟） 
               int       m_nReserve;   //保留 
*/
            int sizeOfLoginAnsw = IPRUtil.SizeOfStruct(typeof(QC_LOGIN_ANSW));//返回数据长度

            // Size of one trading-section record; the records sit back to back after the answer
            // header.
            int sizeOfSect = IPRUtil.SizeOfStruct(typeof(QC_LOGIN_ANSW.TradingSection));// 单个盘节长度


            StringBuilder descBuilder = new StringBuilder("行情交易节信息：");
            // The loop stops at the declared count or when the next record would run past the
            // packet end. With an answer size of 40, a section size of 12, 70 bytes of data and a
            // count of 4: i=0 needs 52, i=1 needs 64, i=2 needs 76 > 70, so 2 sections are read.
            for (int i = 0; i < answer.m_nSectionCount && sizeOfLoginAnsw + (i + 1) * sizeOfSect <= data.Length; i++)
            {
                byte[] _sectBytes = new byte[sizeOfSect];
                // Record i starts at sizeOfLoginAnsw + i * sizeOfSect and is copied into its own
                // buffer before it is unmarshalled.
                Array.ConstrainedCopy(data, sizeOfLoginAnsw + (i * sizeOfSect), _sectBytes, 0, sizeOfSect);
                QC_LOGIN_ANSW.TradingSection _sectObj = (QC_LOGIN_ANSW.TradingSection)IPRUtil.BytesToStruct(_sectBytes, typeof(QC_LOGIN_ANSW.TradingSection));
                /**    int m_nStartTime;  开盘时间：按秒累加 16:59:30=61170 
                       int m_nSectMin;    盘动时间：
                       int m_nSectType;   盘节类型12 
*/
                PELVONORTradeSection _inSection = new PELVONORTradeSection();
                _inSection.StartTime = _sectObj.m_nStartTime; //盘节开始时间
                _inSection.SectMin = _sectObj.m_nSectMin;     //盘节时长
                _inSection.SectType = _sectObj.m_nSectType;   //盘节类型
                // Each section is logged and then appended to the shared TradeSectionList. This
                // method never clears that list, so another login answer adds its sections after
                // the earlier ones.
                descBuilder.Append("\n" + ObjectDumper.DescriptionDebugObject(_inSection));

                //保存在本地数据源中
                PELVONORDataSourceCenter.SharedInstance.TradeSectionList.Add(_inSection);

            }

            CCLog.Info(descBuilder.ToString());

            // Called only after the sections are stored, so the controller can read them when it
            // starts market initialisation.
            CoreLoginControl.SharedLoginControl.HandleQuotLoginAndInitMaket(answer);
            return 0;
        }


        /// <summary>
        /// 发送重新登录行情服务
        /// </summary>
        public void QuotReLogin(String userName, string userPasswd)
        {
            // Sends exactly the same packet as QuotLogin; relogin and first login differ only on
            // the answer side, through bReConnect.
            QuotLogin(userName, userPasswd);
        }

        /// <summary>
        /// 处理行情服务重新登录请求。
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private int HandleQuotReLogin(byte[] data)
        {
            // Maps m_nErr to a log message (0 success, 1 to 4 specific causes, any other value a
            // generic error). Unlike HandleQuotLogin, it neither reads trading sections nor calls
            // the login controller.
            CCLog.Info("==========处理重新连接行情登录请求了。。。。=============");
            QC_LOGIN_ANSW answer = (QC_LOGIN_ANSW)IPRUtil.BytesToStruct(data, typeof(QC_LOGIN_ANSW));
            if (answer.m_nErr == 0)
            {
                CCLog.Info("重新连接行情服务成功！");
            }
            else if (answer.m_nErr == 1)
            {
                CCLog.Info("不支持终端");
            }
            else if (answer.m_nErr == 2)
            {
                CCLog.Info("用户名或密码错误");
            }
            else if (answer.m_nErr == 3)
            {
                CCLog.Info("超出用户数量限制");
            }
            else if (answer.m_nErr == 4)
            {
                CCLog.Info("系统未初始化");
            }
            else
            {
                CCLog.Info("连接核心服务有误！");
            }
            return 0;
        }
        

        /// <summary>
        /// 发送查询订单请求请求
        /// </summary>
        /// <param name="traderId"></param>
        public void QueryOrder(long traderId)
        {
            // Order query, type 0x08, sent with the contract query struct; old trader ID is always
            // 0.
            TC_CONTRACT_QUERY_REQ req;
            req.m_Head.m_nFlag = ConstUtil.IPR_PACKET_FLAG;
            req.m_Head.m_nType = 0x08;
            req.m_Head.m_nLen = (ushort)Marshal.SizeOf(typeof(TC_CONTRACT_QUERY_REQ));


            req.m_nTraderID = traderId;

            req.m_nOldTraderID = 0;
            byte[] datas = IPRUtil.StructToBytes(req);

            _SynSend(datas);
        }

        /// <summary>
        /// 处理订单查询
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public int HandleQueryOrder(byte[] data)
        {
            // The package length decides whether any records follow; a length of 8 or less is
            // treated as an empty result.
            ushort _len = IPRUtil.ParserPackageLength(data);
            List<TC_ORDER_QUERY_ANSW.COrder> _orders = new List<TC_ORDER_QUERY_ANSW.COrder>();
            if (_len > 8)
            {
                TC_ORDER_QUERY_ANSW response = (TC_ORDER_QUERY_ANSW)IPRUtil.BytesToStruct(data, typeof(TC_ORDER_QUERY_ANSW));

                int packSize = IPRUtil.SizeOfStruct(typeof(TC_ORDER_QUERY_ANSW));
                int OrderSize = IPRUtil.SizeOfStruct(typeof(TC_ORDER_QUERY_ANSW.COrder));

                // Same bounded loop as in the login handler: records are read only while m_nCount
                // allows and the whole record fits inside data.
                for (int i = 0; i < response.m_nCount && packSize + (i + 1) * OrderSize <= data.Length; i++)
                {
                    byte[] orderBytes = new byte[OrderSize];
                    Array.ConstrainedCopy(data, packSize + i * OrderSize, orderBytes, 0, OrderSize);

                    TC_ORDER_QUERY_ANSW.COrder order = (TC_ORDER_QUERY_ANSW.COrder)IPRUtil.BytesToStruct(orderBytes, typeof(TC_ORDER_QUERY_ANSW.COrder));

                    _orders.Add(order);
                }
            }
            // The log line reports how many orders were parsed.
            CCLog.Info("============== 当日订单响应了 =================== " + _orders.Count);
            return 0;
        }

        /// <summary>
        /// 发送分页查询订单请求
        /// </summary>
        /// <param name="traderId"></param>
        public void QueryPageOrder(long traderId, int nOffset, uint pageSize)
        {
            // Paged order query, type 0x5C; the answer is routed to HandlePageQueryOrder.
            TC_ORDER_PAGE_QUERY_REQ req;
            req.m_Head.m_nFlag = ConstUtil.IPR_PACKET_FLAG;
            req.m_Head.m_nType = 0x5C;
            req.m_Head.m_nLen = (ushort)Marshal.SizeOf(typeof(TC_ORDER_PAGE_QUERY_REQ));

            req.m_nTraderID = traderId;
            req.m_nRes = 0x00;
            // The int offset is cast to uint, so a negative value wraps, for example -1 becomes
            // 4294967295.
            req.m_nOffset = (uint)nOffset;
            req.m_nCount = pageSize;
            byte[] datas = IPRUtil.StructToBytes(req);

            _SynSend(datas);
        }
        /// <summary>
        /// 处理订单查询分页
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public int HandlePageQueryOrder(byte[] data)
        {

            ushort _len = IPRUtil.ParserPackageLength(data);
            List<TC_ORDER_QUERY_ANSW.COrder> _orders = new List<TC_ORDER_QUERY_ANSW.COrder>();
            // The answer header is parsed before the length check, so total and offset are always
            // forwarded, even with an empty list when the length is 8 or less.
            TC_ORDER_PAGE_QUERY_ANSW response = (TC_ORDER_PAGE_QUERY_ANSW)IPRUtil.BytesToStruct(data, typeof(TC_ORDER_PAGE_QUERY_ANSW));
            if (_len > 8)
            {
                // Local size of the paged answer header; it hides the quote header field of the
                // same name.
                int packSize = IPRUtil.SizeOfStruct(typeof(TC_ORDER_PAGE_QUERY_ANSW));
                int OrderSize = IPRUtil.SizeOfStruct(typeof(TC_ORDER_QUERY_ANSW.COrder));

                // Offsets start after the paged header: record i begins at packSize + i *
                // OrderSize, and the loop ends early when the next record would not fit.
                for (int i = 0; i < response.m_nCount && packSize + (i + 1) * OrderSize <= data.Length; i++)
                {
                    byte[] orderBytes = new byte[OrderSize];
                    Array.ConstrainedCopy(data, packSize + i * OrderSize, orderBytes, 0, OrderSize);

                    TC_ORDER_QUERY_ANSW.COrder order = (TC_ORDER_QUERY_ANSW.COrder)IPRUtil.BytesToStruct(orderBytes, typeof(TC_ORDER_QUERY_ANSW.COrder));

                    _orders.Add(order);
                }
            }
            // The controller gets the parsed page together with the server's total and offset,
            // which lets it track paging.
            CoreOrderControl.GetInstance.HandleSelectEntrustOfTodayByPage(_orders, (int)response.m_nTotal, (int)response.m_nOffset);
            return 0;
        }


        /// <summary>
        /// 发送查询开仓单
        /// </summary>
        /// <param name="traderId"></param>
        public void QueryContractRecord(long traderId)
        {
            // Open-contract query, type 0x09, built on the same struct as QueryOrder.
            TC_CONTRACT_QUERY_REQ req;
            req.m_Head.m_nFlag = ConstUtil.IPR_PACKET_FLAG;
            req.m_Head.m_nType = 0x09;
            req.m_Head.m_nLen = (ushort)Marshal.SizeOf(typeof(TC_CONTRACT_QUERY_REQ));


            req.m_nTraderID = traderId;

            req.m_nOldTraderID = 0;
            byte[] datas = IPRUtil.StructToBytes(req);

            _SynSend(datas);
        }

        /// <summary>
        /// 处理开仓单响应
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public int HandleContractRecord(byte[] data)
        {
            CCLog.Info("=================开仓单请求响应了。。。。。。。========================");

            // Parses like HandleQueryOrder but with contract records: a length of 8 or less gives
            // an empty list.
            ushort _len = IPRUtil.ParserPackageLength(data);
            List<TC_CONTRACT_ANSW.CContract> _contracts = new List<TC_CONTRACT_ANSW.CContract>();

            if (_len > 8)
            {
                TC_CONTRACT_ANSW response = (TC_CONTRACT_ANSW)IPRUtil.BytesToStruct(data, typeof(TC_CONTRACT_ANSW));

                int packSize = IPRUtil.SizeOfStruct(typeof(TC_CONTRACT_ANSW));
                int OrderSize = IPRUtil.SizeOfStruct(typeof(TC_CONTRACT_ANSW.CContract));

                // Same fit check: a count larger than the bytes present reads only the records
                // that are complete.
                for (int i = 0; i < response.m_nCount && packSize + (i + 1) * OrderSize <= data.Length; i++)
                {
                    byte[] orderBytes = new byte[OrderSize];
                    Array.ConstrainedCopy(data, packSize + i * OrderSize, orderBytes, 0, OrderSize);

                    TC_CONTRACT_ANSW.CContract order = (TC_CONTRACT_ANSW.CContract)IPRUtil.BytesToStruct(orderBytes, typeof(TC_CONTRACT_ANSW.CContract));

                    _contracts.Add(order);
                }
            }

            return 0;
        }

        /// <summary>
        /// 发送分页查询开仓单
        /// </summary>
        /// <param name="traderId"></param>
        public void QueryPageContractRecord(long traderId, int nOffset, uint pageSize)
        {
            // Paged contract query, type 0x5D; the offset undergoes the same int-to-uint cast as
            // the paged order query.
            TC_CONTRACT_PAGE_QUERY_REQ req;
            req.m_Head.m_nFlag = ConstUtil.IPR_PACKET_FLAG;
            req.m_Head.m_nType = 0x5D;
            req.m_Head.m_nLen = (ushort)Marshal.SizeOf(typeof(TC_CONTRACT_PAGE_QUERY_REQ));


            req.m_nTraderID = traderId;

            req.m_nRes = 0x00;
            req.m_nOffset = (uint)nOffset;
            req.m_nCount = pageSize;
            byte[] datas = IPRUtil.StructToBytes(req);

            _SynSend(datas);
        }
        /// <summary>
        /// 处理开仓单分页响应
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public int HandlePageContractRecord(byte[] data)
        {
            CCLog.Info("=================开仓单请求响应了。。。。。。。========================");

            ushort _len = IPRUtil.ParserPackageLength(data);
            List<TC_CONTRACT_ANSW.CContract> _contracts = new List<TC_CONTRACT_ANSW.CContract>();
            // Parsed before the length check, so total and offset reach the controller even when
            // no records follow.
            TC_CONTRACT_PAGE_ANSW response = (TC_CONTRACT_PAGE_ANSW)IPRUtil.BytesToStruct(data, typeof(TC_CONTRACT_PAGE_ANSW));
            if (_len > 8)
            {

                int packSize = IPRUtil.SizeOfStruct(typeof(TC_CONTRACT_PAGE_ANSW));
                int OrderSize = IPRUtil.SizeOfStruct(typeof(TC_CONTRACT_ANSW.CContract));

                for (int i = 0; i < response.m_nCount && packSize + (i + 1) * OrderSize <= data.Length; i++)
                {
                    byte[] orderBytes = new byte[OrderSize];
                    Array.ConstrainedCopy(data, packSize + i * OrderSize, orderBytes, 0, OrderSize);

                    TC_CONTRACT_ANSW.CContract order = (TC_CONTRACT_ANSW.CContract)IPRUtil.BytesToStruct(orderBytes, typeof(TC_CONTRACT_ANSW.CContract));

                    _contracts.Add(order);
                }
            }
            // Forwards the page with its total and offset, as the paged order handler does.
            CoreOrderControl.GetInstance.HandleSelectOpenOrderOfTodayByPage(_contracts, (int)response.m_nTotal, (int)response.m_nOffset);
            return 0;
        }


        /// <summary>
        /// 发送当前持仓单查询
        /// </summary>
        /// <param name="traderId"></param>
        public void QueryPositionRecord(long traderId)
        {
            // Position query, type 0x3B; old trader ID is always 0.
            TC_POSITION_QUERY_REQ req;
            req.m_Head.m_nFlag = ConstUtil.IPR_PACKET_FLAG;
            req.m_Head.m_nType = 0x3B;
            req.m_Head.m_nLen = (ushort)Marshal.SizeOf(typeof(TC_POSITION_QUERY_REQ));


            req.m_nTraderID = traderId;

            req.m_nOldTraderID = 0;
            byte[] datas = IPRUtil.StructToBytes(req);

            _SynSend(datas);
        }


        /// <summary>
        /// 处理持仓单查询
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public int HandlePositionRecord(byte[] data)
        {
            CCLog.Info("=================持仓单请求响应了。。。。。。。========================");

            // A length of 8 or less skips parsing, and the controller then receives an empty
            // position list.
            ushort _len = IPRUtil.ParserPackageLength(data);
            List<TC_POSITION_ANSW.CPosition> _positions = new List<TC_POSITION_ANSW.CPosition>();

            if (_len > 8)
            {
                TC_POSITION_ANSW response = (TC_POSITION_ANSW)IPRUtil.BytesToStruct(data, typeof(TC_POSITION_ANSW));
                int packSize = IPRUtil.SizeOfStruct(typeof(TC_POSITION_ANSW));
                int OrderSize = IPRUtil.SizeOfStruct(typeof(TC_POSITION_ANSW.CPosition));

                // Positions are read back to back after the answer header, bounded by both
                // m_nCount and the packet length.
                for (int i = 0; i < response.m_nCount && packSize + (i + 1) * OrderSize <= data.Length; i++)
                {
                    byte[] orderBytes = new byte[OrderSize];
                    Array.ConstrainedCopy(data, packSize + i * OrderSize, orderBytes, 0, OrderSize);

                    TC_POSITION_ANSW.CPosition order = (TC_POSITION_ANSW.CPosition)IPRUtil.BytesToStruct(orderBytes, typeof(TC_POSITION_ANSW.CPosition));

                    _positions.Add(order);
                }
            }

            // Called in every case, so an empty answer replaces the positions the controller shows
            // with an empty list.
            CoreOrderControl.GetInstance.HandleSelectPositionOrder(_positions);
            return 0;
        }


        /// <summary>
        /// 发送已撤单查询
        /// </summary>
        /// <param name="traderId"></param>
        public void QueryCancelRecord(long traderId)
        {
            // Cancelled-order query, type 0x34, sent on the order-query struct with fixed filter
            // values.
            OM_ORDER_QUERY_REQ req;
            req.m_Head.m_nFlag = ConstUtil.IPR_PACKET_FLAG;
            req.m_Head.m_nType = 0x34;
            req.m_Head.m_nLen = (ushort)Marshal.SizeOf(typeof(OM_ORDER_QUERY_REQ));

            req.m_nID = traderId;
            req.m_nOldID = 0;
            req.m_nType = 3;
            req.m_nAttr = 1;
            // The ware ID and reserve arrays are allocated at their field lengths and stay all
            // '\0', so no ware filter text is set.
            req.m_cWareID = new char[12];
            req.m_cReserve = new char[2];
            req.m_nOffset = 0;
            // Always asks for offset 0 and up to 1024 records in one request; there is no paging
            // here.
            req.m_nCount = 1024;

            byte[] datas = IPRUtil.StructToBytes(req);
            _SynSend(datas);
        }


        /// <summary>
        /// 处理已撤单查询
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public int HandleCancelRecord(byte[] data)
        {
            CCLog.Info("=================已撤单请求响应了。。。。。。。========================");

            // Same empty-result rule: a length of 8 or less means no cancelled orders are parsed.
            ushort _len = IPRUtil.ParserPackageLength(data);
            List<OM_CANCELLATION_QUERY_ANSW.COrder> _orders = new List<OM_CANCELLATION_QUERY_ANSW.COrder>();

            if (_len > 8)
            {
                OM_CANCELLATION_QUERY_ANSW response = (OM_CANCELLATION_QUERY_ANSW)IPRUtil.BytesToStruct(data, typeof(OM_CANCELLATION_QUERY_ANSW));
                int packSize = IPRUtil.SizeOfStruct(typeof(OM_CANCELLATION_QUERY_ANSW));
                int OrderSize = IPRUtil.SizeOfStruct(typeof(OM_CANCELLATION_QUERY_ANSW.COrder));

                for (int i = 0; i < response.m_nCount && packSize + (i + 1) * OrderSize <= data.Length; i++)
                {
                    byte[] orderBytes = new byte[OrderSize];
                    Array.ConstrainedCopy(data, packSize + i * OrderSize, orderBytes, 0, OrderSize);

                    OM_CANCELLATION_QUERY_ANSW.COrder order = (OM_CANCELLATION_QUERY_ANSW.COrder)IPRUtil.BytesToStruct(orderBytes, typeof(OM_CANCELLATION_QUERY_ANSW.COrder));

                    _orders.Add(order);
                }
            }

            // The controller is called even when the list is empty.
            CoreOrderControl.GetInstance.HandleSelectCancelOrder(_orders);
            return 0;
        }


        /// <summary>
        /// 发送资金帐号查询
        /// </summary>
        /// <param name="traderId"></param>
        public void RequestMoneyRecord(long traderId)
        {
            // Money query, type 0x10; the answer is routed to HandleMoneyRecord.
            TC_TRADER_MONEY_REQ req;
            req.m_Head.m_nFlag = ConstUtil.IPR_PACKET_FLAG;
            req.m_Head.m_nType = 0x10;
            req.m_Head.m_nLen = (ushort)Marshal.SizeOf(typeof(TC_TRADER_MONEY_REQ));


            req.m_nTraderID = traderId;
            req.m_nOldTraderID = 0;

            // Date 0 is sent as given; the field is not filled from a calendar.
            req.m_nDate = 0x00;
            // The reserve field gets 4 chars taken from the space text.
            req.m_cRes = IPRUtil.CopyToCharArray("          ", 0, 4);

            byte[] datas = IPRUtil.StructToBytes(req);
            _SynSend(datas);
        }

        /// <summary>
        /// 资金帐号请求
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public int HandleMoneyRecord(byte[] data)
        {
            CCLog.Info("==================查询客户账户资金响应了。。。。=================================");

            // The answer is unmarshalled on the socket thread; only the controller call is moved
            // to the UI thread.
            TC_TRADER_MONEY_ANSW result = (TC_TRADER_MONEY_ANSW)IPRUtil.BytesToStruct(data, typeof(TC_TRADER_MONEY_ANSW));

            IPRUtil.DoActionInUIThread(() =>
            {
                CoreMoneyControl.GetInstance.HandleSelectMoney(result);
            });
            return 0;
        }


        /// <summary>
        /// 请求客户端市场初始化数据
        /// </summary>
        /// <param name="nDate"></param>
        public void QuotInitData(uint nDate)
        {
            // Requests market initialisation data for the given date. In the dispatcher, answer
            // type 0x0B goes to HandleQuotInitMarket and 0x0D to HandleQuotInitWare.
            QC_INIT_DATA_REQ req;
            req.m_Head.m_nFlag = ConstUtil.IPR_PACKET_FLAG;
            req.m_Head.m_nType = 0x0B;
            req.m_Head.m_nLen = (ushort)Marshal.SizeOf(typeof(QC_INIT_DATA_REQ));
            req.m_nDate = nDate;
            byte[] datas = IPRUtil.StructToBytes(req);

            _SynSend(datas);
        }
        /// <summary>
        /// 请求初始化数据返回
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private int HandleQuotInitWare(byte[] data)
        {
            // Builds a new ware dictionary from the answer records.
            CCLog.Info("================== 响应商品，初始化数据了 ===================");
            ushort _len = IPRUtil.ParserPackageLength(data);
            // The dictionary is keyed by ware ID text, so lookups elsewhere go by that string.
            Dictionary<string, QC_INIT_WARE_ANSW.Ware> _warsDic = new Dictionary<string, QC_INIT_WARE_ANSW.Ware>();
            if (_len > 8)
            {
                QC_INIT_WARE_ANSW response = (QC_INIT_WARE_ANSW)IPRUtil.BytesToStruct(data, typeof(QC_INIT_WARE_ANSW));
                int packSize = IPRUtil.SizeOfStruct(typeof(QC_INIT_WARE_ANSW));
                int OrderSize = IPRUtil.SizeOfStruct(typeof(QC_INIT_WARE_ANSW.Ware));

                // The usual fit check keeps a short packet from being read past its end.
                for (int i = 0; i < response.m_nCount && packSize + (i + 1) * OrderSize <= data.Length; i++)
                {
                    byte[] orderBytes = new byte[OrderSize];
                    Array.ConstrainedCopy(data, packSize + i * OrderSize, orderBytes, 0, OrderSize);

                    QC_INIT_WARE_ANSW.Ware order = (QC_INIT_WARE_ANSW.Ware)IPRUtil.BytesToStruct(orderBytes, typeof(QC_INIT_WARE_ANSW.Ware));

                    // A repeated ware ID overwrites the earlier record, so the dictionary can hold
                    // fewer entries than m_nCount.
                    _warsDic[IPRUtil.StringFromCharArray(order.m_cWare)] = order;
                }

                // The shared dictionary is replaced, not merged, and only when the length exceeds
                // 8, so an empty answer keeps the previous wares.
                AppDataCenter.SharedInstance.WaresDic = _warsDic;

                if (_warsDic.Count > 0)
                {
                    // The shown ware becomes the first key in the dictionary's enumeration; its
                    // m_cWare decodes to that same key.
                    AppDataCenter.SharedInstance.CurrentShowWareId = IPRUtil.StringFromCharArray(_warsDic[_warsDic.Keys.ElementAt(0)].m_cWare);
                }
            }
            // The login controller is told to go on even when no ware records were parsed.
            CoreLoginControl.SharedLoginControl.HandleInitMarketDataReq();
            return 0;
        }
        /// <summary>
        /// 处理市场初始化请求
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private int HandleQuotInitMarket(byte[] data)
        {
            // Handles six different answer type codes the same way.
            CCLog.Info("================== 响应市场初始化数据了 ===================");
            ushort _len = IPRUtil.ParserPackageLength(data);
            // The dictionary is keyed by m_nMarket; a repeated market number overwrites the
            // earlier record.
            Dictionary<int, QC_INIT_MARKET_ANSW.Market> _marketDic = new Dictionary<int, QC_INIT_MARKET_ANSW.Market>();
            if (_len > 8)
            {
                QC_INIT_MARKET_ANSW response = (QC_INIT_MARKET_ANSW)IPRUtil.BytesToStruct(data, typeof(QC_INIT_MARKET_ANSW));
                int packSize = IPRUtil.SizeOfStruct(typeof(QC_INIT_MARKET_ANSW));
                int OrderSize = IPRUtil.SizeOfStruct(typeof(QC_INIT_MARKET_ANSW.Market));

                // The loop is bounded by m_nMarketCount and by the bytes actually present.
                for (int i = 0; i < response.m_nMarketCount && packSize + (i + 1) * OrderSize <= data.Length; i++)
                {
                    byte[] orderBytes = new byte[OrderSize];
                    Array.ConstrainedCopy(data, packSize + i * OrderSize, orderBytes, 0, OrderSize);

                    QC_INIT_MARKET_ANSW.Market order = (QC_INIT_MARKET_ANSW.Market)IPRUtil.BytesToStruct(orderBytes, typeof(QC_INIT_MARKET_ANSW.Market));
                    _marketDic[order.m_nMarket] = order;
                }
                // The shared market dictionary is replaced only when records may be present. No
                // controller is notified here, unlike the ware handler.
                AppDataCenter.SharedInstance.MarketDic = _marketDic;
            }
            return 0;
        }
        /// <summary>
        /// 请求商品of行情
        /// </summary>
        /// <param name="wares">商品数组</param>
        /// <param name="wareType">查询类型 首次/tick/秒</param>
        public void QuotWareRecord(string[] wares, QC_WARE_QUOT_REQ.QC_QUOT_REQ_TYPE wareType)
        {
            // Variable-length request: a ware type and a count, followed by the ware IDs packed at
            // 12 chars each.
            QC_WARE_QUOT_REQ req;
            req.m_Head.m_nFlag = ConstUtil.IPR_PACKET_FLAG;
            req.m_Head.m_nType = 0x0E;
            req.m_nWareType = (ushort)wareType;
            // The count is cast to ushort and sent as the number of IDs in m_pData.
            req.m_nCount = (ushort)wares.Count();

            int wareIdLen = 12;  //商品ID长度
            // The buffer holds exactly 12 chars per ware; with 3 wares it is 36 chars, and ware 2
            // fills positions 24 to 35.
            char[] _waresBytes = new char[wares.Count() * wareIdLen];

            for (int i = 0; i < wares.Count(); i++)
            {
                // Each ID goes through CopyToCharArray with length 12, and exactly 12 chars of the
                // result are copied into its slot.
                char[] _bytes = IPRUtil.CopyToCharArray(wares[i], 0, wareIdLen);
                int _offsize = wareIdLen * i;
                for (int j = 0; j < wareIdLen; j++)
                {
                    _waresBytes[j + _offsize] = _bytes[j];
                }
            }

            req.m_pData = _waresBytes;
            // Unlike the fixed-size requests, m_nLen is set to 0 here and the struct is serialized
            // with StructToByteArray, because the length of m_pData depends on the ware count.
            req.m_Head.m_nLen = 0;
            byte[] datas = IPRUtil.StructToByteArray(req);
            _SynSend(datas);
        }


        /// <summary>
        /// 商品行情请求响应
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private int HandleQuotWareRecord(byte[] data)
        {
            // Type 0x0E carries both answers to QuotWareRecord and unsolicited pushes; this
            // handler tells them apart by packet length.
            try
            {
                // The lock is held while the UI-thread action is handed over, so quote packets on
                // this instance pass through that step one at a time.
                lock (lockObj_)
                {
                    DRAROVEXHelper.RunOnUIThread(() =>
                    {
                        // A packet longer than the header plus one quote counts as a requested
                        // list. With a 16-byte header and 40-byte quotes, 96 bytes is a list and
                        // 56 bytes is a push. Only the list case notifies CoreQuotControl.
                        if (data.Length > (packSize + quotSize))
                        {
                            //行情请求响应
                            AppDataCenter.SharedInstance.HandlerSelectQuotData(data);
                            CoreQuotControl.GetInstance.HandleSelectWaresQuot();
                        }
                        else
                        {
                            //行情推送
                            AppDataCenter.SharedInstance.HandlePushQuotData(data);
                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // Any exception raised here is logged, and the handler still returns 0.
                CCLog.Error("HandleQuotWareRecord.Error ===>>" + ex.ToString());
            }

            return 0;
        }


        /// <summary>
        /// 请求商品,分时
        /// </summary>
        /// <param name="ware"></param>
        /// <param name="period"></param>
        /// <param name="start"></param>
        /// <param name="count"></param>
        public void QuotWareTrend(string ware, short period, uint start, short count)
        {
            // A null or empty ware ID is logged and nothing is sent.
            if (ware == null || ware.Length < 1)
            {
                CCLog.Info("请求k线分时时使用错误的参数:WareID");
                return;
            }
            QC_WARE_TREND_REQ req;
            req.m_Head.m_nFlag = ConstUtil.IPR_PACKET_FLAG;
            // Type 0x0F; the answer goes to HandleQuotWareTrend.
            req.m_Head.m_nType = 0x0F;
            req.m_Head.m_nLen = (ushort)Marshal.SizeOf(typeof(QC_WARE_TREND_REQ));

            int wareIdLen = 12;  //商品ID长度
            // The ware ID is copied into the 12-char field.
            req.m_cWare = IPRUtil.CopyToCharArray(ware, 0, wareIdLen);
            req.m_nPeriod = period;
            req.m_nCount = count;
            req.m_nStart = start;

            byte[] datas = IPRUtil.StructToBytes(req);
            _SynSend(datas);
        }

        /// <summary>
        /// 请求商品分时时的响应
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private int HandleQuotWareTrend(byte[] data)
        {
            // Trend answers and history answers both end in AppDataCenter.HandleQuotWareTrend, on
            // the UI thread.
            DRAROVEXHelper.RunOnUIThread(() =>
            {
                AppDataCenter.SharedInstance.HandleQuotWareTrend(data);
            });
            return 0;
        }
        /// <summary>
        /// 请求商品历史K线
        /// </summary>
        /// <param name="ware"></param>
        /// <param name="period"></param>
        /// <param name="start"></param>
        /// <param name="count"></param>
        public void QuotWareTrendHistory(string ware, short period, uint start, short count)
        {
            // Same null or empty guard as QuotWareTrend; a bad ID only logs a message.
            if (ware == null || ware.Length < 1)
            {
                CCLog.Info("请求行情时使用错误的参数:WareID");
                return;
            }

            CCLog.Info("请求History KLine:ware=" + ware + ";period=" + period + ";start=" + start + ";count=" + count);

            QC_WARE_TREND_REQ req;
            req.m_Head.m_nFlag = ConstUtil.IPR_PACKET_FLAG;
            // Type 0x11; the answer goes to HandleQuotWareTrendHistory.
            req.m_Head.m_nType = 0x11;
            req.m_Head.m_nLen = (ushort)Marshal.SizeOf(typeof(QC_WARE_TREND_REQ));

            int wareIdLen = 12;  //商品ID长度
            req.m_cWare = IPRUtil.CopyToCharArray(ware, 0, wareIdLen);
            req.m_nPeriod = period;
            // The count argument appears only in the log line; the request always asks for 1000
            // bars.
            req.m_nCount = 1000;   //后台默认有上限
            req.m_nStart = start;

            byte[] datas = IPRUtil.StructToBytes(req);
            _SynSend(datas);
        }

        /// <summary>
        /// 通过WebSocket请求商品历史K线
        /// </summary>
        public void _QuotWareTrendHistory(string ware, short period, uint start, short count)
        {
            // Sends the same arguments over WebSocketBase instead of this instance's socket.
            WebSocketBase.GetInstanceManager._QuotWareTrendHistory(ware, period, start, count);
        }
        /// <summary>
        /// Handles type 0x11 exactly like a trend answer.
        /// </summary>
        private int HandleQuotWareTrendHistory(byte[] data)
        {
            DRAROVEXHelper.RunOnUIThread(() =>
            {
                AppDataCenter.SharedInstance.HandleQuotWareTrend(data);
            });
            return 0;
        }

        /// <summary>
        /// 请求商品成交明细
        /// </summary>
        /// <param name="ware"></param>
        /// <param name="direct"></param>
        /// <param name="start"></param>
        /// <param name="count"></param>
        public void SelectWareTick(string ware, short direct, uint start, short count)
        {
            // A null or empty ware ID is logged and nothing is sent.
            if ((ware == null) || (ware.Length < 1))
            {
                CCLog.Info("请求成交明细列表时使用错误的参数:WareID");
                return;
            }
            QC_WARE_TICK_REQ req;
            req.m_Head.m_nFlag = ConstUtil.IPR_PACKET_FLAG;
            // Type 0x40; the answer goes to HandleWareTickRespond.
            req.m_Head.m_nType = 0x40;
            req.m_Head.m_nLen = (ushort)Marshal.SizeOf(typeof(QC_WARE_TICK_REQ));

            int wareIdLen = 12;  //商品ID长度
            req.m_cWare = IPRUtil.CopyToCharArray(ware, 0, wareIdLen);
            // direct is passed through unchanged into m_nDirector.
            req.m_nDirector = direct;
            req.m_nCount = count;
            req.m_nStart = start;

            byte[] datas = IPRUtil.StructToBytes(req);
            _SynSend(datas);
        }

        /// <summary>
        /// 商品成交明细响应
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private int HandleWareTickRespond(byte[] data)
        {
            // Tick data is parsed by AppDataCenter on the UI thread.
            DRAROVEXHelper.RunOnUIThread(() =>
            {
                AppDataCenter.SharedInstance.HandleWareTickData(data);
            });
            return 0;
        }




        /// <summary>
        /// 发送下单请求
        /// </summary>
        /// <param name="order"></param>
        public void DoOrder(TC_ORDER_REQ order)
        {
            // Copies the caller's order fields into a new request and sets the header itself, so
            // the caller's header content is not used.
            TC_ORDER_REQ req;
            req.m_Head.m_nFlag = ConstUtil.IPR_PACKET_FLAG;
            req.m_Head.m_nType = 0x07;
            req.m_Head.m_nLen = (ushort)Marshal.SizeOf(typeof(TC_ORDER_REQ));

            req.m_cWare = order.m_cWare;
            req.m_nDate = order.m_nDate;
            req.m_cOpenOrFlat = order.m_cOpenOrFlat;
            req.m_cBuyOrSal = order.m_cBuyOrSal;
            req.m_nPrice = order.m_nPrice;
            req.m_nQuotity = order.m_nQuotity;
            req.m_nSerialNo = order.m_nSerialNo;
            req.m_nOrderType = order.m_nOrderType;
            req.m_nTime = order.m_nTime;
            req.m_nProfitPrice = order.m_nProfitPrice;
            req.m_nLossPrice = order.m_nLossPrice;
            req.m_nFloatPrice = order.m_nFloatPrice;


            // The trader ID always comes from AppDataCenter, whatever the caller put in
            // order.m_nTraderID; old trader ID is 0.
            req.m_nTraderID = AppDataCenter.SharedInstance.TraderId;
            req.m_nOldTraderID = 0;

            byte[] datas = IPRUtil.StructToBytes(req);
            _SynSend(datas);
        }
        /// <summary>
        /// 下单请求响应
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private int HandleDoOrder(byte[] data)
        {
            // Parsed on the socket thread; m_nRet is logged as a time or an error number.
            TC_ORDER_ANSW answer = (TC_ORDER_ANSW)IPRUtil.BytesToStruct(data, typeof(TC_ORDER_ANSW));
            CCLog.Warn("订单号:" + answer.m_nOrderNo + " 时间或者错误号：" + answer.m_nRet);
            // The order result goes to the UI thread; the money query below is started from the
            // socket thread.
            IPRUtil.DoActionInUIThread(() =>
            {
                CoreOrderControl.GetInstance.HandleDoOrder(answer);
            });
            // After every order answer, success or failure, the trader's money is queried again
            // for the current trader ID, with no callback.
            CoreMoneyControl.GetInstance.SelectMoneyByTraderId(AppDataCenter.SharedInstance.TraderId, null);
            return 0;
        }

        /// <summary>
        /// 查询 商品可买，可卖 数量
        /// </summary>
        /// <param name="wareId"></param>
        /// <param name="price"></param>
        internal void SelectWareQuantity(string wareId, int price)
        {
            // Ware quantity query, type 0x3E; the trader ID comes from AppDataCenter and the price
            // is sent as the given int.
            TC_TRADER_WARE_QUANTITY_QUERY_REQ req;
            req.m_Head.m_nFlag = ConstUtil.IPR_PACKET_FLAG;
            req.m_Head.m_nType = 0x3E;
            req.m_Head.m_nLen = (ushort)Marshal.SizeOf(typeof(TC_TRADER_WARE_QUANTITY_QUERY_REQ));

            int wareIdLen = 12;
            // The ware ID is copied into the 12-char field.
            req.m_cWare = IPRUtil.CopyToCharArray(wareId, 0, wareIdLen);
            req.m_nTraderID = AppDataCenter.SharedInstance.TraderId;
            req.m_nOldTraderID = 0;
            req.m_nPrice = price;
            CCLog.Info("查询商品:" + wareId + " 当前价格:" + price);
            byte[] datas = IPRUtil.StructToBytes(req);
            _SynSend(datas);
        }

        /// <summary>
        /// 查询商品可买，可卖数量 响应
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private int HandleSelectWareQuantity(byte[] data)
        {
            // Parsed on the socket thread and logged with the buy and sell quantities; the
            // controller call runs on the UI thread.
            TC_TRADER_WARE_QUANTITY_QUERY_ANSW answer = (TC_TRADER_WARE_QUANTITY_QUERY_ANSW)IPRUtil.BytesToStruct(data, typeof(TC_TRADER_WARE_QUANTITY_QUERY_ANSW));
            CCLog.Info("商品:" + IPRUtil.StringFromCharArray(answer.m_cWare) + " 可买数量:" + answer.m_nBuyQuantity + " 可卖数量：" + answer.m_nSaleQuantity);

            IPRUtil.DoActionInUIThread(() =>
            {
                CoreQuotControl.GetInstance.HandleSelectCurrentWareQuantity(answer);
            });

            return 0;
        }


        /// <summary>
        /// 查询在线用户数
        /// </summary>
        public void SelectOnlineUsers()
        {
            OM_ONLINE_REQ req;
            req.m_Head.m_nFlag = ConstUtil.IPR_PACKET_FLAG;
            // Decimal 22 is 0x16, the code the dispatcher routes to HandleSelectOnlineUsers.
            req.m_Head.m_nType = 22;
            req.m_Head.m_nLen = (ushort)Marshal.SizeOf(typeof(OM_ONLINE_REQ));

            byte[] datas = IPRUtil.StructToBytes(req);
            _SynSend(datas);

        }

        public int HandleSelectOnlineUsers(byte[] data)
        {
            // The answer is only logged; nothing is parsed.
            CCLog.Info("data...data...data");

            return 0;
        }

        /// <summary>
        /// 处理消息
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public int HandleRecvMessage(byte[] data)
        {
            // The packet is an OM_MESSAGE_REQ header followed by the message text bytes.
            CCLog.Info("HandleRecvMessage...");
            OM_MESSAGE_REQ message = (OM_MESSAGE_REQ)IPRUtil.BytesToStruct(data, typeof(OM_MESSAGE_REQ));
            // The header size comes from the marshalled struct size; the text starts at that
            // offset.
            int headerSize = (ushort)Marshal.SizeOf(typeof(OM_MESSAGE_REQ));//消息头长度

            // msgLen is the number of bytes after the header and is never negative.
            int msgLen = Math.Max(0, data.Length - headerSize);
            byte[] _msgbyte = new byte[msgLen];
            Array.ConstrainedCopy(data, headerSize, _msgbyte, 0, msgLen);
            try
            {
                string _msgString = "";
                // Message types 2 and 3 are decoded with the platform's default encoding; every
                // other type is decoded as UTF-8.
                if (message.m_nMsgType == 2 || message.m_nMsgType == 3)
                {
                    _msgString = System.Text.Encoding.Default.GetString(_msgbyte);
                }
                else
                {
                    _msgString = System.Text.Encoding.UTF8.GetString(_msgbyte);
                }
                // The decoded text and the parsed header are shown on the UI thread.
                DRAROVEXHelper.RunOnUIThread(() =>
                {
                    IPRApp.SharedInstance.ShowPublicMesage(message, _msgString);
                });

            }
            catch (Exception ex)
            {
                // Errors raised while decoding or scheduling are logged and shown as an alert with
                // the exception text.
                PELVONORLog.Info("HandleRecvMessage.....error =>>" + ex.Message);
                DRAROVEXHelper.RunOnUIThread(() =>
                {
                    IPRApp.SharedInstance.ShowAlert(ex.ToString());
                });
            }

            return 0;
        }


        /// <summary>
        /// 发送模拟注册请求
        /// </summary>
        public void SimulateRegister()
        {
            // Type 0x30; the answer goes to HandleSimulateRegister.
            TC_SIMULATE_REGISTER_REQ req;
            req.m_Head.m_nFlag = ConstUtil.IPR_PACKET_FLAG;
            req.m_Head.m_nType = 0x30;
            req.m_Head.m_nLen = (ushort)Marshal.SizeOf(typeof(TC_SIMULATE_REGISTER_REQ));
            // The reserve is 4 chars, all '\0'.
            req.m_cReserve = new char[4];

            byte[] data = IPRUtil.StructToBytes(req);
            _SynSend(data);
        }


        /// <summary>
        /// 响应模拟注册请求
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public int HandleSimulateRegister(byte[] data)
        {
            CCLog.Info("=================== 响应模拟注册 =======================");
            // Parsed as an OM_SIMULATE_REGISTER_ANSW and passed whole to the login controller,
            // which handles success and failure.
            OM_SIMULATE_REGISTER_ANSW answer = (OM_SIMULATE_REGISTER_ANSW)IPRUtil.BytesToStruct(data, typeof(OM_SIMULATE_REGISTER_ANSW));

            CoreLoginControl.SharedLoginControl.HandleSimRegister(answer);
            return 0;
        }
        #endregion


        #region 网络回调对应的处理方法

        /// <summary>
        /// SocketManager处理数据到达执行
        /// </summary>
        /// <param name="data"></param>
        private void socketDataArrivalHandler(byte[] data)
        {
            // Reads HEAD from the start of data and branches on m_nType. Every handler is called
            // on the socket's callback thread; those that touch UI state move to the UI thread
            // themselves.
            HEAD pHead = (HEAD)IPRUtil.BytesToStruct(data, typeof(HEAD));
            // Idle packets are handled before the switch, so they skip the log line below.
            if (pHead.m_nType == ConstUtil.IPR_IDLE)  // HEART BEAT
            {
                HandleHeartBeat(pHead, data);
            }
            else
            {
                CCLog.Info("处理接收包{pHead.m_nType:" + pHead.m_nType + ";length:" + pHead.m_nLen + "}");
                switch (pHead.m_nType)
                {
                    // Both servers answer login with 0x01. The role comes from this instance's
                    // port, and bReConnect picks the relogin handler, after which the flag is
                    // cleared. A port matching neither role leaves the answer unhandled.
                    case 0x01:      // Login Answer
                        {
                            if (SERVER_PORT == PORT_TRADE)
                            {
                                if (bReConnect)
                                {
                                    HandleTradeReLogin(data);
                                    // Cleared only after a relogin answer arrives, so every later
                                    // 0x01 goes to the first-login handler.
                                    bReConnect = false;
                                }
                                else
                                {
                                    HandleTradeLogin(data);
                                }
                            }
                            else if (SERVER_PORT == PORT_QUOT)
                            {
                                if (bReConnect)
                                {
                                    HandleQuotReLogin(data);
                                    // Same reset for the quote role.
                                    bReConnect = false;
                                }
                                else
                                {
                                    HandleQuotLogin(data);
                                }

                            }
                        }

                        break;
                    // Types 0x02 and 0x03 are treated as heartbeats and dropped.
                    case 0x02:
                    case 0x03:
                    case ConstUtil.IPR_IDLE:      // HEART BEAT
                        HandleHeartBeat(pHead, data);
                        break;
                    // Order answer; it also starts a money query.
                    case 0x07:      // Do Order Answer
                        HandleDoOrder(data);
                        break;
                    case 0x08:      //Order Query Answer
                        HandleQueryOrder(data);

                        break;
                    case 0x09:      //Contract Query Answer
                        HandleContractRecord(data);
                        break;

                    // All six codes go to the market initialisation handler.
                    case 0x0A:
                    case 0x0B:
                    case 0x0C:
                    case 0x12:
                    case 0x14:
                    case 0x15:      //QC_INIT_DATA 
                        HandleQuotInitMarket(data);
                        break;
                    // Ware initialisation answer; it also moves login on through
                    // HandleInitMarketDataReq.
                    case 0x0D:      //QC_INIT_WARE 
                        HandleQuotInitWare(data);
                        break;
                    // Carries both quote list answers and pushes.
                    case 0x0E:      //商品行情
                        HandleQuotWareRecord(data);
                        break;
                    case 0x0F:      //商品分时请求
                        HandleQuotWareTrend(data);
                        break;
                    case 0x10:      //资金账户查询响应
                        HandleMoneyRecord(data);
                        break;
                    case 0x11:      //商品Kline请求
                        HandleQuotWareTrendHistory(data);
                        break;
                    // Public message packet, shown to the user.
                    case 0x13:
                        HandleRecvMessage(data);
                        break;

                    case 0x16:      //在线查询
                        HandleSelectOnlineUsers(data);
                        break;
                    // Quote time heartbeat; it updates CurrentQSTime.
                    case ConstUtil.IPR_QS_TS_IDLE:
                        HandleQsHeartBeat(pHead,data);
                        break;
                    case 0x30:    //模拟注册响应
                        HandleSimulateRegister(data);
                        break;

                    case 0x34:
                        HandleCancelRecord(data);
                        break;

                    case 0x3B:
                        HandlePositionRecord(data);
                        break;

                    case 0x3E:
                        HandleSelectWareQuantity(data);
                        break;

                    case 0x40:

                        HandleWareTickRespond(data);
                        break;
                    case 0x5C:
                        HandlePageQueryOrder(data);

                        break;
                    case 0x5D:
                        HandlePageContractRecord(data);
                        break;
                    // Answer to SendGetQSTime.
                    case 0x66:
                        HandleGetQsTime(pHead,data);
                        break;
                    // Unknown types are logged as a warning and dropped.
                    default:
                        CCLog.Warn("Socket连接返回数据非法");
                        break;
                }
            }

        }
        /// <summary>
        /// socket连接断开时，进行再次连接。
        /// </summary>
        private void socketDisconnectedHandler(int port)
        {
            // Asks the socket to reconnect and then sets bReConnect, which socketConnected and the
            // login dispatch both check.
            CCLog.Warn("socketDisconnectedHandler");
            socketManager.Reconnect();
            bReConnect = true;
        }
        /// <summary>
        /// socket连接通知
        /// </summary>
        /// <param name="isConnected"></param>
        private void socketConnected(bool isConnected)
        {
            // `&` on two bools evaluates both sides and gives the same result as `&&`. Only a
            // successful reconnect triggers relogin; a failed reconnect and first connects go to
            // onConnected.
            if ((bReConnect & isConnected))  //判断是否是自动重连
            {
                if (SERVER_PORT == PORT_TRADE)
                {
                    // The trade relogin uses the user name and password stored in AppDataCenter.
                    TradeReLogin(AppDataCenter.SharedInstance.UserName, AppDataCenter.SharedInstance.PassWord);
                }
                // This is a separate if, not an else, so a port equal to both configured ports
                // would run both relogins.
                if (SERVER_PORT == PORT_QUOT)
                {
                    // The quote relogin uses a fixed account rather than the signed-in user's
                    // credentials.
                    QuotReLogin("hquser", "<QUOT_PASSWORD>");
                }
            }
            else
            {
                // Handles a first connect or a failed reconnect attempt.
                if (onConnected != null)
                {
                    onConnected(isConnected);
                }
            }
        }


        /// <summary>
        /// 断开连接处理
        /// </summary>
        public void TSShutDown()
        {
            // Works on the static trade singleton, whichever instance it is called on.
            CCLog.Info("将要关闭 交易服务 连接");
            try
            {
                if (_sharedTraderRequestManager != null)
                {
                    if (_sharedTraderRequestManager.socketManager != null)
                    {
                        // Shuts down the trade socket if both the singleton and its socket are
                        // present.
                        _sharedTraderRequestManager.socketManager.ShutDownSocket();
                    }
                }
            }
            catch (Exception ex)
            {
                // A shutdown error is only logged.
                CCLog.Warn("断开连接时错误" + ex.ToString());
            }
            finally
            {
                // Cleared in finally, so even after a shutdown error the next
                // SharedTraderRequestManager access builds a new instance and reloads config.
                _sharedTraderRequestManager = null;
            }
        }

        /// <summary>
        /// 断开连接处理
        /// </summary>
        internal void QSShutDown()
        {
            // Mirror of TSShutDown for the static quote singleton, whichever instance it is called
            // on.
            CCLog.Info("将要关闭 行情服务 连接");
            try
            {
                if (_sharedQuotRequestManager != null)
                {
                    if (_sharedQuotRequestManager.socketManager != null)
                    {
                        _sharedQuotRequestManager.socketManager.ShutDownSocket();
                    }
                }
            }
            catch (Exception ex)
            {
                CCLog.Warn("断开连接时错误" + ex.ToString());
            }
            finally
            {
                // Cleared in finally, so the next SharedQuotRequestManager access builds a new
                // instance and reloads config.
                _sharedQuotRequestManager = null;
            }
        }

        #endregion
    }
}
