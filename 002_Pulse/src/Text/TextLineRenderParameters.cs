/*
 * One line: its glyphs, texture, line advance and bounds.
 */
using Pulse.Graphics;

namespace Pulse.Text
{
	public struct TextLineRenderParameters
	{
		public GlyphRenderParameters[] Glyphs;

		public Texture2D Texture;

		public int LineAdvance;

		public Size Bounds;
	}
}
