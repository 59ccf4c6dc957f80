using System;
using Pulse.Components;
using Pulse.Content;
using Pulse.Graphics;
using Pulse.Graphics.Batching;
using Pulse.Renderers;

namespace Pulse.Scene
{
    /// <summary>
    /// Encapsulates a nine patch renderer. 
    /// </summary>
    public class NinePatchNode : SpriteRendererNode
    {
        /// <summary>
        /// The default node property map.
        /// </summary>
        public new static readonly PropertyMap PropertyMap = RegisterProperties(new PropertyMap());

        /// <summary>
        /// Initializes a new <see cref="NinePatchNode"/>. 
        /// </summary>
        public NinePatchNode(Game game, IContentManager manager) : base(game, manager, new NinePatchRenderer()) { }

        /// <summary>
        /// See <see cref="Node.GetPropertyMap"/>
        /// </summary>
        public override PropertyMap GetPropertyMap()
        {
            // This returns the map built for this type, which holds the nine-patch entries plus
            // the sprite renderer entries.
            return PropertyMap;
        }

        /// <summary>
        /// Registers the renderer property map. 
        /// </summary>
        protected new static PropertyMap RegisterProperties(PropertyMap map)
        {
            // SpriteName only stores the name; the sheet is loaded in OnInitialize, so a change
            // after that takes effect only on the next initialization.
            map.Register<NinePatchNode, String>("SpriteName", (o, v) => o.SpriteName = v, o => o.SpriteName, null);
            return SpriteRendererNode.RegisterProperties(map);
        }

        /// <summary>
        /// The name of the <see cref="SpriteFrameSheet"/> to load. 
        /// </summary>
        public String SpriteName;

        /// <summary>
        /// Gets the <see cref="NinePatchRenderer"/>. 
        /// </summary>
        public NinePatchRenderer NinePatchRenderer { get { return SpriteRenderer as NinePatchRenderer; } }

        /// <summary>
        /// See <see cref="Node.OnInitialize"/>
        /// </summary>
        protected override void OnInitialize()
        {
            base.OnInitialize();
            
            // With a null or empty SpriteName no sheet is loaded, and the sheet the renderer
            // already had stays in place.
            if (!String.IsNullOrEmpty(SpriteName))
            {
                SpriteRenderer.SpriteFrameSheet = ContentManager.Load<SpriteFrameSheet>(SpriteName);
            }
        }
    }
}
