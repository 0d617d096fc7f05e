/*
 * Base for one multipart body part: it holds header name/value pairs, and subclasses supply the
 * Data stream. GenerateHeaderFooterData writes the boundary line, each header and a blank line
 * into the Header bytes. It returns the part's full size, header plus data plus the 2-byte CRLF
 * the sender writes after the data, so it must run before Header is read.
 */
using System.Collections.Specialized;
using System.IO;
using System.Text;

namespace TradeClient.Utils.UploadHelper
{

    public abstract class MimePart
    {
        private byte[] _header;
        private NameValueCollection _headers = new NameValueCollection();

        protected MimePart() { }

        public abstract Stream Data { get; }
        public NameValueCollection Headers
        {
            get
            {
                return _headers;
            }
        }

        public byte[] Header
        {
            get
            {
                return _header;
            }
        }

        public long GenerateHeaderFooterData(string boundary)
        {
            StringBuilder sb = new StringBuilder();

            sb.Append("--");
            sb.Append(boundary);
            sb.AppendLine();
            foreach (string key in _headers.AllKeys)
            {
                sb.Append(key);
                sb.Append(": ");
                sb.AppendLine(_headers[key]);
            }
            sb.AppendLine();

            _header = Encoding.UTF8.GetBytes(sb.ToString());

            return _header.Length + Data.Length + 2;
        }
    }
}//namespace end
