/*
 * A part whose body is the stream given to SetStream; that stream must support Length for the size
 * calculation.
 */
using System.IO;

namespace TradeClient.Utils.UploadHelper
{
    public class StreamMimePart : MimePart
    {
        private Stream _data;

        public void SetStream(Stream stream)
        {
            _data = stream;
        }

        public override Stream Data
        {
            get { return _data; }
        }
    }
}
