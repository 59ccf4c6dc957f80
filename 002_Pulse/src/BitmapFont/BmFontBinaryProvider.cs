/*
 * Parses a font from a binary layout that starts with an 8-byte signature. After skipped header
 * bytes come the line height, base line and a length-prefixed UTF-8 texture name. Counted glyph
 * and kerning records of 32-bit integers follow. GetFontResource expects the stream at the
 * signature, since it skips those 8 bytes itself. Disposing its BinaryReader also closes the
 * stream.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Pulse.BitmapFont
{
	public static class BmFontBinaryProvider
	{
		private const int IdLength = 8;

		public static bool IsCompatible(Stream st)
		{
			var res = true;
			var signature = new byte[] { (byte)'B', (byte)'I', (byte)'N', (byte)'F', (byte)'F', (byte)'O', (byte)'N', (byte)'T' };
			var buf = new byte[IdLength];
			// Advances the stream by the bytes read; a short read leaves zeros, which fail the
			// match.
			st.Read(buf, 0, IdLength);
			for (var i = 0; i < IdLength; i++)
			{
				res = res && (buf[i] == signature[i]);
			}
			return res;
		}

		public static BitmapFontResource GetFontResource(Stream st)
		{
			using (var reader = new BinaryReader(st))
			{
				reader.ReadBytes(IdLength);
				// Skips 5 bytes, then a block with a 16-bit length prefix that is read and
				// discarded.
				reader.Read(new byte[5], 0, 5);
				var length = reader.ReadInt16();
				var buffer = new byte[length];
				reader.Read(buffer, 0, length);
				var lineHeight = reader.ReadInt16();
				var baseLine = reader.ReadInt16();
				length = reader.ReadInt16();
				var textureName = new byte[length];
				reader.Read(textureName, 0, length);
				var texturePath = Encoding.UTF8.GetString(textureName, 0, textureName.Length);
				var glyphCount = reader.ReadInt32();
				var glyphs = new GlyphResource[glyphCount];
				for (var i = 0; i < glyphCount; i++)
				{
					var glyph = new GlyphResource
					{
						Id = reader.ReadInt32(),
						SourceRectangle = new Rectangle(reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32(), reader.ReadInt32()),
						Offset = new Point(reader.ReadInt32(), reader.ReadInt32()),
						XAdvance = reader.ReadInt32()
					};
					glyphs[i] = glyph;
				}
				var dictLength = reader.ReadInt32();
				var kernings = new Dictionary<uint, int>();
				for (var i = 0; i < dictLength; i++)
				{
					// Three 32-bit values per pair; the first two form the key, so ids 65 and 86
					// give 0x00410056. A repeated pair makes Add throw.
					kernings.Add((uint)((int)reader.ReadInt32() << 16 | (int)reader.ReadInt32()), reader.ReadInt32());
				}
				return new BitmapFontResource(texturePath, glyphs, kernings, baseLine, lineHeight);
			}
		}
	}
}
