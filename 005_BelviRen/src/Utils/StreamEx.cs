using System.IO;
using System.Text;

namespace BelviRen.Utils
{
    public static class StreamEx
    {
        /// <summary>
        /// Wraps the stream so that disposing the wrapper (as a writer that owns it does) leaves the
        /// stream open.
        /// </summary>
        public static Stream AsNotOwningStream(this Stream stream)
        {
            return new NotOwningStream(stream);
        }

        /// <summary>
        /// Reads the rest of the stream as UTF-8 text; the stream stays open.
        /// </summary>
        public static string AsString(this Stream stream)
        {
            using (var reader = new StreamReader(stream.AsNotOwningStream(), Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private class NotOwningStream : Stream
        {
            private readonly Stream _stream;

            public NotOwningStream(Stream stream)
            {
                _stream = stream;
            }

            public override bool CanRead { get { return _stream.CanRead; } }
            public override bool CanSeek { get { return _stream.CanSeek; } }
            public override bool CanWrite { get { return _stream.CanWrite; } }
            public override long Length { get { return _stream.Length; } }

            public override long Position
            {
                get { return _stream.Position; }
                set { _stream.Position = value; }
            }

            public override void Flush()
            {
                _stream.Flush();
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                return _stream.Read(buffer, offset, count);
            }

            public override long Seek(long offset, SeekOrigin origin)
            {
                return _stream.Seek(offset, origin);
            }

            public override void SetLength(long value)
            {
                _stream.SetLength(value);
            }

            public override void Write(byte[] buffer, int offset, int count)
            {
                _stream.Write(buffer, offset, count);
            }

            protected override void Dispose(bool disposing)
            {
                // Only what was written is flushed; the wrapped stream stays open.
                if (disposing)
                {
                    _stream.Flush();
                }
                base.Dispose(disposing);
            }
        }
    }
}
