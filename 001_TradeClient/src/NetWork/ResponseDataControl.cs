/*
 * Sends every request as one framed HTTP body and returns each reply's JSON text. A send builds an
 * IPRHttpStruct object, serializes it to JSON and encodes it as UTF-8. GetHeader then prefixes an
 * 8-byte header holding the package flag, the request type and the total frame length.
 * IPRUtil.HttpFormBody turns the frame into the body posted to IPRConfig.HTTP_SERVER_URL. The
 * reply comes back through httpManager's OnSuccess, is checked against the same header format,
 * inflated with zlib and decoded as UTF-8. Failures go to the login and update windows held by
 * AppDataCenter.
 */
using System;
using System.IO;
using System.Windows;
using zlib;
using Newtonsoft.Json;
using TradeClient.DataCenter;
using TradeClient.Model;
using TradeClient.Utils;
using System.Linq;
using System.Text;

namespace TradeClient.NetWork
{
    /// <summary>
    /// Builds, frames and sends every HTTP request and unpacks the reply; replies reach callers
    /// only through resultData, which the caller must set before sending.
    /// </summary>
    public class ResponseDataControl
    {

        /// <summary>
        /// Frame header size in bytes: SendPackage adds it to the length and HandleRequestResult
        /// drops it from the reply.
        /// </summary>
        private const int HEAD_LENGTH = 8;


        //结果信息Handler
        public ResultDataHandler resultData;


        //HTTP管理类 (发送无联接，上下文保持状态信息的数据请求)
        PELVONORHttpManager httpManager;

        //http请求GoSessionid ，用于关联多次请求
        string gosessionid;

        /// <summary>
        /// Backing field for SharedRequestManager; it is null until that property is first read.
        /// </summary>
        private static ResponseDataControl _sharedRequestManager = null;

        public ResponseDataControl()
        {
            if (this.httpManager == null)
            {
                // A manager of its own: PELVONORHttpManager aborts the request in flight when the next one starts,
                // so these requests and the controllers' (getHttpManager()) do not cancel each other.
                this.httpManager = new PELVONORHttpManager();
            }
        }

        /// <summary>
        /// Creates the instance on the first read and returns that same object on every later read.
        /// </summary>
        public static ResponseDataControl SharedRequestManager
        {
            get
            {
                if (_sharedRequestManager == null)
                {
                    _sharedRequestManager = new ResponseDataControl();
                }
                // resultData is left as it is, so taking the instance (as each new DBServiceControl
                // does) never drops the handler of a request still in flight; each sender assigns
                // its own handler before sending.
                return _sharedRequestManager;
            }
        }

        /// <summary>
        /// Clears the reply handler. HandleRequestResult calls resultData directly, so a new
        /// handler has to be assigned before the next send whose reply should be read.
        /// </summary>
        public void CleanStatus()
        {
            resultData = null;
        }

        #region 压缩解压缩

        /// <summary>
        /// Inflates zlib data: the compressed bytes are written into a ZOutputStream built without
        /// a compression level, which decompresses them into output.
        /// </summary>
        public static byte[] Decompress(byte[] bytes)
        {
            byte[] inflated;
            try
            {
                using (MemoryStream destream = new MemoryStream(bytes))
                {
                    MemoryStream output = new MemoryStream();
                    ZOutputStream outZStream = new ZOutputStream(output);
                    CopyStream(destream, outZStream);
                    // Closing finishes the inflation, so the final bytes reach output before they
                    // are read.
                    outZStream.Close();
                    output.Close();
                    // MemoryStream.ToArray still returns the contents after Close, so reading here
                    // after closing is valid.
                    inflated = output.ToArray();


                }

            }
            catch (Exception ex)
            {
                throw;
            }

            return inflated;
        }
        /// <summary>
        /// Copies in 2000-byte chunks until Read returns 0, then flushes; a 4500-byte input is
        /// written as 2000, 2000 and 500 bytes.
        /// </summary>
        public static void CopyStream(Stream input, Stream output)
        {
            byte[] buffer = new byte[2000];
            int len;
            while ((len = input.Read(buffer, 0, 2000)) > 0)
            {
                output.Write(buffer, 0, len);
            }
            output.Flush();
        }
        #endregion

