/*
 * Draws only those drawable children whose world bounding rectangle intersects WorldCullRect. A
 * skipped child's Draw is not called at all.
 */
using JetBrains.Annotations;
using Pulse.Components;
using Pulse.Graphics.Batching;

namespace Pulse.Scene
{
	[PublicAPI]
	public class CullingNode : BaseNode
	{
		public Rectangle WorldCullRect;

		public CullingNode(Game game) : base(game)
		{
		}

		public static readonly PropertyMap PropertyMap = RegisterProperties(new PropertyMap());

		public override PropertyMap GetPropertyMap()
		{
			return PropertyMap;
		}

		protected static PropertyMap RegisterProperties(PropertyMap map)
		{
			map.Register<CullingNode, Rectangle>("WorldCullRect", (o, r) => o.WorldCullRect = r, o => o.WorldCullRect, default(Rectangle));
			return BaseNode.RegisterProperties(map);
		}
		
		/// <inheritdoc />
		public override void Draw(GameTime time, Batcher batcher)
		{
			Components<BaseNode> components = DrawableCollection.Components;
			int count = components.Count;
			if (count > 0)
			{
				BaseNode[] nodes = components.Collection;
				// The integer cull rectangle is converted to float once per frame for the
				// intersection test.
				var cullingRectF = new RectangleF(WorldCullRect.X, WorldCullRect.Y, WorldCullRect.Width, WorldCullRect.Height);
				for (int i = 0; i < count; i++)
				{
					BaseNode node = nodes[i];
					RectangleF worldRect;
					// Each child's world rectangle is built from its world position, origin, local
					// BoundingRect and world transform.
					RectangleF.BoundingRectangle(node.TransformModel.worldPosition, node.TransformModel.origin, node.BoundingRect, node.TransformModel.worldTransform, out worldRect);
					if (RectangleF.Intersecting(ref cullingRectF, ref worldRect))
					{
						node.Draw(time, batcher);
					}
				}
			}
		}
	}
}
