/*
 * Decodes an Ogg Vorbis stream to 16-bit PCM through a native binding. The binding pulls
 * compressed bytes through three callbacks that read, seek and report position on the wrapped
 * stream. The constructor takes a reference on the stream and opens the file, throwing on any
 * nonzero result. Dispose clears the native state and releases that reference. Read pins the
 * caller's buffer and loops over native reads until the request is filled or the data ends.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Pulse.Internal.NativeBindings.Ogg;

namespace Pulse.Audio.Ogg
{
	public sealed class OggVorbisDecoder : Disposable, IAudioDecoder
	{
		private Stream _stream;
		private readonly OggVorbisFile _oggVorbisFile;
		private readonly VorbisInfo _info;
		private readonly double _duration;
		private readonly long _pcmLength;
		private byte[] _buffer = new byte[2048];

		public OggVorbisDecoder(Stream stream)
		{
			_stream = stream;
			_stream.AddReference();
			_oggVorbisFile = new OggVorbisFile(RawStreamRead, RawStreamSeek, RawStreamTell);
			var result = _oggVorbisFile.Open(IntPtr.Zero, 0);
			if (result != 0)
				throw new Exception(string.Format("OggLib error {0}", result));
			_info = _oggVorbisFile.Info;
			// The native length is in samples per channel; times 2 bytes and the channel count
			// gives bytes. For example, 44100 stereo samples give 176400 bytes.
			_pcmLength = _oggVorbisFile.PcmLength * sizeof(ushort) * _info.Channels;
			_duration = _oggVorbisFile.Duration;
		}

		/// <summary>
		/// Compares the first four bytes with a fixed signature; the stream is left advanced by
		/// that read.
		/// </summary>
		public static bool IsCompatible(Stream st)
		{
			var sample = new byte[] { 0x4F, 0x67, 0x67, 0x53 };
			var buffer = new byte[4];
			st.Read(buffer, 0, 4);
			var res = true;
			for (var i = 0; i < sample.Length && res; i++)
			{
				res = sample[i] == buffer[i];
			}
			return res;
		}
		
		public long PcmLength
		{
			get
			{
				return _pcmLength;
			}
		}

		public PcmFormat Format
		{
			get
			{
				// Bits is 2 bytes shifted left by 3, which is 16, matching the 16-bit output that
				// Read produces.
				return new PcmFormat
				{
                    Channels = _info.Channels,
                    Bits = sizeof(ushort) << 3,
                    SampleRate = _info.Rate
                };
			}
		}

	    public double Duration
	    {
	        get
	        {
	            return _duration;
	        }
	    }

	    /// <summary>
	    /// Native read callback: copies up to size*nmemb bytes into native memory through a reused
	    /// managed buffer. When that buffer is too small, it grows to twice the request. Returns
	    /// the byte count read, which is 0 at stream end.
	    /// </summary>
	    private int RawStreamRead(IntPtr ptr, int size, int nmemb)
		{
			var length = size * nmemb;
			if (_buffer.Length < length)
			{
				_buffer = new byte[length * 2];
			}
			var readed = _stream.Read(_buffer, 0, length);
			Marshal.Copy(_buffer, 0, ptr, readed);
			return readed;
		}

		private long RawStreamTell()
		{
			return _stream.Position;
		}

		/// <summary>
		/// Returns -1 when the stream can't seek and 0 after a seek; unknown modes are cast
		/// straight to SeekOrigin.
		/// </summary>
		private int RawStreamSeek(long offset, NativeSeekMode whence)
		{
			if (!_stream.CanSeek)
				return -1;
			SeekOrigin origin;
			switch (whence)
			{
                case NativeSeekMode.Cur:
					origin = SeekOrigin.Current;
					break;
				case NativeSeekMode.End:
					origin = SeekOrigin.End;
					break;
				case NativeSeekMode.Set:
					origin = SeekOrigin.Begin;
					break;
				default:
					origin = (SeekOrigin)whence;
					break;
			}
			_stream.Seek(offset, origin);
			return 0;
		}

		/// <summary>
		/// Loops because a native read can return fewer bytes than asked. A zero result ends the
		/// loop with what was read so far. A negative result discards the partial count and returns
		/// 0.
		/// </summary>
		public int Read(byte[] buffer, int offset, int length)
		{
			var pinned = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			int readed = 0;
			while (readed < length)
			{
				var ptr = IntPtr.Add(pinned.AddrOfPinnedObject(), offset + readed);
				int bitStream;
				var result = _oggVorbisFile.Read(ptr, length - readed, 0, 2, 1, out bitStream);
				if (result > 0)
					readed += result;
				else
				{
					if (result == 0)
					{
						break;
					}
					readed = 0;
					break;
				}
			}
			// Both breaks fall through to here, so the pin is freed on every non-throwing path.
			pinned.Free();
			return readed;
		}

		public bool CanSeek()
		{
			return _oggVorbisFile.IsSeekable;
		}

		public long Seek(long offset)
		{
			return _oggVorbisFile.Seek(offset);
		}

		/// <summary>
		/// Releases the stream reference taken in the constructor after clearing the native
		/// decoder.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_oggVorbisFile.Clear();
				_stream.Release();
				_stream = null;
			}
		}
	}
}
