/*
 * A single shared HTTP client that sends one request at a time through HttpWebRequest's
 * asynchronous calls and reports the outcome through events. startHttpRequest first runs
 * cleanHttp, which aborts any request still in flight and detaches every handler. It then stores
 * the URL and body and starts a thread that runs Run and DoHttpWebRequest. A non-null body makes
 * the request a POST, whose body GetRequestStream writes before the response is requested; a null
 * body makes it a GET. ResponseCallback reads the reply, unzips it when it is gzip, and raises
 * Success, Failed or OnCanceled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows;
using System.IO;
using System.Net;
using TradeClient.Utils;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Windows.Threading;
using PELVONOR;

namespace TradeClient.NetWork
{
    /// <summary>
    /// getHttpManager hands every caller the same instance, so all callers share one set of fields,
    /// one request in flight and one set of handlers; starting a request drops the previous
    /// caller's handlers and aborts its request.
    /// </summary>
    public class PELVONORHttpManager
    {
        public delegate void OnCanceledEventHandle(string message);
        public delegate void OnFailedEventHandle(string error);
        public delegate void OnFailedEventHandleWithSender(string error, object sender);
        /// <summary>
        /// The byte array carries the reply body: the decompressed bytes for a gzip reply,
        /// otherwise the raw bytes as received.
        /// </summary>
        public delegate void OnSuccessEventHandle(string result, byte[] temp);
        /// <summary>
        /// The sender passed in is always this manager, so a handler can reach its data context.
        /// </summary>
        public delegate void OnSuccessEventHandleWithSender(string result, object sender);

        public event OnCanceledEventHandle OnCanceled;
        public event OnFailedEventHandle OnFailed;
        public event OnSuccessEventHandle OnSuccess;
        public event OnFailedEventHandleWithSender OnFailedWithSender;
        public event OnSuccessEventHandleWithSender OnSuccessWithSender;
        /// <summary>
        /// Each start creates a new thread, which only begins the asynchronous calls and then ends;
        /// replies arrive on network callback threads.
        /// </summary>
        private Thread tWork = null;
        /// <summary>
        /// 设置请求方式
        /// </summary>
        public enum RequestType
        {
            Post,
            Get
        }
        //请求路径
        private string _url;
        //请求body参数
        private string _body;
        //header参数
        private Dictionary<string, string> _headers;
        //数据交换
        private volatile object _dataContext;
        /// <summary>
        /// Only setHttp can set this to false, and cleanHttp resets it to true; in ResponseCallback
        /// both values give the same result, an empty string plus the raw bytes.
        /// </summary>
        private bool _verify;

        /// <summary>
        /// The request currently in flight, which cleanHttp aborts; DoHttpWebRequest replaces it
        /// with each new request.
        /// </summary>
        private HttpWebRequest httpWeb_;
        //请求处理类
        private static PELVONORHttpManager request_ = null;
        public HttpWebRequest HttpWeb_
        {
            get { return httpWeb_; }
            set { httpWeb_ = value; }
        }

        /// <summary>
        /// When set, it is sent as the gosessionid header on every request; cleanHttp leaves it
        /// unchanged, so it carries over to later requests.
        /// </summary>
        private String gosessionid;
        public String Gosessionid
        {
            get { return gosessionid; }
            set { gosessionid = value; }
        }
        /// <summary>
        /// 获取单例
        /// </summary>
        /// <returns></returns>
        public static PELVONORHttpManager getHttpManager()
        {
            // The instance is created on the first call and reused after that.
            if (null == request_)
            {
                request_ = new PELVONORHttpManager();
                return request_;
            }
            return request_;
        }
        /// <summary>
        /// 需要手动调用Run()
        /// </summary>
        /// <param name="url"></param>
        /// <param name="body"></param>
        /// <param name="verify"></param>
        public void setHttp(string url, string body = null, bool verify = true)
        {
            // Unlike startHttpRequest, this keeps the attached handlers and does not abort a
            // request in flight; the request only starts when Run is called.
            this._url = url;
            this._body = body;
            this._verify = verify;
        }
        /// <summary>
        /// 开启线程
        /// </summary>
        /// <param name="url"></param>
        /// <param name="body"></param>
        /// <param name="verify"></param>
        public void startHttpRequest(string url, string body = null, bool verify = true)
        {
            // cleanHttp detaches every handler and resets headers, verify and the data context, so
            // anything attached or set before this call is lost.
            cleanHttp();

            this._url = url;
            this._body = body;
            // The thread only builds the request and begins the asynchronous calls.
            tWork = new Thread(Work);
            tWork.Start();
        }

        /// <summary>
        /// 开启线程
        /// </summary>
        /// <param name="url"></param>
        /// <param name="body"></param>
        public void startHttpRequest(string url, string body)
        {

            // Resets the same state as the other overload.
            cleanHttp();
          
         
           this._url = url;
            this._body = body;
            tWork = new Thread(Work);
            tWork.Start();
        }
        /// <summary>
        /// 线程任务
        /// </summary>
        private void Work()
        {
            Run();
        }
        /// <summary>
        /// Http成功回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WorkOverSucess(object sender, EventArgs e)
        {
            OnSuccess((string)sender,null);
        }
        /// <summary>
        /// Http失败回调
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WorkOverFailed(object sender, EventArgs e)
        {
            OnFailed((string)sender);
        }
        /// <summary>
        /// 处理任务
        /// </summary>
        public void Run()
        {
             // Returns as soon as the asynchronous call has begun; the result comes later through
             // the events, on other threads.
             DoHttpWebRequest(_url, GetRequestStream);
        }
        /// <summary>
        /// 设置 header参数
        /// </summary>
        /// <param name="headers"></param>
        public void setHeader(Dictionary<string, string> headers)
        {
            // CreateHttp copies each pair onto the request; cleanHttp sets this back to null.
            this._headers = headers;
        }

        /// <summary>
        /// 在处理过程中 交换数据到 监听类中
        /// </summary>
        public void setDataContext(object o)
        {
            this._dataContext = o;
        }
        /// <summary>
        /// 在处理过程中 获取监听类中des对象
        /// </summary>
        public object getDataContext()
        {
            return this._dataContext;
        }

 
        /// <summary>
        /// 返回成功
        /// </summary>
        /// <param name="result"></param>
        private void Success(string result, byte[] data)
        {
            // OnSuccess is marshalled synchronously to the UI thread and read there, so handlers
            // that the UI thread attaches right after startHttpRequest get even a fast reply.
            // OnSuccessWithSender and both failure events run on the network callback thread, so
            // their handlers must dispatch UI work themselves.
            Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
            {
                if (this.OnSuccess != null)
                {
                    this.OnSuccess(result, data);
                }
            }));
            if (this.OnSuccessWithSender != null)
            {

                this.OnSuccessWithSender(result, this);
            }
        }

       

      

        /// <summary>
        /// Runs on the caller's thread; CreateHttp calls it from the worker thread when the URL
        /// cannot be turned into a request.
        /// </summary>
        private void Failed(string error)
        {
            if (this.OnFailed != null)
            {
                this.OnFailed(error);
            }

            if (this.OnFailedWithSender != null)
            {
                this.OnFailedWithSender(error, this);
            }
        }


        private void ResponseCallback(IAsyncResult async)
        {
            // AsyncState is the request that was passed to BeginGetResponse.
            HttpWebRequest request = (HttpWebRequest)async.AsyncState;
            WebResponse response = null;
            try
            {
                response = request.EndGetResponse(async);


                Stream stream = response.GetResponseStream();

                using (stream)
                using (StreamReader reader = new StreamReader(stream))
                {

                    String encoding = response.Headers["Content-Encoding"];
                    // WebResponse reports -1 when the reply has no Content-Length, and ReadByByte
                    // then reads until the stream ends.
                    Int64 contentLen = response.ContentLength;

                    // Only whether the header is present is logged, not its value.
                    CCLog.Info(" Gosessionid present in response: " + (response.Headers["Gosessionid"] != null));

                    //判断是否压缩
                    if (!String.IsNullOrEmpty(encoding) && encoding.Equals("gzip"))
                    {
                        MemoryStream buffer = new MemoryStream(1024);
                        //读取 byte
                        ReadByByte(stream, contentLen, buffer);

                        byte[] dataList = buffer.ToArray();
                       
                        // Unzip.gunzip takes signed bytes. The cast keeps the bit pattern, so 0x8B
                        // (139) becomes -117, and the cast back below turns it into 139 again.
                        sbyte[] dataListIn = new sbyte[dataList.Length];
                        for (int i = 0; i < dataListIn.Length; i++)
                        {
                             dataListIn[i] = (sbyte)dataList[i];
                        }
                       


                        sbyte[] resultData = Unzip.gunzip(dataListIn);

                        byte[] resultDataBy = new byte[resultData.Length];
                        for (int j = 0; j < resultDataBy.Length; j++)
                        {
                            resultDataBy[j] = (byte) resultData[j];
                        }
                        
                      
                        
                        buffer.Close();
                        
                        //返回解压结果

                        String temp = Encoding.UTF8.GetString(resultDataBy, 0, resultDataBy.Length);

                        Success(temp, resultDataBy);
                    }
                    //判断是否验签
                    else if (_verify)
                    {
                        MemoryStream buffer = new MemoryStream(1024);
                       
                        //读取 byte
                        ReadByByte(stream, contentLen, buffer);



                        byte[] temp = buffer.ToArray();
                        buffer.Close();

              
                        // Non-gzip replies give an empty result string, so handlers have to read
                        // the byte array.
                        Success("", temp);

                    }
                    else
                    {
                        MemoryStream buffer = new MemoryStream(1024);

                        //读取 byte
                        ReadByByte(stream, contentLen, buffer);



                        byte[] temp = buffer.ToArray();
                        buffer.Close();


                        // Same result as the branch above: an empty string plus the raw bytes.
                        Success("", temp);
                    }
                }
            }
            catch (WebException ex)
            {
                // An error status such as 404 or 500 carries its response, which the finally closes.
                response = ex.Response;

                // Abort, called from cleanHttp, ends a pending request with this status, so an
                // aborted request raises OnCanceled rather than Failed.
                if (ex.Status == WebExceptionStatus.RequestCanceled)
                {
                    if (OnCanceled != null)
                    {
                        OnCanceled(Const.NET_CANCELED);
                    }
                }
                else
                {
                    Failed(ex.Message);
                }
            }
            catch (Exception ex)
            {
                // A body cut off while read, corrupt gzip data or a throwing handler is reported
                // as a failure.
                Failed(ex.Message);
            }
            finally
            {

                // Closes both a successful response and the error response taken from the
                // WebException.
                if (response != null)
                {
                    response.Close();
                }
            }
        }


        /// <summary>
        /// 获得请求流
        /// </summary>
        /// <param name="async"></param>
        private void GetRequestStream(IAsyncResult async)
        {
            try
            {
                // AsyncState is the request that DoHttpWebRequest passed to BeginGetRequestStream.
                WebRequest request = (WebRequest)async.AsyncState;
                if (_body != null)
                {
                    //写入请求体
                    Stream requestStream = request.EndGetRequestStream(async);
                    //将请求体写入 到流

             

                    byte[] dataOrigin = Encoding.UTF8.GetBytes(this._body);


                    requestStream.Write(dataOrigin, 0, dataOrigin.Length);

                    requestStream.Close();
                    
                }

                // The response is requested only after the body has been written and its stream
                // closed; reading continues in ResponseCallback.
                request.BeginGetResponse(ResponseCallback, request);
            }
            catch (Exception e)
            {

                PELVONOR.PELVONORLog.Info(e.Message);

                // An abort from cleanHttp is reported through OnCanceled, as in ResponseCallback;
                // any other error while writing the body or starting the response read is reported
                // through Failed.
                WebException webEx = e as WebException;
                if (webEx != null && webEx.Status == WebExceptionStatus.RequestCanceled)
                {
                    if (OnCanceled != null)
                    {
                        OnCanceled(Const.NET_CANCELED);
                    }
                }
                else
                {
                    Failed(e.Message);
                }
            }
        }
        /// <summary>
        ///  组装请求
        /// </summary>
        /// <param name="url"></param>
        /// <param name="getRequestStream"></param>
        private void DoHttpWebRequest(string url, AsyncCallback getRequestStream)
        {
            // Only null selects GET; any other body, even an empty string, gives a POST with a
            // body stream.
            RequestType type = _body != null ? RequestType.Post : RequestType.Get;

            // CreateHttp returns null after raising Failed, and nothing further happens for that
            // request.
            httpWeb_ = CreateHttp(url, type);


            if (httpWeb_ != null)
            {
                if (gosessionid != null)
                {
                    httpWeb_.Headers.Set("gosessionid", gosessionid);
                }

                // A GET has no request stream, so its response is asked for at once.
                if (_body != null)
                {
                    httpWeb_.BeginGetRequestStream(getRequestStream, httpWeb_);
                }
                else
                {
                    httpWeb_.BeginGetResponse(ResponseCallback, httpWeb_);
                }
            }
        }
       
        private string ReadByUtf(StreamReader dir, long len)
        {
            StringBuilder sb = new StringBuilder(1024);

            char[] buffer = new char[512];
            int rccount;
            if (len != -1)
            {

                while (len > 0)
                {
                    rccount = dir.Read(buffer, 0, (int)Math.Min(len, 512));
                    if (rccount == 0)
                    {
                        break;
                    }
                    len -= rccount;
                    sb.Append(buffer, 0, rccount);
                }
            }
            else
            {
                while ((rccount = dir.Read(buffer, 0, 512)) != 0)
                {
                    sb.Append(buffer, 0, rccount);
                }
            }
            return sb.ToString();
        }
        /// <summary>
        /// Copies at most len bytes in blocks of up to 512. For example, len 1300 reads 512, 512
        /// and then 276. If the stream ends early, Read returns 0 and the loop stops with fewer
        /// bytes, without an error.
        /// </summary>
        private void ReadByByte(Stream dis, long len, MemoryStream buffer)
        {
            byte[] b = new byte[512];
            int size;
            if (len != -1)
            {
                while (len > 0)
                {
                    size = dis.Read(b, 0, (int)Math.Min(len, 512));
                    if (size == 0)
                    {
                        break;
                    }
                    len -= size;
                    buffer.Write(b, 0, size);
                }
            }
            else
            {
                // With an unknown length, reading continues until Read returns 0.
                while ((size = dis.Read(b, 0, 512)) != 0)
                {
                    buffer.Write(b, 0, size);


                }
            }
        }

        /// <summary>
        /// 清理工作 清理未完成的连接等等
        /// </summary>
        public void cleanHttp()
        {
            if (this.httpWeb_ != null)
            {
                try
                {
                    // Any exception from Abort is swallowed, so cleanup continues.
                    this.httpWeb_.Abort();
                }
                catch (Exception) { }

                this.httpWeb_ = null;
            }

            // All five events are cleared, so a reply that arrives after this raises nothing that
            // was attached earlier.
            this.OnCanceled = null;
            this.OnFailed = null;
            this.OnSuccess = null;
            this.OnFailedWithSender = null;
            this.OnSuccessWithSender = null;
            // The body and gosessionid are left as they are; startHttpRequest overwrites the body.
            this._verify = true;
            this._url = string.Empty;
            this._headers = null;
            this._dataContext = null;
        }

        /// <summary>
        /// 创建httpWebRequest
        /// </summary>
        /// <param name="url"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private HttpWebRequest CreateHttp(string url, RequestType type = RequestType.Post)
        {
            HttpWebRequest httpWebRequest = null;
            try
            {
                // A malformed URL makes Create throw; that error is reported through Failed and
                // the method returns null.
                httpWebRequest = System.Net.WebRequest.Create(url) as HttpWebRequest;
            }
            catch (Exception e)
            {
                Failed(e.Message);
                return null;
            }
            httpWebRequest.Method = type == RequestType.Get ? "GET" : "POST";
            SetHeaders(httpWebRequest);
            return httpWebRequest;
        }

        /// <summary>
        /// 设置header参数
        /// </summary>
        /// <param name="hc"></param>
        private void SetHeaders(HttpWebRequest hc)
        {
            if (_headers != null)
            {
                foreach (var pair in _headers)
                {
                    hc.Headers[pair.Key] = pair.Value;
                }
            }
            // GET requests are labelled application/octet-stream and every other method
            // form-urlencoded, after any headers copied from _headers.
            hc.ContentType = hc.Method == "GET"
                ? "application/octet-stream"
                : "application/x-www-form-urlencoded";
        }

    

       

    }
}
