/*
 * Reads an XML bitmap font description whose root element is font. XmlSerializer maps it onto the
 * FontFile classes, which are then turned into a BitmapFontResource. Only the first page's file
 * becomes the texture name, and a document without a chars element yields null. Kerning pairs use
 * the same first << 16 | second key as BmFontBinaryProvider.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace Pulse.BitmapFont
{
	public static class BmFontProvider
	{
		/// <summary>
		/// Reads nodes until the first element, skipping any declaration, comments or whitespace
		/// before it. Malformed XML stops the scan at the node reached, and an empty stream gives
		/// false. The stream is left advanced.
		/// </summary>
		public static bool IsCompatible(Stream st)
		{
			var xmlReader = XmlReader.Create(st);
			bool end;
			do
			{
				try
				{
					end = xmlReader.Read();
				}
				catch
				{
					break;
				}
			} while (xmlReader.NodeType != XmlNodeType.Element && end);
			return xmlReader.Name == "font";
		}

		/// <summary>
		/// The document needs a common element and at least one page, since both are read without
		/// checks.
		/// </summary>
		public static BitmapFontResource GetFontResource(Stream st)
		{
			using (var reader = XmlReader.Create(st))
			{
				var serializer = new XmlSerializer(typeof(FontFile));
				var file = (FontFile)serializer.Deserialize(reader);
				var textureName = file.Pages[0].File;
				var lineHeight = file.Common.LineHeight;
				var baseLine = file.Common.Base;
				var chars = file.Chars;
				if (chars != null)
				{
					var glyphs = new GlyphResource[chars.Count];
					for (var i = 0; i < chars.Count; i++)
					{
						var ch = chars[i];
						var g = new GlyphResource
						{
							Id = ch.Id,
							SourceRectangle = new Rectangle(ch.X, ch.Y, ch.Width, ch.Height),
							Offset = new Point(ch.XOffset, ch.YOffset),
							XAdvance = ch.XAdvance
						};
						glyphs[i] = g;
					}
					var kerningsDict = new Dictionary<uint, int>();
					var kernings = file.Kernings;
					if (kernings != null)
					{
						for (var i = 0; i < kernings.Count; i++)
						{
							var kerning = kernings[i];
							// A pair listed twice makes Add throw.
							kerningsDict.Add((uint)(kerning.First << 16 | kerning.Second), kerning.Amount);
						}
					}
					return new BitmapFontResource(textureName, glyphs, kerningsDict, baseLine, lineHeight);
				}
				return null;
			}
		}
	}

	/// <summary>
	/// Serializer map for the root element; Info is parsed but GetFontResource doesn't read it.
	/// </summary>
	[XmlRoot("font")]
	public class FontFile
	{
		[XmlElement("info")]
		public FontInfo Info { get; set; }
		[XmlElement("common")]
		public FontCommon Common { get; set; }
		[XmlArray("pages")]
		[XmlArrayItem("page")]
		public List<FontPage> Pages { get; set; }
		[XmlArray("chars")]
		[XmlArrayItem("char")]
		public List<FontChar> Chars { get; set; }
		[XmlArray("kernings")]
		[XmlArrayItem("kerning")]
		public List<FontKerning> Kernings { get; set; }
	}

	public class FontPage
	{
		[XmlAttribute("id")]
		public int Id { get; set; }
		[XmlAttribute("file")]
		public string File { get; set; }
	}

	/// <summary>
	/// One glyph entry; page and chnl are parsed but not copied into GlyphResource.
	/// </summary>
	public class FontChar
	{
		[XmlAttribute("id")]
		public int Id { get; set; }
		[XmlAttribute("x")]
		public int X { get; set; }
		[XmlAttribute("y")]
		public int Y { get; set; }
		[XmlAttribute("width")]
		public int Width { get; set; }
		[XmlAttribute("height")]
		public int Height { get; set; }
		[XmlAttribute("xoffset")]
		public int XOffset { get; set; }
		[XmlAttribute("yoffset")]
		public int YOffset { get; set; }
		[XmlAttribute("xadvance")]
		public int XAdvance { get; set; }
		[XmlAttribute("page")]
		public int Page { get; set; }
		[XmlAttribute("chnl")]
		public int Channel { get; set; }
	}

	public class FontKerning
	{
		[XmlAttribute("first")]
		public int First { get; set; }
		[XmlAttribute("second")]
		public int Second { get; set; }
		[XmlAttribute("amount")]
		public int Amount { get; set; }
	}
}
