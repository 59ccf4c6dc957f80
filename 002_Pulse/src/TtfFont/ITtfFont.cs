/*
 * Disposable font with a settable Size and Bold style, read-only line metrics, kerning between two
 * ints, and single or batched glyph rendering; RenderGlyphBatch returns the batch type that
 * FreeGlyphBatch accepts.
 */
using System;
using System.Collections.Generic;

namespace Pulse.TtfFont
{
	public interface ITtfFont : IDisposable
	{
		int Size
		{
			get;
			set;
		}

		int LineHeight
		{
			get;
		}

		int BaseOffset
		{
			get;
		}

		bool Bold
		{
			get;
			set;
		}

		int GetKerningValue(int first, int second);

		RenderedGlyph RenderGlyph(char character);

		IRenderedGlyphBatch RenderGlyphBatch(HashSet<uint> charSet, Size maxFreeSize);

		void FreeGlyphBatch(IRenderedGlyphBatch glyphBatch);

		bool ContainsGlyphs(SetArray<uint> charSet);
	}
}
