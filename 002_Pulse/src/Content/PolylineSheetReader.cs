/*
 * Reads a polyline sheet by handing the content stream straight to the resource provider; whatever
 * the provider returns, including null, is the result.
 */
using Pulse.Graphics;
using Pulse.Media;

namespace Pulse.Content
{
	public class PolylineSheetReader : IContentTypeReader<PolylineSheet>
	{
		#region IContentTypeReader

		public object ReadObject(TypeReaderContext context, object instance)
		{
			return ReadType(context, instance);
		}

		#endregion

		#region IContentTypeReader<PolylineSheet>

		public PolylineSheet ReadType(TypeReaderContext context, object instance)
		{
			var mediaProviders = context.Support.MediaProviders;
			var provider = mediaProviders.GetProvider<IResourceProvider>();
			return provider.GetPolylineSheet(context.Stream);
		}

		#endregion
	}
}
