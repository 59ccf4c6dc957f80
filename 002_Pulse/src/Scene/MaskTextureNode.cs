/*
 * Binds a texture named by TextureName to the inherited mask model. The texture is loaded through
 * the content manager after base initialization and cleared after base deinitialization.
 */
using Pulse.Components;

namespace Pulse.Scene
{
    public class MaskTextureNode : MaskModelNode
    {
        public static readonly PropertyMap PropertyMap = RegisterProperties(new PropertyMap());

        public string TextureName;

        public MaskTextureNode(Game game, Pulse.Content.IContentManager manager) : base(game, manager)
        {
        }

        public override PropertyMap GetPropertyMap()
        {
            return PropertyMap;
        }

        /// <summary>
        /// Registers this type's TextureName, then hands the same map to the base registration, so
        /// one static map holds both this type's properties and its base's.
        /// </summary>
        protected static Pulse.Components.PropertyMap RegisterProperties(Pulse.Components.PropertyMap map)
        {
            map.Register<MaskTextureNode, string>("TextureName", delegate (MaskTextureNode o, string v) { o.TextureName = v; }, delegate (MaskTextureNode o) { return o.TextureName; }, null);

            return MaskModelNode.RegisterProperties(map);
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();

            // A null or empty name leaves MaskTexture unchanged.
            if (!string.IsNullOrEmpty(TextureName))
            {
                MaskModel.MaskTexture = ContentManager.Load<Pulse.Graphics.Texture2D>(TextureName);
            }
        }

        protected override void OnDeinitialize()
        {
            base.OnDeinitialize();

            MaskModel.MaskTexture = null;
        }
    }
}
