using System;
using System.IO;
using Pulse.Audio.Ogg;
using Xunit;

namespace BelviRen.Tests.Pulse
{
	public class OggVorbisDecoderTests
	{
		/// <summary>
		/// Half a second of a 440 Hz tone, mono, 22050 Hz, through oggenc and back.
		/// </summary>
		[Fact]
		public void DecodesAToneThatOggencMade()
		{
			const int rate = 22050, samples = rate / 2;
			var wav = NativeTools.TempFile(".wav");
			var ogg = NativeTools.TempFile(".ogg");
			using (var writer = new BinaryWriter(File.Create(wav)))
			{
				writer.Write("RIFF".ToCharArray()); writer.Write(36 + samples * 2); writer.Write("WAVEfmt ".ToCharArray());
				writer.Write(16); writer.Write((short)1); writer.Write((short)1); writer.Write(rate); writer.Write(rate * 2);
				writer.Write((short)2); writer.Write((short)16); writer.Write("data".ToCharArray()); writer.Write(samples * 2);
				for (int i = 0; i < samples; i++)
					writer.Write((short)(10000 * Math.Sin(2 * Math.PI * 440 * i / rate)));
			}
			NativeTools.Run("oggenc", "-Q", "-o", ogg, wav);

			using (var decoder = new OggVorbisDecoder(File.OpenRead(ogg)))
			{
				Assert.Equal(1, decoder.Format.Channels);
				Assert.Equal(rate, decoder.Format.SampleRate);
				Assert.Equal(16, decoder.Format.Bits);
				Assert.Equal(samples * 2, decoder.PcmLength);
				Assert.Equal(0.5, decoder.Duration, 3);

				var pcm = new byte[samples * 2 + 1000];
				Assert.Equal(samples * 2, decoder.Read(pcm, 0, pcm.Length));
				// The tone's loudness survives the lossy round trip: RMS of 10000 / sqrt(2).
				double sum = 0;
				for (int i = 0; i < samples; i++)
					sum += Math.Pow(BitConverter.ToInt16(pcm, i * 2), 2);
				Assert.InRange(Math.Sqrt(sum / samples), 6500, 7600);
			}
			File.Delete(wav);
			File.Delete(ogg);
		}
	}
}
