/*
 * Loads a mesh: the resource provider parses primitive type, indices, vertices and frames from the
 * stream, and the texture the resource names is loaded through the content manager relative to the
 * mesh file's directory before both are combined into a Mesh.
 */
using Pulse.Graphics;
using Pulse.Media;
using Pulse.Resource.Mesh;

namespace Pulse.Content
{
	public class MeshReader : IContentTypeReader<Mesh>
	{
		#region IContentTypeReader

		public object ReadObject(TypeReaderContext context, object instance)
		{
			return ReadType(context, instance);
		}

		#endregion

		#region IContentTypeReader<Mesh>

		public Mesh ReadType(TypeReaderContext context, object instance)
		{
			var mediaProviders = context.Support.MediaProviders;
			var provider = mediaProviders.GetProvider<IResourceProvider>();
			var meshResource = provider.GetMeshResource(context.Stream);
			if (meshResource != null)
			{
				var manager = context.Support.ContentManager;
				var directory = manager.GetDirectoryName(context.ResourceInfo.Name);
				var textureName = manager.CombinePath(directory, meshResource.TextureName);
				// The texture result is passed to the Mesh without a null check.
				var texture = manager.Load<Texture2D>(textureName);

				return new Mesh(texture, meshResource.PrimitiveType,
					meshResource.Indices, meshResource.Vertices, meshResource.Frames);
			}
			return null;
		}

		#endregion
	}
}
