/*
 * Decodes an image from the content stream with the image provider from the media providers,
 * returning null instead of failing when no such provider is registered.
 */
using Pulse.Images;
using Pulse.Media;

namespace Pulse.Content
{
	public class ImageReader : IContentTypeReader<Image>
	{
		#region IContentTypeReader

		public object ReadObject(TypeReaderContext context, object instance)
		{
			return ReadType(context, instance);
		}

		#endregion

		#region IContentTypeReader<Image>

		public Image ReadType(TypeReaderContext context, object instance)
		{
			var mediaProviders = context.Support.MediaProviders;
			var provider = mediaProviders.GetProvider<IImageProvider>();
			return provider == null ? null : provider.Decode(context.Stream);
		}

		#endregion
	}
}
