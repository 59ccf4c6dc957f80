/*
 * Adapts a managed stream to read and seek callbacks shaped for native code: reads pass through a
 * reusable managed byte array and are then copied to the caller's unmanaged pointer, while seeks
 * go straight to the stream.
 */
using System;
using System.Runtime.InteropServices;

namespace Pulse.Video.VpxDecoder
{

	public class VpxIOSystem
	{
		readonly System.IO.Stream _stream;

		byte[] _buffer;

		public VpxIOSystem (System.IO.Stream stream, int bufferSize)
		{
			_stream = stream;
			_buffer = new byte[bufferSize];
		}

		public delegate int ReadDelegate (IntPtr buffer, int offset, int count);

		public delegate int SeekDelegate (int offset, int whence);

		public int Read (IntPtr buffer, int offset, int count)
		{
			if (offset < 0 || count < 0)
				return -1;

			long required = (long)offset + count;
			if (required > int.MaxValue)
				return -1;

			// The scratch array grows to offset plus count and never shrinks, so offset 0 and
			// count 8192 against a 5120-byte array reallocates to 8192 bytes.
			if (_buffer.Length < required)
				_buffer = new byte[(int)required];

			var bytesRead = _stream.Read (_buffer, offset, count);
			if (bytesRead > 0)
				Marshal.Copy (_buffer, offset, buffer, bytesRead);

			return bytesRead;
		}

		public int Seek (int offset, int whence)
		{
			var stream = _stream;
			// The whence value is cast directly to SeekOrigin, so 0, 1 and 2 mean begin, current
			// and end, and the new position is truncated to int.
			return (int)stream.Seek ((long)offset, (System.IO.SeekOrigin)whence);
		}
	}

}
