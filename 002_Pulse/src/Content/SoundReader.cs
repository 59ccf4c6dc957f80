/*
 * Decodes an audio stream fully into PCM bytes and wraps them, with their format, in a
 * SoundResource for the platform's audio device.
 */
using System.IO;
using Pulse.Audio;
using Pulse.Media;
using Pulse.Platform;

namespace Pulse.Content
{
	public class SoundReader : IContentTypeReader<SoundResource>
	{
		#region IContentTypeReader

		public object ReadObject(TypeReaderContext context, object instance)
		{
			return ReadType(context, instance);
		}

		#endregion

		#region IContentTypeReader<SoundResource>

		public virtual SoundResource ReadType(TypeReaderContext context, object instance)
		{
			var support = context.Support;

			var platform = support.Platform;
			var provider = support.MediaProviders.GetProvider<IAudioDecoderProvider>();

			// The decoder is disposed once ReadSound returns, so the PCM data has to be copied out
			// before then, which ReadSound does.
			using (var decoder = provider.GetAudioDecoder(context.Stream))
			{
				return ReadSound(decoder, platform.AudioDevice);
			}
		}

		/// <summary>
		/// Returns null for a null decoder; otherwise the whole PCM length is read in one call into
		/// a buffer of exactly that size.
		/// </summary>
		public static SoundResource ReadSound(IAudioDecoder decoder, AudioDevice audioDevice)
		{
			if (decoder != null)
			{
				var pcmData = new byte[decoder.PcmLength];
				var format = decoder.Format;
				decoder.Read(pcmData, 0, (int)decoder.PcmLength);

				return new SoundResource(audioDevice, format, pcmData);
			}
			return null;
		}

		#endregion
	}
}