        /// <summary>
        /// Returns a new array holding first and then second; an 8-byte header and a 120-byte body
        /// give 128 bytes.
        /// </summary>
        public byte[] Combine(byte[] first, byte[] second)
        {
            byte[] ret = new byte[first.Length + second.Length];
            Buffer.BlockCopy(first, 0, ret, 0, first.Length);
            Buffer.BlockCopy(second, 0, ret, first.Length, second.Length);
            return ret;
        }

        /// <summary>
        /// packageLength is the size of the whole frame, header included, as SendPackage computes
        /// it; res is fixed at 0.
        /// </summary>
        public byte[] GetHeader(byte type, UInt32 packageLength)
        {
            IPRHttpStruct.HEAD head = new IPRHttpStruct.HEAD();
            head.flag = ConstUtil.PACKAGE_FLAG;
            head.Type = type;
            head.Length = packageLength;
            head.res = 0;
            return IPRUtil.StructToBytes(head);

        }

        //发送
        public void SendPackage(object obj, byte type)
        {
            Console.WriteLine("-----json---------" + JsonConvert.SerializeObject(obj));
            // The JSON is encoded as UTF-8, where a Chinese character takes three bytes, so the
            // frame length must come from the byte array, not from the string length.
            byte[] bodyContent = System.Text.Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(obj).ToCharArray());
            // Header plus body: a 100-byte JSON body gives a length of 108 in the header.
            UInt32 packageLength = (UInt32)bodyContent.Count() + HEAD_LENGTH;
            byte[] headByte = GetHeader(type, packageLength);
            byte[] requestByte = Combine(headByte, bodyContent);
            SendHttpRequest(requestByte);

        }

        /// <summary>
        /// 发送http请求
        /// </summary>
        /// <returns>The http request.</returns>
        /// <param name="bodyContent">Body content.</param>
        private void SendHttpRequest(byte[] bodyContent)
        {
            // Each handler is removed here and added again after the send, so it stays attached
            // once however many requests go through this instance. Without the removal, every send
            // would add another subscription and one reply would be handled several times.
            httpManager.OnSuccess -= OnRequestSuccess;
            httpManager.OnFailed -= OnRequestFailed;
            httpManager.OnFailedWithSender -= OnFailedWithSender;

            // HttpFormBody turns the binary frame into the string body that startHttpRequest
            // posts.
            String newbody = IPRUtil.HttpFormBody(bodyContent);
            httpManager.startHttpRequest(IPRConfig.HTTP_SERVER_URL, newbody);

            httpManager.OnSuccess += OnRequestSuccess;
            httpManager.OnFailed += OnRequestFailed;
            httpManager.OnFailedWithSender += OnFailedWithSender;
        }

        /// <summary>
        /// 登录
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <param name="systemType"></param>
        /// <param name="type"></param>
        public void Login(string username, string password, int systemType, byte type)
        {
            // The password sent is the ToMD5Encrypt16 result encrypted to Base64 by
            // PELVONORCipher.INBAES. UpdateTraderPassword and ShareWareToTrader apply the same
            // transform to their passwords.
            password = PELVONORCipher.INBAES.EncryptToBase64String(password.ToMD5Encrypt16());
            IPRHttpStruct.RequestLogin httpData = new IPRHttpStruct.RequestLogin();
            httpData.UserName = username;
            httpData.Passwd = password;
            httpData.System_type = systemType;
            SendPackage(httpData, type);
        }

