/*
 * Draws a mesh node by handing the node's cached world position, origin, world transform and world
 * color from its TransformModel to a MeshRenderer, which draws into the batcher's primitive
 * batcher. A single static property map exposes "MeshFrame" for name-based access and chains to
 * the base Node registrations.
 */
using Pulse.Renderers;
using Pulse.Components;
using Pulse.Graphics.Batching;
using Pulse.Content;

namespace Pulse.Scene
{
	public class MeshRendererNode : Node
	{
		public readonly MeshRenderer MeshRenderer;

		/// <summary>
		/// Built once when the type initializes and shared by every instance; GetPropertyMap
		/// returns this same object.
		/// </summary>
		public static readonly PropertyMap PropertyMap =
			RegisterProperties(new PropertyMap());

		public MeshRendererNode(Game game, IContentManager manager)
			: base(game, manager)
		{
			MeshRenderer = new MeshRenderer();
		}

		public override PropertyMap GetPropertyMap()
		{
			return PropertyMap;
		}

		protected static PropertyMap RegisterProperties(PropertyMap map)
		{
			map.Register<MeshNode, MeshFrame>("MeshFrame",
				(o, v) => o.MeshRenderer.MeshFrame = v,
				o => o.MeshRenderer.MeshFrame,
				default(MeshFrame));
			// Chaining to the base registration makes the base node's properties resolvable
			// through this map as well.
			return Node.RegisterProperties(map);
		}

		protected override void DrawSelf(GameTime time, Batcher batcher)
		{
			// Reads the world values already stored on TransformModel rather than computing them
			// here.
			MeshRenderer.Draw(
				TransformModel.worldPosition,
				TransformModel.origin,
				TransformModel.worldTransform,
				TransformModel.worldColor,
				batcher.UsePrimitiveBatcher());
		}
	}
}
