/*
 * A part whose body is text: setting StringData replaces Data with a new memory stream of the
 * UTF-8 bytes, so its length is always known.
 */
using System.IO;
using System.Text;

namespace TradeClient.Utils.UploadHelper
{

    public class StringMimePart : MimePart
    {
        private Stream _data;

        public string StringData
        {
            set
            {
                _data = new MemoryStream(Encoding.UTF8.GetBytes(value));
            }
        }

        public override Stream Data
        {
            get { return _data; }
        }
    }
}
