using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Pulse.Media;
using Pulse.Video;
using Xunit;

namespace BelviRen.Tests.Pulse
{
	public class VpxVideoTests
	{
		/// <summary>
		/// Five 64x48 frames from dark to light (U 90, V 170 throughout), made into WebM by vpxenc:
		/// the engine's provider picks the VPX decoder, which tells the size and frame count and
		/// decodes the last frame, then the first, as they were written.
		/// </summary>
		[Fact]
		public void DecodesTheFramesOfAWebMThatVpxencMade()
		{
			const int width = 64, height = 48, frames = 5;
			var y4m = NativeTools.TempFile(".y4m");
			var webm = NativeTools.TempFile(".webm");
			using (var file = File.Create(y4m))
			{
				file.Write(Encoding.ASCII.GetBytes("YUV4MPEG2 W" + width + " H" + height + " F30:1 Ip A1:1 C420jpeg\n"));
				for (var i = 0; i < frames; i++)
				{
					file.Write(Encoding.ASCII.GetBytes("FRAME\n"));
					file.Write(Fill(width * height, (byte)(20 + 50 * i)));
					file.Write(Fill(width * height / 4, 90));
					file.Write(Fill(width * height / 4, 170));
				}
			}
			NativeTools.Run("vpxenc", "--quiet", "--codec=vp9", "-o", webm, y4m);

			using (var decoder = new DefaultDecoderProvider().GetVideoDecoder(File.OpenRead(webm)))
			{
				Assert.Equal((uint)width, decoder.Description.FrameWidth);
				Assert.Equal((uint)height, decoder.Description.FrameHeight);
				Assert.Equal((uint)frames, decoder.Description.TotalFrames);
				var last = (VideoFrameYuvRaw)decoder.DecodeFrame(frames - 1);
				Assert.InRange(Marshal.ReadByte(last.FrameBuffer, width * 20 + 30), 210, 230);
				Assert.InRange(Marshal.ReadByte(last.UBuffer), 80, 100);
				Assert.InRange(Marshal.ReadByte(last.VBuffer), 160, 180);
				Assert.InRange(Marshal.ReadByte(decoder.DecodeFrame(0).FrameBuffer, width * 20 + 30), 10, 30);
			}
			File.Delete(y4m);
			File.Delete(webm);
		}

		private static byte[] Fill(int count, byte value)
		{
			var bytes = new byte[count];
			System.Array.Fill(bytes, value);
			return bytes;
		}
	}
}
