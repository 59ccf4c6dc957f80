/*
 * Writes a six-pixel RGB picture as a binary PPM, converts it to lossless WebP with the cwebp
 * tool, then decodes it with DefaultImageProvider. The test checks that each pixel's colour comes
 * back exactly and that full alpha has been added.
 */
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Pulse.Graphics;
using Pulse.Images;
using Pulse.Media;
using Xunit;

namespace BelviRen.Tests.Pulse
{
	public class WebPImageTests
	{
		/// <summary>
		/// A 3x2 picture of six colours, made lossless by cwebp, comes back pixel for pixel.
		/// </summary>
		[Fact]
		public void DefaultProviderDecodesALosslessWebP()
		{
			var pixels = new byte[] { 255, 0, 0, 0, 255, 0, 0, 0, 255, 255, 255, 0, 0, 255, 255, 17, 34, 51 };
			var ppm = NativeTools.TempFile(".ppm");
			var webp = NativeTools.TempFile(".webp");
			using (var file = File.Create(ppm))
			{
				// P6 header: binary RGB, 3 wide, 2 high, channel maximum 255; the 18 pixel bytes
				// follow with no padding.
				var header = Encoding.ASCII.GetBytes("P6\n3 2\n255\n");
				file.Write(header, 0, header.Length);
				file.Write(pixels, 0, pixels.Length);
			}
			NativeTools.Run("cwebp", "-quiet", "-lossless", ppm, "-o", webp);

			using (var stream = File.OpenRead(webp))
			using (Image image = new DefaultImageProvider().Decode(stream))
			{
				Assert.Equal(3, image.GetWidth());
				Assert.Equal(2, image.GetHeight());
				Assert.Equal(SurfaceFormat.Rgba8888, image.GetFormat());
				var rgba = new byte[3 * 2 * 4];
				Marshal.Copy(image.GetData(), rgba, 0, rgba.Length);
				for (int i = 0; i < 6; i++)
				{
					Assert.Equal(pixels[i * 3], rgba[i * 4]);
					Assert.Equal(pixels[i * 3 + 1], rgba[i * 4 + 1]);
					Assert.Equal(pixels[i * 3 + 2], rgba[i * 4 + 2]);
					// PPM carries no alpha, so each decoded pixel must be opaque.
					Assert.Equal(255, rgba[i * 4 + 3]);
				}
			}
			File.Delete(ppm);
			File.Delete(webp);
		}
	}
}
