using Pulse.Components;
using Pulse.Content;
using Pulse.Text;

namespace Pulse.Scene
{
	/// <summary>
	/// A node for rendering ttf text
	/// </summary>
	public class TtfTextEditNode : TextRendererEditNode
	{
		/// <summary>
		/// The property map for this node type
		/// </summary>
		public static readonly PropertyMap PropertyMap = RegisterProperties(new PropertyMap());

		/// <summary>
		/// The ttf font name
		/// </summary>
		public string FontName;

		/// <summary>
		/// True to use premultiplied alpha on glyphtures
		/// </summary>
		public bool PremultAlpha;

		/// <summary>
		/// The backing fields hold bold and size even before a glyph map exists, so values set from
		/// data before initialization are applied when the font loads.
		/// </summary>
		private bool _bold;
		private int _fontSize;
		private TtfGlyphMap _glyphMap;

		/// <summary>
		/// Create a new instance
		/// </summary>
		/// <param name="game">the game</param>
		/// <param name="contentManager">The content manager</param>
		public TtfTextEditNode(Game game, IContentManager contentManager)
			: base(game, contentManager)
		{
			PremultAlpha = true;
			// Goes through the property setter; with no glyph map yet it only stores 16 in the
			// field.
			FontSize = 16;
		}

		/// <summary>
		/// Get the node type specific property map
		/// </summary>
		/// <returns>the property map</returns>
		public override PropertyMap GetPropertyMap()
		{
			return PropertyMap;	
		}

		/// <summary>
		/// Register properties for the map
		/// </summary>
		/// <param name="map">the map</param>
		/// <returns>the map</returns>
		protected static PropertyMap RegisterProperties(PropertyMap map)
		{
			map.Register<TtfTextEditNode, string>("FontName", (o, v) => o.FontName = v, o => o.FontName);
			// The getter reads the field, so reading works whether or not a font is loaded.
			map.Register<TtfTextEditNode, int>("FontSize", (o, v) => o.FontSize = v, o => o._fontSize);
			map.Register<TtfTextEditNode, bool>("PremultAlpha", (o, v) => o.PremultAlpha = v, o => o.PremultAlpha);
			map.Register<TtfTextEditNode, bool>("Bold", (o, v) => o.Bold = v, o => o._bold);
			return TextRendererEditNode.RegisterProperties(map);
		}

		/// <summary>
		/// Gets or sets whether to draw bold
		/// </summary>
		public bool Bold
		{
			get { return _bold; }
			set
			{
				// Unchanged values skip the glyph map update.
				if (_bold != value)
				{
					_bold = value;
					// Before initialization there is no glyph map; the value is applied in
					// OnInitialize instead.
					if (_glyphMap != null)
						_glyphMap.Bold = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the font size
		/// </summary>
		public int FontSize
		{
			get { return _fontSize; }
			set
			{
				if (_fontSize != value)
				{
					_fontSize = value;
					if (_glyphMap != null)
						_glyphMap.Size = value;
				}
			}
		}

		/// <summary>
		/// Init the font when node is initialized
		/// </summary>
		protected override void OnInitialize()
		{
			// Load font
			base.OnInitialize();
			// No font name means no glyph map is loaded and RenderContext keeps whatever glyph map
			// it had.
			if (!string.IsNullOrEmpty(FontName))
			{
				_glyphMap = ContentManager.Load<TtfGlyphMap>(FontName);

				if (_glyphMap != null)
				{
					// Stored bold and size are applied before the map is handed to the render
					// context.
					_glyphMap.Bold = _bold;
					_glyphMap.Size = _fontSize;
					RenderContext.GlyphMap = _glyphMap;
				}
			}
		}

		/// <summary>
		/// Remove the font
		/// </summary>
		protected override void OnDeinitialize()
		{
			base.OnDeinitialize();
			// The context is detached before the glyph map is disposed so it never holds a
			// disposed map.
			RenderContext.GlyphMap = null;
			if (_glyphMap != null)
				_glyphMap.Dispose();
		}
	}
}
