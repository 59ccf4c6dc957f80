using System.Collections.Generic;

namespace Pulse.Text
{
	/// <summary>
	/// A glyph map with the spacing rules a text is laid out with. A glyph takes its advance when
	/// UseAdvance is set, else the width of its picture; LetterSpacing is added after each glyph,
	/// and with UseKerning the pair kerning too. A line takes the map's line height plus LineSpacing.
	/// </summary>
	public class GlyphMapRenderContext : Disposable
	{
		internal AbstractGlyphMap _glyphMap;
		internal bool _useKerning;
		internal bool _useAdvance;
		internal int _letterSpacing;
		internal int _lineSpacing;

		public AbstractGlyphMap GlyphMap
		{
			get { return _glyphMap; }
			set { _glyphMap = value; }
		}

		public bool UseKerning
		{
			get { return _useKerning; }
			set { _useKerning = value; }
		}

		public bool UseAdvance
		{
			get { return _useAdvance; }
			set { _useAdvance = value; }
		}

		public int LetterSpacing
		{
			get { return _letterSpacing; }
			set { _letterSpacing = value; }
		}

		public int LineSpacing
		{
			get { return _lineSpacing; }
			set { _lineSpacing = value; }
		}

		/// <summary>
		/// Lays one line out; characters the map lacks are left out. With no glyph map the line is
		/// empty; an empty text still takes a line's height.
		/// </summary>
		public TextLineRenderParameters GetRenderParameters(string text)
		{
			var result = new TextLineRenderParameters { Glyphs = new GlyphRenderParameters[0] };
			if (_glyphMap == null)
				return result;

			text = text ?? string.Empty;
			var glyphs = new List<GlyphRenderParameters>(text.Length);
			var width = 0;
			for (var i = 0; i < text.Length; i++)
			{
				var glyph = _glyphMap.GetGlyph(text[i]);
				if (glyph == null)
					continue;
				var advance = (_useAdvance ? glyph.Size.Width : glyph.SourceRectangle.Width) + _letterSpacing;
				if (_useKerning && i + 1 < text.Length)
					advance += _glyphMap.GetKerning(text[i], text[i + 1]);
				glyphs.Add(new GlyphRenderParameters { Glyph = glyph, Advance = advance });
				width += advance;
			}
			result.Glyphs = glyphs.ToArray();
			result.Texture = _glyphMap.Texture;
			result.LineAdvance = _glyphMap.LineHeight + _lineSpacing;
			result.Bounds = new Size(width, _glyphMap.LineHeight);
			return result;
		}

		protected override void Dispose(bool disposing)
		{
			_glyphMap = null;
		}
	}
}
