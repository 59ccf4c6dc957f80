/*
 * Serves Bink's header and frame reads from a managed Stream: each request seeks, reads into a
 * reusable byte buffer, copies the bytes to a native address and returns how many it copied.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Pulse.Internal.NativeBindings.Bink;

namespace Pulse.Video.Bink
{
    internal class BinkIoSystem
    {
        private readonly Stream _stream;

        private byte[] _buffer;

        public BinkIoSystem(Stream stream, int bufferSize)
        {
            _stream = stream;
            _buffer = new byte[bufferSize];
        }

        public uint ReadFrame(uint framenum, int origofs, long dest, uint size)
        {
            // framenum is not used; dest is taken as a raw memory address.
            return Read(origofs, new IntPtr(dest), size);
        }

        public uint ReadHeader(int offset, IntPtr destionation, uint size)
        {
            return Read(offset, destionation, size);
        }

        private uint Read(int offset, IntPtr destination, uint size)
        {
            // The buffer only grows, to the largest size requested so far, and it is reused for
            // later reads.
            if (_buffer.Length < size)
            {
                _buffer = new byte[size];
            }

            // An offset of -1 means reading goes on from the current stream position.
            if (offset != -1)
            {
                _stream.Seek(offset, SeekOrigin.Begin);
            }
            
            // Stream.Read may return fewer bytes than asked for; only that many are copied and
            // reported, and 0 is returned at the end of the stream.
            var length = _stream.Read(_buffer, 0, (int) size);

            Marshal.Copy(_buffer, 0, destination, length);

            return (uint)length;
        }

        public delegate uint ReadFrameDelegate(uint framenum, int origofs, long dest, uint size);

        public delegate uint ReadHeaderDelegate(int offset, IntPtr destionation, uint size);
    }
}
