using System.Collections.Generic;
using Pulse.Graphics;

namespace Pulse.Text
{
	/// <summary>
	/// Glyph map of a bitmap font: the glyphs by character code, and kernings keyed by
	/// first &lt;&lt; 16 | second.
	/// </summary>
	public class BitmapGlyphMap : AbstractGlyphMap
	{
		private readonly Texture2D _texture;
		private readonly Dictionary<int, Glyph> _glyphs;
		private readonly Dictionary<uint, int> _kernings;
		private readonly int _baseLine;
		private readonly int _lineHeight;

		/// <summary>
		/// The map holds a reference on the texture until it is disposed.
		/// </summary>
		public BitmapGlyphMap(Texture2D texture, Dictionary<int, Glyph> glyphs, Dictionary<uint, int> kernings, int baseLine, int lineHeight)
		{
			_texture = texture;
			_texture.AddReference();
			_glyphs = glyphs;
			_kernings = kernings;
			_baseLine = baseLine;
			_lineHeight = lineHeight;
		}

		public override Texture2D Texture
		{
			get { return _texture; }
		}

		public override int LineHeight
		{
			get { return _lineHeight; }
		}

		public override int BaseLine
		{
			get { return _baseLine; }
		}

		public override Glyph GetGlyph(char character)
		{
			Glyph glyph;
			_glyphs.TryGetValue(character, out glyph);
			return glyph;
		}

		public override int GetKerning(char first, char second)
		{
			int amount;
			_kernings.TryGetValue((uint)(first << 16 | second), out amount);
			return amount;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				_texture.Release();
		}
	}
}
