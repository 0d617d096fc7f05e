/*
 * Builds multipart/form-data POST bodies from form fields and files and sends them with
 * HttpWebRequest. Each field becomes a StringMimePart and each file a StreamMimePart.
 * GenerateHeaderFooterData first runs on every part to build its header bytes and the total
 * ContentLength. Then each part's header, data and a CRLF are written, followed by the closing
 * boundary. The static Upload overloads send many files and rethrow on failure. The static
 * UploadFile sends one file and returns the exception instead, and the instance UploadFile turns
 * that into a failure string or the Base64 response body, which it also passes to OnSuccessed;
 * UploadFileOnThread runs it on a new thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;

namespace TradeClient.Utils.UploadHelper
{

    /// <summary>
    /// HTTP文件上传协助类
    /// </summary>
    public class HttpUploadHelper
    {
        // 上传完成通知
        public delegate void OnSuccessEventHandle(string result, byte[] temp);
        /// <summary>
        /// Raised only by the instance UploadFile after a response is read, with the Base64 body
        /// and null as the second argument.
        /// </summary>
        public event OnSuccessEventHandle OnSuccessed;

        private static HttpUploadHelper instance = null;

        private HttpUploadHelper()
         {}

        /// <summary>
        /// The instance is created on the first call and returned on every later one, so all
        /// callers share it and its OnSuccessed handlers.
        /// </summary>
        public static HttpUploadHelper getHttpUploadHelper()
        {
            //如果该类的实例对象不存在,就创建它的实例对象
            if (instance == null)
            {
                instance = new HttpUploadHelper();
                return instance;
            }
            else
            {
                //返回已经创建的对象的引用
                return instance;
            }
        }

        /// <summary>
        /// 上传文件   注意：url对象和path对象的区别，url对象是这个页面的url.path是上传文件在本机上的文件路径
        /// </summary>
        /// <param name="url"></param>
        /// <param name="files"></param>
        /// <param name="form"></param>
        public static string Upload(string url, UploadFile[] files, NameValueCollection form)
        {

             // The response body is read whole as text, and errors from Upload propagate to the
             // caller.
             using (Stream stream = Upload((HttpWebRequest)HttpWebRequest.Create(url), files, form).GetResponseStream())
             {
                 using (StreamReader reader = new StreamReader(stream))
                 {
                     return reader.ReadToEnd();
                 }
             }
        }

        public static HttpWebResponse Upload(HttpWebRequest req, UploadFile[] files, NameValueCollection form)
        {
            List<MimePart> parts = new List<MimePart>();

            try
            {
                // Each key becomes one text part; the NameValueCollection indexer joins several
                // values for one key with commas.
                foreach (string key in form.AllKeys)
                {
                    StringMimePart part = new StringMimePart();
                    part.Headers["Content-Disposition"] = "form-data; name=\"" + key + "\"";
                    part.StringData = form[key];
                    parts.Add(part);
                }

                // The counter advances only for unnamed files: with three files where the second
                // is named "doc", the names are "file0", "doc", "file1".
                int fileIndex = 0;
                foreach (UploadFile file in files)
                {
                    StreamMimePart part = new StreamMimePart();
                    if (string.IsNullOrEmpty(file.FieldName))
                    {
                        // This writes the generated name back into the caller's UploadFile.
                        file.FieldName = "file" + (fileIndex++);
                    }

                    part.Headers["Content-Disposition"] = "form-data; name=\"" + file.FieldName + "\"; filename=\"" + file.FileName + "\"";
                    part.Headers["Content-Type"] = file.ContentType;
                    // The part takes the file stream, which is disposed once written or in the
                    // catch below.
                    part.SetStream(file.Data);
                    parts.Add(part);
                }

                // The boundary is the current tick count in hex after ten dashes, and it must not
                // occur inside any part's content.
                string boundary = "----------" + DateTime.Now.Ticks.ToString("x");
                req.ContentType = "multipart/form-data; boundary=" + boundary;
                req.Method = "POST";
                long length = 0;
                byte[] postfix = Encoding.UTF8.GetBytes("--" + boundary + "--\r\n");

                foreach (MimePart part in parts)
                {
                    // This must run before the write loop because it fills Header. Each call
                    // returns header, data and 2 CRLF bytes, so Data must support Length.
                    length += part.GenerateHeaderFooterData(boundary);
                }

                // Example: a field part with a 60-byte header and 5-byte value counts 67, and a
                // file part with a 120-byte header and 1000 bytes counts 1122. The body is
                // therefore 1189 bytes plus the postfix.
                req.ContentLength = length + postfix.Length;

                byte[] buffer = new byte[8192];
                byte[] crlf = Encoding.UTF8.GetBytes("\r\n");

                using (Stream stream = req.GetRequestStream())
                {

                    foreach (MimePart part in parts)
                    {
                        stream.Write(part.Header, 0, part.Header.Length);
                        int size;
                        while ((size = part.Data.Read(buffer, 0, buffer.Length)) > 0)
                            stream.Write(buffer, 0, size);
                        // Each part's stream is disposed as soon as its bytes are written.
                        part.Data.Dispose();
                        stream.Write(crlf, 0, crlf.Length);
                    }

                    stream.Write(postfix, 0, postfix.Length);
                }
                return (HttpWebResponse)req.GetResponse();
             }
            catch
            {
                // On any failure every part's stream is disposed, including ones already written,
                // and the original exception is rethrown.
                foreach (MimePart part in parts)
                {
                    if (part.Data != null)
                        part.Data.Dispose();
                }
                throw;
            }
        }

        /// <summary>
        /// 异步-另起服务器线程上传文件
        /// </summary>
        /// <param name="url"></param>
        /// <param name="file"></param>
        /// <param name="form"></param>
        public string UploadFileOnThread(string url, UploadFile file, NameValueCollection form)
        {
            // All existing handlers are cleared before the thread starts, so only handlers
            // attached after this line can be raised.
            OnSuccessed = null;

            System.Threading.Thread thread = new System.Threading.Thread(() => Work(url, file, form));
            thread.Start();
            // The method returns at once, and the upload result reaches the caller only through
            // OnSuccessed.
            return "";
        }

        private void Work(string url, UploadFile file, NameValueCollection form)
        {
            try
            {
                this.UploadFile(url, file, form);
            }
            catch (Exception e)
            {
                // Errors are logged and the thread ends without raising OnSuccessed.
                PELVONOR.PELVONORLog.Error(e.ToString());
            }
        }

        /// <summary>
        /// 上传文件
        /// </summary>
        /// <param name="url"></param>
        /// <param name="file"></param>
        /// <param name="form"></param>
        public string UploadFile(string url, UploadFile file, NameValueCollection form)
        {
            // The static overload returns either the response or the caught exception, so the
            // result is branched on its type.
            object result = UploadFile((HttpWebRequest)HttpWebRequest.Create(url), file, form);
            if (result is Exception)
            {
                return "失败：" + (result as Exception).Message;
            }
            else if (result is HttpWebResponse)
            {
                HttpWebResponse response = result as HttpWebResponse;
                byte[] respBytes = new byte[0];
                using (Stream stream = response.GetResponseStream())
                {
                    byte[] buffer = new byte[1024];
                    while (true)
                    {
                        int bytes = stream.Read(buffer, 0, 1024);
                        if (bytes <= 0) break;

                        // The array grows by copying on each chunk: 2500 bytes read as 1024, 1024
                        // and 452 give arrays of 1024, 2048 and 2500.
                        byte[] combined = new byte[respBytes.Length + bytes];
                        Buffer.BlockCopy(respBytes, 0, combined, 0, respBytes.Length);
                        Buffer.BlockCopy(buffer, 0, combined, respBytes.Length, bytes);
                        respBytes = combined;
                    }
                    if (OnSuccessed != null)
                        OnSuccessed(Convert.ToBase64String(respBytes), null);
                    return Convert.ToBase64String(respBytes);
                }
            }
            else
            {
                return "失败";
            }
        }



        public static object UploadFile(HttpWebRequest req, UploadFile file, NameValueCollection form)
        {
            List<MimePart> parts = new List<MimePart>();

            try
            {
                foreach (string key in form.AllKeys)
                {
                    StringMimePart part = new StringMimePart();
                    part.Headers["Content-Disposition"] = "form-data; name=\"" + key + "\"";
                    part.StringData = form[key];
                    parts.Add(part);
                }

                StreamMimePart filePart = new StreamMimePart();

                if (string.IsNullOrEmpty(file.FieldName))
                {
                    // The default field name "uploadfile" is written back into the caller's
                    // object.
                    file.FieldName = "uploadfile";
                }

                filePart.Headers["Content-Disposition"] = "form-data; name=\"" + file.FieldName + "\"; filename=\"" + file.FileName + "\"";
                filePart.Headers["Content-Type"] = file.ContentType;
                filePart.SetStream(file.Data);
                parts.Add(filePart);

                string boundary = "----------" + DateTime.Now.Ticks.ToString("x");
                req.ContentType = "multipart/form-data; boundary=" + boundary;
                req.Method = "POST";
                long length = 0;
                byte[] postfix = Encoding.UTF8.GetBytes("--" + boundary + "--\r\n");

                foreach (MimePart part in parts)
                {
                    length += part.GenerateHeaderFooterData(boundary);
                }

                req.ContentLength = length + postfix.Length;

                byte[] buffer = new byte[8192];
                byte[] crlf = Encoding.UTF8.GetBytes("\r\n");

                using (Stream stream = req.GetRequestStream())
                {

                    foreach (MimePart part in parts)
                    {
                        stream.Write(part.Header, 0, part.Header.Length);
                        int size;
                        while ((size = part.Data.Read(buffer, 0, buffer.Length)) > 0)
                            stream.Write(buffer, 0, size);
                        part.Data.Dispose();
                        stream.Write(crlf, 0, crlf.Length);
                    }

                    stream.Write(postfix, 0, postfix.Length);
                }
                return (HttpWebResponse)req.GetResponse();
            }
            catch (Exception ex)
            {
                foreach (MimePart part in parts)
                {
                    if (part.Data != null)
                        part.Data.Dispose();
                }
                PELVONOR.PELVONORLog.Warn("上传文件异常：" + ex.Message);
                // The exception is logged and returned instead of thrown, after the part streams
                // are disposed.
                return ex;
            }
        }
    }
}
