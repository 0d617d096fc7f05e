// Stand-in for ZOutputStream of the zlib port whose rest (only ZStreamException) the program keeps in src/zlib:
// that port is served by no package registry. This class has only the members the program calls, and hands the
// inflating to SharpZipLib's Inflater.
using System;
using System.IO;
using ICSharpCode.SharpZipLib;
using ICSharpCode.SharpZipLib.Zip.Compression;

namespace zlib
{
    /// <summary>
    /// Inflates the zlib stream (RFC 1950) written into it and writes the inflated bytes to the stream it wraps.
    /// Close checks that the zlib stream ended, then closes the wrapped stream; a broken or cut stream throws
    /// ZStreamException.
    /// </summary>
    public class ZOutputStream : Stream
    {
        private readonly Stream output;
        private readonly Inflater inflater = new Inflater();
        private readonly byte[] buffer = new byte[4096];
        private bool closed;

        public ZOutputStream(Stream output)
        {
            this.output = output;
        }

        public override void Write(byte[] data, int offset, int count)
        {
            inflater.SetInput(data, offset, count);
            try
            {
                int inflated;
                while ((inflated = inflater.Inflate(buffer)) > 0)
                {
                    output.Write(buffer, 0, inflated);
                }
            }
            catch (SharpZipBaseException e)
            {
                throw new ZStreamException(e.Message);
            }
        }

        public override void Flush()
        {
            output.Flush();
        }

        public override void Close()
        {
            if (closed)
            {
                return;
            }
            closed = true;
            try
            {
                if (!inflater.IsFinished)
                {
                    throw new ZStreamException("zlib stream ends before its last block");
                }
                output.Flush();
            }
            finally
            {
                output.Close();
                base.Close();
            }
        }

        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return !closed; } }
        public override long Length { get { throw new NotSupportedException(); } }
        public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
        public override int Read(byte[] data, int offset, int count) { throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }
    }
}
