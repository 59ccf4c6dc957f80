using System;
using System.IO;
using Pulse.Audio;
using Pulse.Audio.Ogg;
using Pulse.Audio.Wav;
using Pulse.Video;
using Pulse.Video.Bink;
using Pulse.Video.VpxDecoder;

namespace Pulse.Media
{
	/// <summary>
	/// Picks the engine's own decoder by the stream's header: Ogg Vorbis or PCM WAVE for audio,
	/// Bink or WebM (VP8/VP9) for video. Other streams give null.
	/// </summary>
	public class DefaultDecoderProvider : IAudioDecoderProvider, IVideoDecoderProvider
	{
		public IAudioDecoder GetAudioDecoder(Stream stream)
		{
			if (IsFormat(stream, OggVorbisDecoder.IsCompatible))
				return new OggVorbisDecoder(stream);
			if (IsFormat(stream, WavAudioDecoder.IsCompatible))
				return new WavAudioDecoder(stream);
			return null;
		}

		public IVideoDecoder GetVideoDecoder(Stream stream)
		{
			if (IsFormat(stream, BinkVideoDecoder.IsCompatible))
				return new BinkVideoDecoder(stream);
			if (IsFormat(stream, VpxVideoDecoder.IsCompatible))
				return new VpxVideoDecoder(stream);
			return null;
		}

		/// <summary>
		/// Each format check reads the header from the start, so the stream is rewound before the
		/// check and again after it, for the next check or the decoder.
		/// </summary>
		internal static bool IsFormat(Stream stream, Func<Stream, bool> isCompatible)
		{
			stream.Seek(0, SeekOrigin.Begin);
			var result = isCompatible(stream);
			stream.Seek(0, SeekOrigin.Begin);
			return result;
		}
	}
}
