/*
 * Builds a glyph map by asking the content manager for a TtfGlyphMapSource under the same resource
 * name. It then calls GetGlyphMap on the game thread through ContextMarshaller. DisableCaching is
 * called on the resource info on every read, even when the map comes back null.
 */
using Pulse.Graphics;
using Pulse.Text;

namespace Pulse.Content
{
	public class TtfGlyphMapReader : IContentTypeReader<TtfGlyphMap>
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public TtfGlyphMapReader() {}

		#region IContentTypeReader implementation

		public object ReadObject(TypeReaderContext context, object instance)
		{
			return ReadType(context, instance);
		}

		public TtfGlyphMap ReadType(TypeReaderContext context, object instance)
		{
			// Premultiplied alpha stays true unless the resource info is a TtfResourceInfo, whose
			// PremultAlpha then decides.
			bool premultAlpha = true;
			IThreadEnvironment environment = context.Support.Platform.GameThreadEnvironment;
			
			TtfResourceInfo info = context.ResourceInfo as TtfResourceInfo;
			if (info != null)
			{
				premultAlpha = info.PremultAlpha;
			}
			
			TtfGlyphMapSource mapSource = context.Support.ContentManager.Load<TtfGlyphMapSource>(context.ResourceInfo.Name);

			TtfGlyphMap glyphMap = null;
			ContextMarshaller.Marshal(environment,
			                          delegate
			                          {
				glyphMap = mapSource != null ? mapSource.GetGlyphMap(premultAlpha) : null;
			});
			
			context.ResourceInfo.DisableCaching(); 
			
			return glyphMap;
		}

		#endregion
	}
}
