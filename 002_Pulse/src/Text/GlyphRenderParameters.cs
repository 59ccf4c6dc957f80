/*
 * A glyph paired with its int advance.
 */
namespace Pulse.Text
{
	public struct GlyphRenderParameters
	{
		public Glyph Glyph;

		public int Advance;
	}
}
