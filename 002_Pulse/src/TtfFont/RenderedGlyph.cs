using System;

namespace Pulse.TtfFont
{
	/// <summary>
	/// One glyph rendered to 8-bit coverage: Description.GlyphSizeWidth x GlyphSizeHeight pixels,
	/// rows Pitch bytes apart, valid until the font renders again.
	/// </summary>
	public struct RenderedGlyph
	{
		public IntPtr Buffer;
		public int Pitch;
		public GlyphDescription Description;
	}
}