        /// <summary>
        /// 修改交易员密码
        /// </summary>
        /// <param name="newpwd"></param>
        /// <param name="oldpwd"></param>
        /// <param name="optype"></param>
        /// <param name="type"></param>
        public void UpdateTraderPassword(long traderId, string nickname, string newpwd, string oldpwd, int optype, byte type)
        {
            // A null or empty password skips the hashing and encryption and goes into the request
            // unchanged; each of the two passwords is handled on its own.
            if (!string.IsNullOrEmpty(newpwd))
            {
                newpwd = PELVONORCipher.INBAES.EncryptToBase64String(newpwd.ToMD5Encrypt16());
            }
            if (!string.IsNullOrEmpty(oldpwd))
            {
                oldpwd = PELVONORCipher.INBAES.EncryptToBase64String(oldpwd.ToMD5Encrypt16());
            }

            IPRHttpStruct.HTTP_MODIFY_PWD httpData = new IPRHttpStruct.HTTP_MODIFY_PWD();
            httpData.Nickname = nickname;
            httpData.Nickpwd = newpwd;
            httpData.Oldpwd = oldpwd;
            // This method always sends the firm ID as 0.
            httpData.Firmid = 0;
            httpData.OptType = optype;
            httpData.Traderid = traderId;
            SendPackage(httpData, type);
        }

        /// <summary>
        /// 所有无参请求
        /// </summary>
        /// <param name="type"></param>
        public void AllHttpReqNoArgs(byte type)
        {
            // Requests that carry no arguments all send a RequestMenu with Choosed set to true;
            // only the type byte in the header tells them apart.
            IPRHttpStruct.RequestMenu httpData = new IPRHttpStruct.RequestMenu();
            httpData.Choosed = true;
            SendPackage(httpData, type);
        }

        /// <summary>
        /// 指定商品分配提示
        /// </summary>
        /// <param name="ware"></param>
        /// <param name="type"></param>
        public void ShareWareToTrader(OnlineBuyInitWare ware, byte type)
        {
            IPRHttpStruct.Trader_Ware httpData = new IPRHttpStruct.Trader_Ware();
            httpData.Id = ware.Id;
            httpData.Activityid = ware.Activityid;
            httpData.Traderid = ware.Traderid;
            httpData.Ware_id = ware.Ware_id;
            httpData.Warenum = ware.Warenum;
            httpData.Base = ware.Base;
            httpData.Donate = ware.Donate;
            httpData.Initdate = ware.Initdate;
            httpData.Lockcount = ware.Lockcount;
            httpData.Locked = ware.Locked;
            httpData.Issueprice = ware.Issueprice;
            httpData.Cont_type = ware.Cont_type;

            // A null or empty Nickpwd is sent as an empty string instead of being hashed.
            if (!string.IsNullOrEmpty(ware.Nickpwd))
            {
                httpData.Nickpwd = PELVONORCipher.INBAES.EncryptToBase64String(ware.Nickpwd.ToMD5Encrypt16());
            }
            else
            {
                httpData.Nickpwd = "";
            }
            SendPackage(httpData, type);
        }

        /// <summary>
        /// 查询历史邀约/转让发行项
        /// </summary>
        /// <param name="traderId"></param>
        /// <param name="beginTime"></param>
        /// <param name="endTime"></param>
        /// <param name="pageIndex"></param>
        /// <param name="pageSize"></param>
        /// <param name="type"></param>
        public void SelectHistoryOnlineBuyInitWare(long traderId, uint beginTime, uint endTime, int pageIndex, int pageSize, byte type)
        {
            // The trader, time range and paging values are copied as given; no date conversion
            // happens here.
            IPRHttpStruct.WareAssign httpData = new IPRHttpStruct.WareAssign();
            httpData.Deal_num = traderId;
            httpData.BeginTime = beginTime;
            httpData.EndTime = endTime;
            httpData.PageIndex = pageIndex;
            httpData.PageSize = pageSize;
            SendPackage(httpData, type);
        }

