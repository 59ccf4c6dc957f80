using Pulse.Components;
using Pulse.Content;
using Pulse.Graphics;
using Pulse.Renderers;

namespace Pulse.Scene
{
	/// <summary>
	/// Renders a sprite tiled
	/// </summary>
	public class TileNode : SpriteRendererNode
	{
		/// <summary>
		/// The sprite name
		/// </summary>
		public string SpriteName;

		/// <summary>
		/// The property map for this node type
		/// </summary>
		public static readonly PropertyMap PropertyMap = RegisterProperties(new PropertyMap());
		
		/// <summary>
		/// Create a new instance
		/// </summary>
		/// <param name="game">giver game</param>
		/// <param name="manager">given content manager</param>
		public TileNode(Game game, IContentManager manager)
			: base(game, manager, new TileRenderer())
		{
		}

		/// <summary>
		/// Get property map for this node type
		/// </summary>
		/// <returns>The property map</returns>
		public override PropertyMap GetPropertyMap()
		{
			return PropertyMap;
		}

		/// <summary>
		/// Register node type specific properties
		/// </summary>
		/// <param name="map">Property map to register with</param>
		/// <returns>Same map as given in map</returns>
		protected static PropertyMap RegisterProperties(PropertyMap map)
		{
			// SpriteName is only read in OnInitialize, so changing it after initialization does
			// not reload the sprite sheet.
			map.Register<TileNode, string>("SpriteName", (o, v) => o.SpriteName = v, o => o.SpriteName);
			// Offset goes through TileRenderer, which is the base SpriteRenderer cast to
			// TileRenderer.
			map.Register<TileNode, Vector2D>("Offset", (o, v) => o.TileRenderer.Offset = v, o => o.TileRenderer.Offset);
			return SpriteRendererNode.RegisterProperties(map);
		}

		/// <summary>
		/// Gets the tile renderer
		/// </summary>
		public TileRenderer TileRenderer
		{
			// Returns the renderer passed to the base constructor; it is always a TileRenderer for
			// this node.
			get { return SpriteRenderer as TileRenderer; }
		}

		/// <summary>
		/// Init the sprite
		/// </summary>
		protected override void OnInitialize()
		{
			// Init sprite
			base.OnInitialize();
			// A null or empty name leaves the sprite sheet unset rather than calling Load.
			if (!string.IsNullOrEmpty(SpriteName))
				SpriteRenderer.SpriteFrameSheet = ContentManager.Load<SpriteFrameSheet>(SpriteName);
		}
	}
}
