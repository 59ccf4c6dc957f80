/*
 * Reads a TtfResource straight from the content stream by handing it to the IFontProvider
 * registered in the media providers. Whatever the provider returns is passed on unchanged.
 */
using Pulse.Media;
using Pulse.TtfFont;

namespace Pulse.Content
{
	public class TtfResourceReader : IContentTypeReader<TtfResource>
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public TtfResourceReader() {}

		#region IContentTypeReader implementation

		public object ReadObject(TypeReaderContext context, object instance)
		{
			return ReadType(context, instance);
		}

		public TtfResource ReadType(TypeReaderContext context, object instance)
		{
			MediaProviders mediaProviders = context.Support.MediaProviders;
			IFontProvider fontProvider = mediaProviders.GetProvider<IFontProvider>();
			
			return fontProvider.GetTtfResource(context.Stream);
		}
		#endregion
	}
}
