/*
 * Builds a scene node tree by loading the scene description under the same name through the
 * content manager and running it through a scene builder.
 */
using Pulse.Resource.SceneJson;
using Pulse.Scene;
using Pulse.Scene.Builders;

namespace Pulse.Content
{
	public class NodeReader : IContentTypeReader<Node>
	{
		#region IContentTypeReader

		public object ReadObject(TypeReaderContext context, object instance)
		{
			return ReadType(context, instance);
		}

		#endregion

		#region IContentTypeReader<Node>

		public Node ReadType(TypeReaderContext context, object instance)
		{
			Node result = null;
			var sceneResource = context.Support.ContentManager.Load<SceneResource>(context.ResourceInfo.Name);
			if (sceneResource != null)
			{
				var directory = context.Support.ContentManager.GetDirectoryName(context.ResourceInfo.Name);
				// Wrapping the manager with the scene's directory lets names inside the scene
				// resolve relative to the scene file, with the bare name as the fallback.
				var manager = new ContentManagerWraper(context.Support.ContentManager, directory);
				var sceneBuilder = new SceneBuilder(context.Support.Game, manager);

				result = sceneBuilder.BuildScene<Node>(sceneResource);
				// Caching is disabled on this request's resource info only after a tree was built.
				context.ResourceInfo.DisableCaching();
			}
			return result;
		}

		#endregion
	}
}
