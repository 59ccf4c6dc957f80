/*
 * Renders multiline text with a bitmap glyph map chosen by font name, exposing FontName through a
 * static property map. The named glyph map is loaded into the render context on initialize and
 * cleared on deinitialize.
 */
using Pulse.Components;

namespace Pulse.Scene
{
    public class MultilineBitmapTextNode : MultilineTextRendererNode
    {
        /// <summary>
        /// Built once and shared by every instance, since GetPropertyMap returns this field.
        /// </summary>
        public static readonly PropertyMap PropertyMap = RegisterProperties(new PropertyMap());

        public MultilineBitmapTextNode(Game game, Content.IContentManager manager)
            : base(game, manager)
        {

        }

        public string FontName;

        #region Property Registration

        public override PropertyMap GetPropertyMap()
        {
            return PropertyMap;
        }

        protected static PropertyMap RegisterProperties(PropertyMap map)
        {
            map.Register<MultilineBitmapTextNode, string>("FontName",
                    (o, v) => { o.FontName = v; },
                    (o) => { return o.FontName; },
                    null);

            // The inherited properties are added to the same map, so it holds both FontName and
            // the base node's properties.
            return MultilineTextRendererNode.RegisterProperties(map);
        }

        #endregion

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // A null or empty FontName skips loading and leaves the existing GlyphMap in place.
            if (!string.IsNullOrEmpty(FontName))
                RenderContext.GlyphMap = ContentManager.Load<Pulse.Text.BitmapGlyphMap>(FontName);
        }

        protected override void OnDeinitialize()
        {
            base.OnDeinitialize();

            // The GlyphMap is cleared after the base deinitializes, whether or not a font was
            // loaded.
            RenderContext.GlyphMap = null;
        }
    }
}
