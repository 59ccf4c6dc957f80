using System.Xml.Serialization;

namespace Pulse.BitmapFont
{
	/// <summary>
	/// The "common" element of a BMFont file: line height and base line in pixels.
	/// </summary>
	public class FontCommon
	{
		[XmlAttribute("lineHeight")]
		public int LineHeight { get; set; }
		[XmlAttribute("base")]
		public int Base { get; set; }
	}

	/// <summary>
	/// The "info" element of a BMFont file (face, size, style); the font reader uses none of it.
	/// </summary>
	public class FontInfo
	{
	}
}
