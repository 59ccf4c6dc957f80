/*
 * Wraps a TtfResource, loaded through the content manager under the same resource name, together
 * with the platform in a TtfGlyphMapSource. A missing font resource yields null.
 */
using Pulse.Text;
using Pulse.TtfFont;

namespace Pulse.Content
{
	public class TtfGlyphMapSourceReader : IContentTypeReader<TtfGlyphMapSource>
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public TtfGlyphMapSourceReader() {}

		#region IContentTypeReader implementation

		public object ReadObject(TypeReaderContext context, object instance)
		{
			return ReadType(context, instance);
		}

		public TtfGlyphMapSource ReadType(TypeReaderContext context, object instance)
		{
			TtfResource resource = context.Support.ContentManager.Load<TtfResource>(context.ResourceInfo.Name);
			return resource != null ? new TtfGlyphMapSource(resource, context.Support.Platform) : null;
		}

		#endregion
	}
}
