/*
 * Draws a scene node through the sprite renderer it wraps, and exposes that renderer's frame,
 * alignment and size as named properties. One static PropertyMap is built when the type loads.
 * RegisterProperties adds four entries to it and then chains to Node's registration, so the base
 * properties are included too. GetPropertyMap returns that shared map. When drawing, the transform
 * model's world values go to the renderer along with the batcher's quad batcher.
 */
using OpenTK;
using Pulse.Renderers;
using Pulse.Content;
using Pulse.Graphics;
using Pulse.Graphics.Batching;
using Pulse.Components;
using Pulse.Events;

namespace Pulse.Scene
{
	public class SpriteRendererNode : Node
	{
		public readonly AbstractSpriteRenderer SpriteRenderer;

		protected SpriteRendererNode(Game game, IContentManager manager, AbstractSpriteRenderer spriteRenderer)
			: base(game, manager)
		{
			SpriteRenderer = spriteRenderer;
		}

		public override PropertyMap GetPropertyMap()
		{
			return PropertyMap;
		}

		#region registration stuff

		public readonly static PropertyMap PropertyMap = RegisterProperties(new PropertyMap());

		protected static PropertyMap RegisterProperties(PropertyMap map)
		{
			// Each entry pairs a name with a setter and a getter that forward to SpriteRenderer,
			// plus a default value. They therefore need SpriteRenderer to be non-null.
			map.Register<SpriteRendererNode, int>(
				"Frame",
				(o, v) => o.SpriteRenderer.Frame = v,
				o => o.SpriteRenderer.Frame,
				0);

			map.Register<SpriteRendererNode, HAlignment>(
				"HAlignment",
				(o, v) => o.SpriteRenderer.HorizontalAlignment = v,
				o => o.SpriteRenderer.HorizontalAlignment,
				HAlignment.None);

			map.Register<SpriteRendererNode, VAlignment>(
				"VAlignment",
				(o, v) => o.SpriteRenderer.VerticalAlignment = v,
				o => o.SpriteRenderer.VerticalAlignment,
				VAlignment.None);

			map.Register<SpriteRendererNode, Size>(
				"Size",
				(o, v) => o.SpriteRenderer.Size = v,
				o => o.SpriteRenderer.Size,
				default(Size));

			return Node.RegisterProperties(map);
		}
		#endregion

		protected override void DrawSelf(GameTime time, Batcher batcher)
		{
			// Position, origin, transform and colour all come from the world-space transform
			// model, so parent transforms apply to the sprite.
			SpriteRenderer.Draw(TransformModel.worldPosition, TransformModel.origin, TransformModel.worldTransform, TransformModel.worldColor, batcher.UseQuadBatcher());
		}
	}
}
