/*
 * Holds a parsed bitmap font: glyphs, kerning amounts keyed by two character ids packed as first
 * << 16 | second, line metrics, and a texture name that stays writable after construction.
 */
using System.Collections.Generic;

namespace Pulse.BitmapFont
{
	public class BitmapFontResource
	{
		public readonly GlyphResource[] Glyphs;
		public readonly Dictionary<uint, int> Kernings;
		public readonly int BaseLine;
		public readonly int LineHeight;
		public string TextureName;

		public BitmapFontResource(string textureName, GlyphResource[] glyphs, Dictionary<uint, int> kernings, int baseLine, int lineHeight)
		{
			TextureName = textureName;
			Glyphs = glyphs;
			Kernings = kernings;
			BaseLine = baseLine;
			LineHeight = lineHeight;
		}
	}
}
