using System.IO;
using System.Text;
using Pulse.BitmapFont;
using Pulse.TtfFont;

namespace Pulse.Media
{
	/// <summary>
	/// Reads the engine's fonts: bitmap fonts in the binary or the XML BMFont layout, and TrueType
	/// or OpenType fonts, which FreeType renders.
	/// </summary>
	public class DefaultFontProvider : IFontProvider
	{
		/// <summary>
		/// Null when the stream is no bitmap font, so that the reader tries TrueType next.
		/// </summary>
		public BitmapFontResource GetBitmapFontResource(Stream stream)
		{
			if (DefaultDecoderProvider.IsFormat(stream, BmFontBinaryProvider.IsCompatible))
				return BmFontBinaryProvider.GetFontResource(stream);
			if (DefaultDecoderProvider.IsFormat(stream, BmFontProvider.IsCompatible))
				return BmFontProvider.GetFontResource(stream);
			return null;
		}

		/// <summary>
		/// A font file starts with its sfnt version: 0x00010000 or "true" for TrueType, "OTTO" for
		/// OpenType, "ttcf" for a collection (its first face is used). Other data gives null.
		/// </summary>
		public TtfResource GetTtfResource(Stream stream)
		{
			stream.Seek(0, SeekOrigin.Begin);
			var data = stream.ToByteArray();
			var version = data.Length < 4 ? "" : Encoding.ASCII.GetString(data, 0, 4);
			if (version != "\0\u0001\0\0" && version != "true" && version != "OTTO" && version != "ttcf")
				return null;
			return new FreeTypeResource(data);
		}
	}
}
