using Pulse.Components;
using Pulse.Content;
using Pulse.Text;

namespace Pulse.Scene
{
	/// <summary>
	/// A node for rendering one line of text with a bitmap font
	/// </summary>
	public class BitmapTextNode : TextRendererNode
	{
		/// <summary>
		/// The property map for this node type
		/// </summary>
		public static readonly PropertyMap PropertyMap = RegisterProperties(new PropertyMap());

		/// <summary>
		/// The bitmap font name
		/// </summary>
		public string FontName;

		public BitmapTextNode(Game game, IContentManager contentManager)
			: base(game, contentManager)
		{
		}

		public override PropertyMap GetPropertyMap()
		{
			return PropertyMap;
		}

		protected static PropertyMap RegisterProperties(PropertyMap map)
		{
			map.Register<BitmapTextNode, string>("FontName", (o, v) => o.FontName = v, o => o.FontName);
			return TextRendererNode.RegisterProperties(map);
		}

		protected override void OnInitialize()
		{
			base.OnInitialize();
			// No font name loads no font, and the glyph map already held stays.
			if (!string.IsNullOrEmpty(FontName))
				RenderContext.GlyphMap = ContentManager.Load<BitmapGlyphMap>(FontName);
		}

		protected override void OnDeinitialize()
		{
			base.OnDeinitialize();
			RenderContext.GlyphMap = null;
		}
	}
}
