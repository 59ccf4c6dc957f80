/*
 * Loads bitmap and TrueType fonts from a directory through ContentManager and checks the metrics,
 * glyphs, kerning and rendered bitmaps that come out. WithPackage writes the files, starts a
 * TestActivity so the platform exists, and hands a ContentManager to the check. It then disposes
 * the content, destroys the activity and deletes the directory. Media comes from command-line
 * tools through NativeTools, and the TrueType tests read a font installed on the system.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Pulse;
using Pulse.Content;
using Pulse.Storage;
using Pulse.Text;
using Pulse.TtfFont;
using Xunit;

namespace BelviRen.Tests.Pulse
{
	/// <summary>
	/// Fonts in a package, read through the content readers and the Android platform's font provider.
	/// </summary>
	[Collection("One activity")]
	public class FontTests
	{
		/// <summary>
		/// A system font path, so the TrueType tests need this font installed on the machine.
		/// </summary>
		private const string DejaVuSans = "/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf";

		[Fact]
		public void BitmapFontLoadsIntoAGlyphMapWithItsGlyphsKerningAndTexture()
		{
			WithPackage(dir =>
			{
				var ppm = Path.Combine(dir, "glyphs.ppm");
				// Builds an 8 by 4 binary PPM in which every channel byte is 0x7f. cwebp then
				// turns it into the lossless WebP page that the .fnt file names.
				File.WriteAllBytes(ppm, Encoding.ASCII.GetBytes("P6\n8 4\n255\n" + new string('\u007f', 8 * 4 * 3)));
				Directory.CreateDirectory(Path.Combine(dir, "fonts"));
				NativeTools.Run("cwebp", "-quiet", "-lossless", ppm, "-o", Path.Combine(dir, "fonts", "glyphs.webp"));
				// Describes two glyphs, A and V, on page 0, plus a single kerning pair from A to
				// V.
				File.WriteAllText(Path.Combine(dir, "fonts", "title.fnt"),
					"<font><common lineHeight=\"20\" base=\"16\"/><pages><page id=\"0\" file=\"glyphs.webp\"/></pages><chars>" +
					"<char id=\"65\" x=\"0\" y=\"0\" width=\"4\" height=\"4\" xoffset=\"1\" yoffset=\"2\" xadvance=\"5\"/>" +
					"<char id=\"86\" x=\"4\" y=\"0\" width=\"3\" height=\"4\" xoffset=\"0\" yoffset=\"3\" xadvance=\"4\"/>" +
					"</chars><kernings><kerning first=\"65\" second=\"86\" amount=\"-1\"/></kernings></font>");
			}, content =>
			{
				var map = Assert.IsType<BitmapGlyphMap>(content.Load<AbstractGlyphMap>("fonts/title.fnt"));

				// LineHeight and BaseLine come from lineHeight 20 and base 16; the texture size
				// comes from the 8 by 4 image.
				Assert.Equal(new[] { 20, 16, 8, 4 }, new[] { map.LineHeight, map.BaseLine, map.Texture.Width, map.Texture.Height });
				var v = map.GetGlyph('V');
				Assert.Same(map.Texture, v.Texture);
				Assert.Equal(new Rectangle(4, 0, 3, 4), v.SourceRectangle);
				Assert.Equal(new Point(0, 3), v.Offset);
				// The width is V's xadvance of 4 and the height is the font's lineHeight of 20,
				// not the 3 by 4 source rectangle.
				Assert.Equal(new Size(4, 20), v.Size);
				Assert.Equal(-1, map.GetKerning('A', 'V'));
				// 'B' is not in the chars list, so no glyph is returned for it.
				Assert.Null(map.GetGlyph('B'));
			});
		}

		[Fact]
		public void TrueTypeFontRendersGlyphsWithTheirSizesAdvancesAndKerning()
		{
			WithPackage(dir =>
			{
				File.Copy(DejaVuSans, Path.Combine(dir, "sans.ttf"));
				// A text file that both font readers have to turn down.
				File.WriteAllText(Path.Combine(dir, "notes.txt"), "neither a bitmap font nor a TrueType one");
			}, content =>
			{
				var map = Assert.IsType<TtfGlyphMap>(content.Load<AbstractGlyphMap>("sans.ttf"));
				// The size is set before any glyph is fetched.
				map.Size = 32;
				var w = map.GetGlyph('W');
				var i = map.GetGlyph('i');
				var space = map.GetGlyph(' ');

				Assert.InRange(map.LineHeight, 32, 40);
				Assert.InRange(map.BaseLine, 24, map.LineHeight);
				// At size 32, W's bitmap is more than twice as wide as i's and taller than 20, and
				// it is placed with a positive Y offset.
				Assert.True(w.SourceRectangle.Width > 2 * i.SourceRectangle.Width);
				Assert.True(w.SourceRectangle.Height > 20 && w.Offset.Y > 0);
				// The space advances the pen but has no pixels.
				Assert.True(space.Size.Width > 0 && space.SourceRectangle.Width == 0);
				Assert.True(map.GetKerning('A', 'V') < 0);
				using (var context = new GlyphMapRenderContext { GlyphMap = map, UseAdvance = true })
					Assert.True(context.GetRenderParameters("WW").Bounds.Width > 2 * context.GetRenderParameters("ii").Bounds.Width);
				// An unrecognised file yields null rather than an exception.
				Assert.Null(content.Load<AbstractGlyphMap>("notes.txt"));
			});
		}

		[Fact]
		public void TrueTypeFontRendersABatchOfCharactersIntoOneBitmap()
		{
			WithPackage(dir => File.Copy(DejaVuSans, Path.Combine(dir, "sans.ttf")), content =>
			{
				using (var font = content.Load<TtfResource>("sans.ttf").CreateFont())
				{
					font.Size = 24;
					// Packs four characters into one bitmap no wider than 40 and no taller than
					// 100.
					var batch = font.RenderGlyphBatch(new HashSet<uint> { 'A', 'B', 'C', 'D' }, new Size(40, 100));
					// Pitch bytes per row times Rows covers the whole unmanaged buffer, which is
					// copied out so the pixels can be checked.
					var pixels = new byte[batch.Pitch * batch.Rows];
					Marshal.Copy(batch.Buffer, pixels, 0, pixels.Length);

					Assert.Equal(4, batch.GlyphCount);
					Assert.InRange(batch.Width, 1, 40);
					// At size 24, four glyphs do not fit in one 40-pixel row, so the third glyph
					// starts further down.
					Assert.True(batch.GetGlyphDescription(2).OffsetInBitmapY > 0, "the row wraps at the width given");
					for (int g = 0; g < batch.GlyphCount; g++)
					{
						var d = batch.GetGlyphDescription(g);
						Assert.True(d.CharIndex > 0 && d.GlyphSizeWidth > 0 && d.GlyphDimensionWidth > 0 && d.GlyphOffsetY > 0);
						// Gives the byte index where the glyph's middle row begins. For example, Y
						// 0, height 18, pitch 40 and X 12 give 9 * 40 + 12 = 372.
						var middleRow = (d.OffsetInBitmapY + d.GlyphSizeHeight / 2) * batch.Pitch + d.OffsetInBitmapX;
						Assert.Contains((byte)255, new ArraySegment<byte>(pixels, middleRow, d.GlyphSizeWidth));
					}
					// Each batch is freed through the font that rendered it before the next one is
					// made.
					font.FreeGlyphBatch(batch);
					batch = font.RenderGlyphBatch(new HashSet<uint> { 'A', 'B' }, new Size(20, 20));
					// At this size a 20 by 20 bitmap holds only one of the two glyphs.
					Assert.Equal(1, batch.GlyphCount);
					font.FreeGlyphBatch(batch);
				}
			});
		}

		private static void WithPackage(Action<string> write, Action<ContentManager> check)
		{
			// An empty extension leaves a unique path, which is used as the directory name.
			var dir = NativeTools.TempFile("");
			Directory.CreateDirectory(dir);
			write(dir);
			var activity = new TestActivity();
			// Start runs CreateGame, which sets activity.Platform for the ContentManager's Game.
			activity.Start();
			using (var content = new ContentManager(new Game(activity.Platform), new FileStorage(dir)))
				check(content);
			activity.Destroy();
			Directory.Delete(dir, true);
		}
	}
}
