/*
 * A sprite renderer node built around a plain SpriteRenderer, whose sprite frame sheet is loaded
 * by SpriteName when the node initializes. Its property map adds SpriteName plus the renderer's
 * stretch mode and stretch direction, defaulting to None and Both, and then chains to
 * SpriteRendererNode's registrations.
 */
using Pulse.Components;
using Pulse.Content;
using Pulse.Graphics;
using Pulse.Renderers;

namespace Pulse.Scene
{
    public class SpriteNode : SpriteRendererNode
    {
        public readonly new static PropertyMap PropertyMap = RegisterProperties(new PropertyMap());

        public string SpriteName;

        public SpriteNode(Game game, IContentManager manager) :
            base(game, manager, new SpriteRenderer())
        {
        }       

        public override PropertyMap GetPropertyMap()
        {
            return PropertyMap;
        }

        protected new static PropertyMap RegisterProperties(PropertyMap map)
        {
            map.Register<SpriteNode,string>("SpriteName",
               (o, v) => o.SpriteName = v, o => o.SpriteName);

            map.Register<SpriteNode, StretchMode>("StretchMode",
              (o, v) => o.NormalSpriteRenderer.StretchMode = v, o => o.NormalSpriteRenderer.StretchMode,
              StretchMode.None);

            map.Register<SpriteNode, StretchDirection>("StretchDirection",
                (o, v) => o.NormalSpriteRenderer.StretchDirection = v, o => o.NormalSpriteRenderer.StretchDirection,
                StretchDirection.Both);


            return SpriteRendererNode.RegisterProperties(map);
        }

        public SpriteRenderer NormalSpriteRenderer
        {
            // Returns SpriteRenderer as a plain SpriteRenderer, or null when it is of another
            // type, because the cast uses as.
            get { return SpriteRenderer as SpriteRenderer; }
        }

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // A null or empty name leaves the sheet unset. SpriteName must be set before
            // initialization to take effect.
            if(!string.IsNullOrEmpty(SpriteName))
            {
                SpriteRenderer.SpriteFrameSheet = ContentManager.Load<SpriteFrameSheet>(SpriteName);
            }

        }
       
    }
}
