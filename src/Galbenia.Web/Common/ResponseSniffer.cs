/*
 * Wraps another stream so that everything written to it is also copied into an in-memory buffer,
 * while reads, seeks, length and position go straight to the wrapped stream and are not recorded.
 * LogModule installs it as the response filter and later reads RecordStream to size the output.
 */
using System.IO;

namespace Galbenia.Web.Common
{
    public class ResponseSniffer : Stream
    {
        private readonly Stream ResponseStream;
        private MemoryStream m_RecordStream;

        /// <summary>
        /// Replacing it drops what was recorded so far; the constructor starts with an empty one.
        /// </summary>
        public MemoryStream RecordStream
        {
            get
            {
                return m_RecordStream;
            }
            set
            {
                m_RecordStream = value;
            }
        }
        public ResponseSniffer(Stream stream)
        {
            RecordStream = new MemoryStream();
            ResponseStream = stream;
        }

        public override bool CanRead
        {
            get { return ResponseStream.CanRead; }
        }

        public override bool CanSeek
        {
            get { return ResponseStream.CanSeek; }
        }

        public override bool CanWrite
        {
            get { return ResponseStream.CanWrite; }
        }

        public override void Flush()
        {
            ResponseStream.Flush();
        }

        public override long Length
        {
            get { return ResponseStream.Length; }
        }

        public override long Position
        {
            get { return ResponseStream.Position; }
            set { ResponseStream.Position = value; }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return ResponseStream.Read(buffer, offset, count);
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            return ResponseStream.Seek(offset, origin);
        }

        public override void SetLength(long value)
        {
            ResponseStream.SetLength(value);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            // Recording comes first, so the copy holds each chunk before the wrapped stream
            // receives it, in the same order.
            RecordStream.Write(buffer, offset, count);
            ResponseStream.Write(buffer, offset, count);
        }
    }
}
