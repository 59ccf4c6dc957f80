/*
 * Particle renderer node whose sprite sheet, color mask, flags and particle limit come from
 * registered properties. They are read only in OnInitialize, which creates the EmotionParticles
 * and the layer built from it. OnDeinitialize disposes them again.
 */
using JetBrains.Annotations;
using Pulse.Components;
using Pulse.Particles.Emotion;

namespace Pulse.Scene
{
    [PublicAPI]
    public class EmotionParticleNode : EmotionParticleRendererNode
    {
        // ReSharper disable InconsistentNaming
        public ParticlesFlags ParticlesFlags;
        public int MaxParticlesCount;
        public string SpriteName;
        public string ColorMaskName;

        // ReSharper restore InconsistentNaming

        private EmotionParticles _emotionParticles;

        public EmotionParticleNode(Game game, Content.IContentManager manager) : base(game, manager)
        {
            // The constructor sets ParticlesFlags.Default, while the registered property default
            // is 0.
            ParticlesFlags = ParticlesFlags.Default;
        }

        public static readonly PropertyMap PropertyMap = RegisterProperties(new PropertyMap());

        public override PropertyMap GetPropertyMap()
        {
            return PropertyMap;
        }

        protected static PropertyMap RegisterProperties(PropertyMap map)
        {
            // The registered property name "MaxCount" differs from the field it writes.
            map.Register<EmotionParticleNode, int>("MaxCount", 
                         (o, v) => o.MaxParticlesCount = v, 
                         o => o.MaxParticlesCount, 
                         0);
            
            map.Register<EmotionParticleNode, string>("SpriteName", 
                         (o, v) => o.SpriteName = v, 
                         o => o.SpriteName, 
                         null);
            
            map.Register<EmotionParticleNode, string>("ColorMaskName",
                         (o, v) => o.ColorMaskName = v, 
                         o => o.ColorMaskName, 
                         null);
            
            // Flags are exposed as an int and cast to and from the enum.
            map.Register<EmotionParticleNode, int>("ParticlesFlags",
                         (o, v) => o.ParticlesFlags = (ParticlesFlags)v, 
                         o => (int)o.ParticlesFlags, 
                         0);
            return EmotionParticleRendererNode.RegisterProperties(map);
        }

        protected override void OnInitialize()
        {
            Graphics.SpriteFrameSheet sprite = null;
            // A null or empty name loads nothing, and EmotionParticles receives null for that
            // resource.
            if (!string.IsNullOrEmpty(SpriteName))
            {
                sprite = ContentManager.Load<Graphics.SpriteFrameSheet>(SpriteName);
            }

            Images.Image colorMask = null;
            if (!string.IsNullOrEmpty(ColorMaskName))
            {
                colorMask = ContentManager.Load<Images.Image>(ColorMaskName);
            }
            // Emitter is inherited, and MaxParticlesCount is read once here, so later changes to
            // it have no effect until the node initializes again.
            _emotionParticles = new EmotionParticles(Emitter, sprite, colorMask, ParticlesFlags, MaxParticlesCount);
            RootLayer = ParticleLayerBuilder.ConstructLayers(_emotionParticles, 1);

            // The particles and RootLayer are set before the base initialization runs.
            base.OnInitialize();
        }

        protected override void OnDeinitialize()
        {
            // Disposes before the base deinitialization, releasing what OnInitialize created.
            _emotionParticles.Dispose();
            base.OnDeinitialize();
        }
    }
}