        /// <summary>
        /// 从服务器端查询 邀约&转让数据
        /// </summary>
        /// state：0 已分配的数据  1未分配的数据
        public void SelectIssueList(int state, byte type)
        {
            // Only State is filled in; the other fields of the query keep their default values.
            IPRHttpStruct.IssueQueryStruct httpData = new IPRHttpStruct.IssueQueryStruct();
            httpData.State = state;
            SendPackage(httpData, type);
        }

        /// <summary>
        /// 从服务器端查询邀约转让
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="type"></param>
        public void SelectIssueOrPriorApply(ChartCondition condition, byte type)
        {
            IPRHttpStruct.IssueQueryStruct httpData = new IPRHttpStruct.IssueQueryStruct();
            httpData.Deal_num = condition.Deal_num;
            httpData.State = condition.Status;
            httpData.PageIndex = condition.PageIndex;
            httpData.PageSize = condition.PageSize;
            // Begin and End come from ChartCondition, which strips the dashes from BeginTime and
            // EndTime and parses the digits as a uint. Either gives 0 when its text is null or
            // empty.
            httpData.BeginTime = condition.Begin;
            httpData.EndTime = condition.End;
            SendPackage(httpData, type);
        }

        /// <summary>
        /// 查询系统版本
        /// </summary>
        /// <param name="version"></param>
        /// <param name="currentFirmId"></param>
        /// <param name="type"></param>
        public void CheckSystemVersion(string version, long currentFirmId, byte type) {
            IPRHttpStruct.CheckVersion httpData = new IPRHttpStruct.CheckVersion();
            httpData.OtaVer = version;
            httpData.Firmid = currentFirmId;
            SendPackage(httpData, type);
        }

        /// <summary>
        /// 提货查询
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="type"></param>
        public void SelectWarePickup(ChartCondition condition, byte type)
        {
            // Sends only the trader and paging fields; any dates in the condition are not sent.
            IPRHttpStruct.IssueQueryStruct httpData = new IPRHttpStruct.IssueQueryStruct();
            httpData.Deal_num = condition.Deal_num;
            httpData.PageIndex = condition.PageIndex;
            httpData.PageSize = condition.PageSize;

            SendPackage(httpData, type);
        }

        /// <summary>
        /// 用户提货请求(选择了商品 选择了提取方式：资金结算，实物提货)
        /// </summary>
        /// <param name="pick"></param>
        /// <param name="type"></param>
        public void WarePickupApp(WarePickup pick, byte type)
        {
            IPRHttpStruct.Ware_pickup httpData = new IPRHttpStruct.Ware_pickup();
            httpData.Contactid = pick.Contactid;   //联系人ID
            httpData.Traderid = pick.Traderid;     //交易员id
            httpData.Ware_id = pick.Ware_id;      //商品ID
            httpData.Method = pick.Method;        //提取方式
            httpData.Pack_id = pick.Pack_id;      //包装ID
            httpData.Houseid = pick.Houseid;   //仓库ID
            httpData.Quantity = pick.Quantity;    //数量

            SendPackage(httpData, type);
        }

        /// <summary>
        /// 联系人信息增加
        /// </summary>
        /// <param name="contract"></param>
        /// <param name="type"></param>
        public void AddPackTraderContact(WarePickup contract, byte type)
        {
            IPRHttpStruct.TraderContract httpData = new IPRHttpStruct.TraderContract();
            httpData.Traderid = contract.Traderid;
            httpData.Username = contract.Username;
            httpData.Address = contract.Address;
            httpData.Remark = contract.Remark;
            httpData.Phone = contract.Phone;

            SendPackage(httpData, type);
        }

