/*
 * Nine ints for one rendered glyph: the position inside the shared batch bitmap is kept apart from
 * the glyph's own offset, size and dimension, each split into X/Y or width/height.
 */
namespace Pulse.TtfFont
{
	public struct GlyphDescription
	{
		public int CharIndex;

		public int OffsetInBitmapX;

		public int OffsetInBitmapY;

		public int GlyphOffsetX;

		public int GlyphOffsetY;

		public int GlyphSizeWidth;

		public int GlyphSizeHeight;

		public int GlyphDimensionWidth;

		public int GlyphDimensionHeight;
	}
}
