using System;
using System.IO;
using Pulse;
using Pulse.Audio;
using Pulse.Content;
using Pulse.Scene;
using Pulse.Storage;
using Xunit;

namespace BelviRen.Tests.Pulse
{
	/// <summary>
	/// Android has one activity at a time, and the engine keeps some of its state in statics (the
	/// keyboard's key map), so this runs apart from the other tests that start an activity.
	/// </summary>
	[CollectionDefinition("One activity", DisableParallelization = true)]
	public class OneActivityCollection
	{
	}

	[Collection("One activity")]
	public class MediaProviderTests
	{
		/// <summary>
		/// A JSON scene with two sound nodes, read through the Android platform's providers: the
		/// scene by the resource provider, the sounds by the decoder that each one's header names.
		/// </summary>
		[Fact]
		public void SceneAndItsOggAndWavSoundsLoadThroughThePlatformsProviders()
		{
			var dir = NativeTools.TempFile("");
			Directory.CreateDirectory(dir);
			using (var wav = File.Create(Path.Combine(dir, "click.wav")))
				WriteTone(wav, 11025);
			NativeTools.Run("oggenc", "-Q", "--resample", "22050", "-o", Path.Combine(dir, "tone.ogg"), Path.Combine(dir, "click.wav"));
			File.WriteAllText(Path.Combine(dir, "menu.scene"),
				"{\"nodes\":[{\"type\":\"sound\",\"properties\":{\"SoundName\":\"tone.ogg\"}}," +
				"{\"type\":\"sound\",\"properties\":{\"SoundName\":\"click.wav\"}},{\"type\":\"node\",\"children\":[0,1]}]}");
			File.WriteAllText(Path.Combine(dir, "notes.txt"), "neither Ogg nor RIFF, only some words of text here");
			var activity = new TestActivity();
			activity.Start();

			using (var content = new ContentManager(new Game(activity.Platform), new FileStorage(dir)))
			{
				var scene = content.Load<Node>("menu.scene");
				scene.Initialize();

				Assert.NotNull(((SoundNode)scene.Children[0]).SoundPlayer);
				Assert.NotNull(((SoundNode)scene.Children[1]).SoundPlayer);
				Assert.Equal(22050, content.Load<SoundResource>("tone.ogg").Format.SampleRate);
				Assert.Equal(11025, content.Load<SoundResource>("click.wav").Format.SampleRate);
				Assert.Null(content.Load<SoundResource>("notes.txt"));
			}
			activity.Destroy();
			Directory.Delete(dir, true);
		}

		internal static void WriteTone(Stream stream, int rate)
		{
			int samples = rate / 4;
			using (var writer = new BinaryWriter(stream))
			{
				writer.Write("RIFF".ToCharArray()); writer.Write(36 + samples * 2); writer.Write("WAVEfmt ".ToCharArray());
				writer.Write(16); writer.Write((short)1); writer.Write((short)1); writer.Write(rate); writer.Write(rate * 2);
				writer.Write((short)2); writer.Write((short)16); writer.Write("data".ToCharArray()); writer.Write(samples * 2);
				for (int i = 0; i < samples; i++)
					writer.Write((short)(10000 * Math.Sin(2 * Math.PI * 440 * i / rate)));
			}
		}
	}
}
