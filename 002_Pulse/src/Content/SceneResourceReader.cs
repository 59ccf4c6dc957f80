/*
 * Parses a scene description from the content stream through the resource provider without
 * building any nodes; the node reader loads this type and builds scenes from it.
 */
using Pulse.Media;
using Pulse.Resource.SceneJson;

namespace Pulse.Content
{
	public class SceneResourceReader : IContentTypeReader<SceneResource>
	{
		#region IContentTypeReader

		public object ReadObject(TypeReaderContext context, object instance)
		{
			return ReadType(context, instance);
		}

		#endregion

		#region IContentTypeReader<SceneResource>

		public SceneResource ReadType(TypeReaderContext context, object instance)
		{
			var mediaProviders = context.Support.MediaProviders;
			var provider = mediaProviders.GetProvider<IResourceProvider>();
			return provider.GetSceneResource(context.Stream);
		}

		#endregion
	}
}
