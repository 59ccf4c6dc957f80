using Pulse.Components;
using Pulse.Content;
using Pulse.Graphics.Batching;
using Pulse.Renderers;

namespace Pulse.Scene
{
	/// <summary>
	/// A textured quad
	/// </summary>
	public class TextureRendererNode : Node
	{
		/// <summary>
		/// The texture renderer
		/// </summary>
		public readonly TextureRenderer TextureRenderer;

		/// <summary>
		/// The property map
		/// </summary>
		public static readonly PropertyMap PropertyMap = RegisterProperties(new PropertyMap());

		/// <summary>
		/// Create a new instance
		/// </summary>
		/// <param name="game">the game</param>
		/// <param name="manager">The content manager</param>
		public TextureRendererNode(Game game, IContentManager manager)
			: base(game, manager)
		{
			// The renderer is created per node and is the target of every registered property.
			TextureRenderer = new TextureRenderer();
		}

		/// <summary>
		/// Get the property map
		/// </summary>
		/// <returns>the property map</returns>
		public override PropertyMap GetPropertyMap()
		{
			return PropertyMap;
		}

		/// <summary>
		/// Register properties
		/// </summary>
		/// <param name="map">The map to register properties in</param>
		/// <returns>the map given in map after config</returns>
		protected static PropertyMap RegisterProperties(PropertyMap map)
		{
			// Each property forwards to the TextureRenderer, so data-driven scenes configure the
			// quad without touching the renderer type.
			map.Register<TextureRendererNode, StretchMode>("StretchMode", (o, v) => o.TextureRenderer.StretchMode = v, o => o.TextureRenderer.StretchMode);
			// StretchDirection defaults to Both when not given.
			map.Register<TextureRendererNode, StretchDirection>("StretchDirection", (o, v) => o.TextureRenderer.StretchDirection = v, o => o.TextureRenderer.StretchDirection, StretchDirection.Both);
			// Offset is stored as the renderer's SourceOffset, so the property name differs from
			// the renderer member.
			map.Register<TextureRendererNode, Vector2D>("Offset", (o, v) => o.TextureRenderer.SourceOffset = v, o => o.TextureRenderer.SourceOffset);
			map.Register<TextureRendererNode, Size>("SourceDimension", (o, v) => o.TextureRenderer.SourceDimension = v, o => o.TextureRenderer.SourceDimension);
			map.Register<TextureRendererNode, Size>("Size", (o, v) => o.TextureRenderer.Size = v, o => o.TextureRenderer.Size);
			// Base node properties are added after these, into the same map.
			return Node.RegisterProperties(map);
		}

		/// <summary>
		/// draw yourself in the batcher batch
		/// </summary>
		/// <param name="time">gametime</param>
		/// <param name="batcher">the spritebatcher</param>
		protected override void DrawSelf(GameTime time, Batcher batcher)
		{
			// The quad is drawn with the world transform and color through the quad batcher.
			TextureRenderer.Draw(
				TransformModel.worldPosition, 
				TransformModel.origin, 
				TransformModel.worldTransform, 
				TransformModel.worldColor, 
                batcher.UseQuadBatcher()
			);
		}
	}
}
