using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Pulse.Internal.NativeBindings.FreeType;

namespace Pulse.TtfFont
{
	/// <summary>
	/// A TrueType font rendered by FreeType: a face of its own, over the font's bytes, which stay
	/// pinned while it lives. Glyphs are rendered to 8-bit coverage by the engine's FreeType helper;
	/// a single glyph's bitmap is kept until the next one is rendered.
	/// </summary>
	internal sealed class FreeTypeFont : ITtfFont
	{
		/// <summary>
		/// The pixel size that a new font starts with, the text nodes' default.
		/// </summary>
		private const int DefaultSize = 16;

		private GCHandle _data;
		private IntPtr _library;
		private IntPtr _face;
		private int _size;
		private int _lineHeight;
		private int _baseOffset;
		private FT_EX_GlyphBatch _lastGlyph;

		public FreeTypeFont(byte[] data)
		{
			_data = GCHandle.Alloc(data, GCHandleType.Pinned);
			if (FT.FT_Init_FreeType(out _library) != 0
				|| FT.FT_New_Memory_Face(_library, _data.AddrOfPinnedObject(), (IntPtr)data.Length, IntPtr.Zero, out _face) != 0)
			{
				Dispose();
				throw new InvalidDataException("FreeType cannot open the font");
			}
			Size = DefaultSize;
		}

		public int Size
		{
			get { return _size; }
			set
			{
				FT.FT_Set_Pixel_Sizes(_face, 0, (uint)value);
				_size = value;
				FT.FT_EX_GetLineMetrics(_face, out _lineHeight, out _baseOffset);
			}
		}

		public int LineHeight
		{
			get { return _lineHeight; }
		}

		public int BaseOffset
		{
			get { return _baseOffset; }
		}

		public bool Bold { get; set; }

		/// <summary>
		/// In whole pixels; 0 when the font has no kerning for the pair.
		/// </summary>
		public int GetKerningValue(int first, int second)
		{
			Vector kerning;
			if (FT.FT_Get_Kerning(_face, (uint)first, (uint)second, FT.KERNING_DEFAULT, out kerning) != 0)
				return 0;
			return (int)((long)kerning.x >> 6);
		}

		public RenderedGlyph RenderGlyph(char character)
		{
			FreeLastGlyph();
			var descriptions = new FT_EX_GlyphDescription[1];
			FT.FT_EX_RenderGlyphBatch(_face, new uint[] { character }, 1, Bold, int.MaxValue, int.MaxValue, out _lastGlyph, descriptions);
			return new RenderedGlyph
			{
				Buffer = _lastGlyph.Buffer,
				Pitch = _lastGlyph.Pitch,
				Description = new RenderedGlyphBatch(_lastGlyph, descriptions).GetGlyphDescription(0)
			};
		}

		/// <summary>
		/// The batch holds the characters in the set's order, as many as fit in maxFreeSize.
		/// </summary>
		public IRenderedGlyphBatch RenderGlyphBatch(HashSet<uint> charSet, Size maxFreeSize)
		{
			var chars = charSet.ToArray();
			var descriptions = new FT_EX_GlyphDescription[chars.Length];
			FT_EX_GlyphBatch batch;
			int placed = FT.FT_EX_RenderGlyphBatch(_face, chars, chars.Length, Bold, maxFreeSize.Width, maxFreeSize.Height, out batch, descriptions);
			Array.Resize(ref descriptions, placed);
			return new RenderedGlyphBatch(batch, descriptions);
		}

		public void FreeGlyphBatch(IRenderedGlyphBatch glyphBatch)
		{
			var batch = (RenderedGlyphBatch)glyphBatch;
			FT.FT_EX_FreeGlyphBatch(ref batch._glyphBatch);
		}

		/// <summary>
		/// True when the face has a glyph for every character of the set.
		/// </summary>
		public bool ContainsGlyphs(SetArray<uint> charSet)
		{
			return charSet.Array.All(character => FT.FT_Get_Char_Index(_face, (UIntPtr)character) != 0);
		}

		private void FreeLastGlyph()
		{
			if (_lastGlyph.Buffer != IntPtr.Zero)
				FT.FT_EX_FreeGlyphBatch(ref _lastGlyph);
		}

		public void Dispose()
		{
			FreeLastGlyph();
			if (_face != IntPtr.Zero)
				FT.FT_Done_Face(_face);
			if (_library != IntPtr.Zero)
				FT.FT_Done_FreeType(_library);
			_face = _library = IntPtr.Zero;
			if (_data.IsAllocated)
				_data.Free();
		}
	}
}
