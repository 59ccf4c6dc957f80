/*
 * Loads a skinned mesh the same way as a plain mesh, but the provider also supplies skinned vertex
 * data and bone vertices. The texture name in the resource is resolved against the mesh file's
 * directory and loaded before the SkinnedMesh is constructed.
 */
using Pulse.Graphics;
using Pulse.Media;
using Pulse.Resource.SkinnedMesh;

namespace Pulse.Content
{
	public class SkinnedMeshReader : IContentTypeReader<SkinnedMesh>
	{
		#region IContentTypeReader

		public object ReadObject(TypeReaderContext context, object instance)
		{
			return ReadType(context, instance);
		}

		#endregion

		#region IContentTypeReader<SkinnedMesh>

		public SkinnedMesh ReadType(TypeReaderContext context, object instance)
		{
			var mediaProviders = context.Support.MediaProviders;
			var provider = mediaProviders.GetProvider<IResourceProvider>();
			var meshResource = provider.GetSkinnedMeshResource(context.Stream);
			if (meshResource != null)
			{
				var manager = context.Support.ContentManager;
				// Example: a mesh at "chars/hero.mesh" naming "hero.png" loads the manager's
				// combination of "chars" and "hero.png".
				var directory = manager.GetDirectoryName(context.ResourceInfo.Name);
				var textureName = manager.CombinePath(directory, meshResource.TextureName);
				var texture = manager.Load<Texture2D>(textureName);

				
				return new SkinnedMesh(texture, meshResource.PrimitiveType,
					meshResource.Indices, meshResource.SkinnedMeshVertices, meshResource.BoneVertices, meshResource.Frames);
			}
			return null;
		}

		#endregion
	}
}
