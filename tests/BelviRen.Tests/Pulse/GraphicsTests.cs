/*
 * Checks how a viewport fits a coordinate system to the screen, how KdTree packs rectangles and
 * how text wraps with fixed-size glyphs.
 */
using System.Collections.Generic;
using Pulse;
using Pulse.Graphics;
using Pulse.Text;
using Xunit;

namespace BelviRen.Tests.Pulse
{
	public class GraphicsTests
	{
		[Fact]
		public void LetterboxCentresTheCoordinateSystemAndPanScanFillsTheScreen()
		{
			var system = new RectangleF(0f, 0f, 100f, 100f);

			// On a 200 by 100 screen, letterbox scales the 100 by 100 system by the smaller ratio,
			// 1. That leaves 100 by 100 centred at left (200 - 100) / 2 = 50.
			var letterbox = ViewPort.CreateViewPort(new Size(200, 100), system, AspectMode.LetterBox);
			// Pan and scan scales by the larger ratio, 2, giving 200 by 200 with top (100 - 200) /
			// 2 = -50.
			var panScan = ViewPort.CreateViewPort(new Size(200, 100), system, AspectMode.PanScan);

			Assert.Equal(new[] { 50, 0, 100, 100 }, new[] { letterbox.Left, letterbox.Top, letterbox.Width, letterbox.Height });
			Assert.Equal(new[] { 0, -50, 200, 200 }, new[] { panScan.Left, panScan.Top, panScan.Width, panScan.Height });
		}

		[Fact]
		public void KdTreeSplitsTheRestOffWithAOnePixelGap()
		{
			var tree = new KdTree(new Rectangle(0, 0, 100, 50));

			var node = tree.Insert(new Size(30, 50));

			Assert.Equal(new Rectangle(0, 0, 30, 50), node.Frame);
			// The free rest starts at 31, one past the 30-wide node, leaving 100 - 31 = 69.
			Assert.Equal(new Rectangle(31, 0, 69, 50), tree.MaxFreeNodeFrame);
			// A width of 70 does not fit in the 69 left over.
			Assert.Null(tree.Insert(new Size(70, 10)));
		}

		[Fact]
		public void WrapFormaterBreaksAtSpacesWithinTheBounds()
		{
			var glyphs = new Dictionary<int, Glyph>();
			foreach (var c in "ab ")
				glyphs[c] = new Glyph(null, c, new Rectangle(0, 0, 10, 12), Point.Zero, new Size(10, 12));
			var context = new GlyphMapRenderContext
			{
				GlyphMap = new BitmapGlyphMap(null, glyphs, new Dictionary<uint, int>(), 10, 12),
				UseAdvance = true
			};
			// "aa bb" is five glyphs, 50 wide, and fills the bound exactly. The last "aa" wraps to
			// a 20-wide line, and two lines of 12 give a height of 24.
			var block = new TextBlock(new WrapTextFormater(), new StringTokenizer(), context) { Text = "aa bb aa", Bounds = new Size(50, 100) };

			var result = block.GetRenderParameters();

			Assert.Equal(2, result.Lines.Length);
			Assert.Equal(50, result.Lines[0].Bounds.Width);
			Assert.Equal(20, result.Lines[1].Bounds.Width);
			Assert.Equal(new Size(50, 24), result.Bounds);
		}
	}
}