        /// <summary>
        /// 从服务器端查询包装信息
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="type"></param>
        public void SelectPackageList(ChartCondition condition, byte type){
            // Only paging is sent; the trader and dates in the condition play no part.
            IPRHttpStruct.IssueQueryStruct httpData = new IPRHttpStruct.IssueQueryStruct();
            httpData.PageIndex = condition.PageIndex;
            httpData.PageSize = condition.PageSize;
            SendPackage(httpData, type);
        }

        /// <summary>
        /// 从服务器端查询仓库信息
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="type"></param>
        public void SelectHouseList(ChartCondition condition, byte type){
            IPRHttpStruct.IssueQueryStruct httpData = new IPRHttpStruct.IssueQueryStruct();
            httpData.PageIndex = condition.PageIndex;
            httpData.PageSize = condition.PageSize;
            SendPackage(httpData, type);
        }

        /// <summary>
        /// 用户报表汇总
        /// </summary>
        /// <param name="type"></param>
        public void SelectUserChartSum(ChartCondition condition, byte type){
            // Sends the trader and date range without paging.
            IPRHttpStruct.IssueQueryStruct httpData = new IPRHttpStruct.IssueQueryStruct();
            httpData.Deal_num = condition.Deal_num;
            httpData.BeginTime = condition.Begin;
            httpData.EndTime = condition.End;
            SendPackage(httpData,type);
        }

        /// <summary>
        /// Only the raw reply bytes are passed on for parsing.
        /// </summary>
        private void OnRequestSuccess(string resultData, byte[] temp)
        {
            HandleRequestResult(temp);
        }

        /// <summary>
        /// The failure text reaches the user only when AppDataCenter holds a login window;
        /// otherwise it is only written to the console.
        /// </summary>
        private void OnRequestFailed(string resultData)
        {
            Console.WriteLine("===请求失败,请重新请求!!!!!!===失败时获取到发送时的头信息resultData===" + resultData);
            if (AppDataCenter.SharedInstance.IPRLoginWindow != null) {
                AppDataCenter.SharedInstance.IPRLoginWindow.NetError(resultData);
            }
                

        }

        /// <summary>
        /// Both the update window and the login window are told, each only if AppDataCenter
        /// currently holds one.
        /// </summary>
        private void OnFailedWithSender(string result, Object sender)
        {
            if (AppDataCenter.SharedInstance.CheckUpdateWindow != null) {                
                AppDataCenter.SharedInstance.CheckUpdateWindow.HandlerServerErrorException();
            }

            if (AppDataCenter.SharedInstance.IPRLoginWindow != null)
            {
                AppDataCenter.SharedInstance.IPRLoginWindow.NetError("网络异常");
            }
        }

        /// <summary>
        /// 解析返回报文
        /// </summary>
        /// <param name="data"></param>
        private void HandleRequestResult(byte[] data)
        {
            // The first bytes of the reply are read as a HEAD. The body is used only when the flag
            // matches and the header length equals the received byte count, so a 208-byte reply
            // must declare 208 and yields a 200-byte compressed body.
            IPRHttpStruct.HEAD responseHead = (IPRHttpStruct.HEAD)IPRUtil.BytesToStruct(data, typeof(IPRHttpStruct.HEAD));
            if (responseHead.flag == ConstUtil.PACKAGE_FLAG && data.Count() == responseHead.Length)
            {
                // Copies everything after the 8 header bytes into the body array.
                byte[] contentByte = new byte[data.Count() - HEAD_LENGTH];
                for (int i = HEAD_LENGTH; i < data.Count(); i++)
                {
                    contentByte[i - HEAD_LENGTH] = data[i];
                }
                String content = System.Text.Encoding.UTF8.GetString(Decompress(contentByte));
                // The handler receives the JSON text together with the type byte from the reply
                // header, not the type of any request.
                resultData(content, responseHead.Type);
            }
            else
            {
                // A reply that fails either check is dropped and resultData is not called, so the
                // caller gets no answer for that request.
                Console.WriteLine("===responseDataControl====数据接收有误，不予处理！");
            }

        }

    }
}
