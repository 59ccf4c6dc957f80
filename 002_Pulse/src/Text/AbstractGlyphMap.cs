using Pulse.Graphics;

namespace Pulse.Text
{
	/// <summary>
	/// Glyphs of one font in one texture.
	/// </summary>
	public abstract class AbstractGlyphMap : Disposable
	{
		public abstract Texture2D Texture { get; }

		public abstract int LineHeight { get; }

		public abstract int BaseLine { get; }

		/// <summary>
		/// Null when the font has no glyph for the character.
		/// </summary>
		public abstract Glyph GetGlyph(char character);

		/// <summary>
		/// Extra advance between the two characters, 0 for most pairs.
		/// </summary>
		public abstract int GetKerning(char first, char second);
	}
}
