/*
 * Reads uncompressed PCM from a RIFF/WAVE stream. ReadHeader parses the fixed format fields, then
 * walks chunks until it finds the data chunk, recording its size and start offset. Read, Seek and
 * PcmLength work relative to that offset, so callers see only sample bytes. The constructor takes
 * a stream reference that Dispose releases.
 */
using System.IO;

namespace Pulse.Audio.Wav
{
	public class WavAudioDecoder : Disposable, IAudioDecoder
	{
		/// <summary>
		/// Format tag for plain PCM; IsCompatible rejects any other tag.
		/// </summary>
		private const int PcmFormat = 1;
		private const int StandartFormatChunkSize = 16;
		/// <summary>
		/// The four-character id "data" packed little-endian, which is how ReadUInt32 returns it.
		/// </summary>
		private const uint DataHeader = 'd' << 0 | 'a' << 8 | 't' << 16 | 'a' << 24;

		private readonly Stream _stream;
		private readonly PcmFormat _format;
		private readonly long _pcmLength;
		private readonly double _duration;
		private readonly long _offset;

		public WavAudioDecoder(Stream stream)
		{
			_stream = stream;
			_stream.AddReference();
			var header = ReadHeader(stream);
			_offset = header.DataOffset;
			_format = new PcmFormat
			{
				Bits = header.BitsPerSample,
				Channels = header.Channels,
				SampleRate = (int)header.SamplePerSec
			};
			// Bytes per second is rate × channels × bits / 8. For example, 176400 data bytes at
			// 44100 Hz stereo 16-bit give 176400 / 176400 = 1 second.
			_duration = (double)header.DataSize / (_format.SampleRate * _format.Channels * _format.Bits >> 3);
			// Trimmed to whole blocks; for example, 1001 bytes with 4-byte blocks gives 1000.
			_pcmLength = header.DataSize - (header.DataSize % header.BlockAlignment);
		}

		/// <summary>
		/// Parses from the stream's current position. A stream too short for the header gives false
		/// instead of an EndOfStreamException.
		/// </summary>
		public static bool IsCompatible(Stream st)
		{
			var sample = new byte[] { (byte)'W', (byte)'A', (byte)'V', (byte)'E' };
			WavHeader header;
			try
			{
				header = ReadHeader(st);
			}
			catch (EndOfStreamException)
			{
				return false;
			}
			var res = header.WaveType == PcmFormat;
			for (var i = 0; i < 4; i++)
			{
				res = res && header.WavDescription[i] == sample[i];
			}
			return res;
		}

		/// <summary>
		/// Reads the fixed 36 bytes up to BitsPerSample in order. The BinaryReader isn't disposed,
		/// because that would close the stream the decoder keeps using.
		/// </summary>
		private static WavHeader ReadHeader(Stream st)
		{
			var header = new WavHeader();
			var reader = new BinaryReader(st);
			header.FileDescription = reader.ReadBytes(4);
			header.FileSize = reader.ReadUInt32();
			header.WavDescription = reader.ReadBytes(4);
			header.FormatDescription = reader.ReadBytes(4);
			header.SectionSize = reader.ReadUInt32();
			header.WaveType = reader.ReadUInt16();
			header.Channels = reader.ReadUInt16();
			header.SamplePerSec = reader.ReadUInt32();
			header.BytesPerSec = reader.ReadUInt32();
			header.BlockAlignment = reader.ReadUInt16();
			header.BitsPerSample = reader.ReadUInt16();
			uint nextAligment = 0;
			// A format chunk longer than 16 bytes has a 16-bit extra-size field, and that field
			// becomes the first skip distance.
			if (header.SectionSize != StandartFormatChunkSize)
			{
				nextAligment = (uint)reader.ReadInt16();
			}
			// Each pass skips the previous chunk's body, then reads the next chunk's id and size.
			// The loop stops at the data chunk with Position on its first sample byte, or at
			// stream end with DataSize and DataOffset left at their defaults.
			while (st.Seek(nextAligment, SeekOrigin.Current) < st.Length)
			{
				var dataHeader = reader.ReadUInt32();
				nextAligment = reader.ReadUInt32();
				if (dataHeader == DataHeader)
				{
					header.DataDescription = dataHeader;
					header.DataSize = nextAligment;
					header.DataOffset = st.Position;
					break;
				}
			}
			return header;
		}
		
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				_stream.Release();
			}
		}

		/// <summary>
		/// Position is measured from the data start. The request is clamped so reads stop at the
		/// end of the whole-block data, even if more chunks follow.
		/// </summary>
		public int Read(byte[] buffer, int offset, int length)
		{
			var position = _stream.Position - _offset;
			if (position + length > _pcmLength)
			{
				length = (int)(_pcmLength - position);
			}
			return _stream.Read(buffer, offset, length);
		}

		public bool CanSeek()
		{
			return _stream.CanSeek;
		}

		public long Seek(long offset)
		{
			// The offset counts bytes from the first sample; the return value is the absolute
			// stream position.
			return _stream.Seek(offset + _offset, SeekOrigin.Begin);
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
				return _format;
			}
		}

		public double Duration
		{
			get
			{
				return _duration;
			}
		}
	}
}
