/*
 * Scene node that loads a 2D texture by its registered TextureName property into its texture
 * renderer on initialization and clears it on deinitialization.
 */
using Pulse.Components;
using Pulse.Content;
using Pulse.Graphics;

namespace Pulse.Scene
{
    public class TextureNode : TextureRendererNode
    {
        public static readonly PropertyMap PropertyMap = RegisterProperties(new PropertyMap());

        public string TextureName;

        public TextureNode(Game game, IContentManager manager) : base(game, manager) { }

        public override PropertyMap GetPropertyMap()
        {
            return PropertyMap;
        }

        protected static PropertyMap RegisterProperties(PropertyMap map)
        {
            map.Register<TextureNode, string>("TextureName",
                (o, v) => o.TextureName = v,
                o => o.TextureName);

            // Chaining to the base registration adds the inherited properties to the same map, so
            // one map serves this type.
            return TextureRendererNode.RegisterProperties(map);
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // A null or empty name skips loading and leaves the renderer's texture as the base
            // initialization left it.
            if (!string.IsNullOrEmpty(TextureName))
            {
                TextureRenderer.Texture = ContentManager.Load<Texture2D>(TextureName);
            }
        }

        protected override void OnDeinitialize()
        {
            base.OnDeinitialize();

            // Drops the loaded texture reference once deinitialized.
            TextureRenderer.Texture = null;
        }
    }
}
