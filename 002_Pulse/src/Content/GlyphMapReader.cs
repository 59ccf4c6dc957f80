/*
 * Builds a bitmap-font glyph map. The font provider parses the stream into a font resource, the
 * texture name in it is made relative to the font file's directory, the texture is loaded through
 * the content manager, and each glyph description becomes a Glyph bound to that texture. BuildType
 * is also called by the package content manager with resources read from a package.
 */
using System.Collections.Generic;
using Pulse.BitmapFont;
using Pulse.Graphics;
using Pulse.Media;
using Pulse.Text;

namespace Pulse.Content
{
	public class GlyphMapReader : IContentTypeReader<BitmapGlyphMap>
	{
		#region IContentTypeReader

		public object ReadObject(TypeReaderContext context, object instance)
		{
			return ReadType(context, instance);
		}

		#endregion

		#region IContentTypeReader<BitmapGlyphMap>

		public BitmapGlyphMap ReadType(TypeReaderContext context, object instance)
		{
			var mediaProviders = context.Support.MediaProviders;
			var provider = mediaProviders.GetProvider<IFontProvider>();
			var fontResource = provider.GetBitmapFontResource(context.Stream);
			// A null resource means the stream is not a bitmap font; returning null lets the
			// abstract glyph map reader fall back to TrueType.
			if (fontResource != null)
			{
				var manager = context.Support.ContentManager;
				//for bitmap sources
				var directory = manager.GetDirectoryName(context.ResourceInfo.Name);
				// Rewrites the name in place: a font at "fonts/ui.fnt" naming "ui.png" gets the
				// manager's combination of "fonts" and "ui.png".
				fontResource.TextureName = manager.CombinePath(directory, fontResource.TextureName);
				return BuildType(fontResource, manager);
			}
			return null;
		}

		/// <summary>
		/// Returns null when the resource is null or its texture cannot be loaded.
		/// </summary>
		public static BitmapGlyphMap BuildType(BitmapFontResource resource, IContentManager manager)
		{
			if (resource != null)
			{
				var texture = manager.Load<Texture2D>(resource.TextureName);
				if (texture != null)
				{
					var glyphsResource = resource.Glyphs;
					var glyphs = new Dictionary<int, Glyph>();
					for (int i = 0; i < glyphsResource.Length; i++)
					{
						var g = glyphsResource[i];
						// Each glyph's size is its horizontal advance by the font's line height; a
						// repeated glyph id overwrites the earlier entry.
						glyphs[g.Id] = new Glyph(texture, g.Id, g.SourceRectangle, g.Offset, new Size(g.XAdvance, resource.LineHeight));
					}
					return new BitmapGlyphMap(texture, glyphs, resource.Kernings, resource.BaseLine, resource.LineHeight);
				}
			}
			return null;
		}
		#endregion
	}
}
