namespace Pulse.Zip
{
    #region

    using System;
    using System.IO;

    #endregion

    /// <summary>
    ///     Creates an input Stream that is bounded both before and after the stream,
    ///     positioning reads against this input stream.
    /// </summary>
    internal sealed class BoundedInputStream : Stream
    {
        /// <summary>
        /// Shared with other views; reads lock on it because each one seeks it before reading.
        /// </summary>
        private readonly Stream _baseStream;
        private readonly long _origin;

        private long _position;
        private long _length;

        /// <summary>Initializes the BoundedInputStream.</summary>
        /// <param name="baseStream">Base Stream to wrap</param>
        /// <param name="startOffset">offset from the start of the base stream to initiate the BoundedInputStream</param>
        /// <param name="length">length to maintain the stream</param>
        public BoundedInputStream(Stream baseStream, long startOffset, long length)
        {
            _baseStream = baseStream;
            _origin = startOffset;
            _length = length;
            _position = 0L;
        }

        /// <summary>Reads a sequence of bytes into a buffer from the input stream.</summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            // Clamps count to the bytes remaining; at or past the end, count becomes 0 and Read
            // returns 0.
            long remaining = _length - _position;
            if (remaining < 0L)
            {
                remaining = 0L;
            }

            if (count > remaining)
            {
                count = (int)remaining;
            }

            int bytesRead;
            lock (_baseStream)
            {
                // Seeks on every read so several bounded streams over one base stream don't
                // disturb each other's positions.
                _baseStream.Seek(_origin + _position, SeekOrigin.Begin);
                bytesRead = _baseStream.Read(buffer, offset, count);
            }

            // Advances by the bytes actually read, which may be fewer than requested.
            _position += bytesRead;
            return bytesRead;
        }

        /// <summary>Writing is not supported; will raise.</summary>
        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new NotSupportedException("Write not supported");
        }

        /// <summary>Flush the buffer (not supported; will raise)</summary>
        public override void Flush()
        {
            throw new NotSupportedException("Flush not supported");
        }

        /// <summary>Is the input Stream capable of reading</summary>
        public override bool CanRead
        {
            get
            {
                return _baseStream.CanRead;
            }
        }

        /// <summary>Is the stream capable of Writing</summary>
        public override bool CanWrite
        {
            get
            {
                return false;
            }
        }

        /// <summary> Is the stream capable of seeking </summary>
        public override bool CanSeek
        {
            get
            {
                return _baseStream.CanSeek;
            }
        }

        /// <summary>Set the stream pointer</summary>
        public override long Seek(long offset, SeekOrigin origin)
        {
            switch (origin)
            {
                case SeekOrigin.Begin:
                    _position = offset;
                    break;

                case SeekOrigin.Current:
                    _position += offset;
                    break;

                case SeekOrigin.End:
                    // End is relative to the bounded length; e.g. length 100 with offset -10 gives
                    // position 90.
                    _position = _length + offset;
                    break;
            }

            // Only negative positions are rejected; positions past the end are allowed and just
            // make Read return 0.
            if (_position < 0L)
            {
                throw new IOException("An attempt was made to move the stream pointer before the beginning of the stream.");
            }

            return _position;
        }

        /// <summary>
        /// Sets the length of the bounded portion of the stream.
        /// </summary>
        public override void SetLength(long value)
        {
            // Only changes the bounded window; the base stream is never resized.
            _length = value;
        }

        /// <summary>
        /// Gets the length of the bounded portion of the stream.
        /// </summary>
        /// <returns>A long value representing the length of the stream in bytes.</returns>
        public override long Length
        {
            get
            {
                return _length;
            }
        }

        /// <summary>
        /// Gets or sets the position within the current stream.
        /// </summary>
        /// <returns>The current position within the stream.</returns>
        /// <exception cref="T:System.ArgumentOutOfRangeException">The value is negative. </exception>
        public override long Position
        {
            get
            {
                return _position;
            }

            set
            {
                if (value < 0L)
                {
                    throw new ArgumentOutOfRangeException("Non negative number required.");
                }

                _position = value;
            }
        }
    }
}
