/*
 * Loads a particle asset named by the ParticlesName property and builds the root particle layer
 * from it before the base renderer node initializes.
 */
using System;

using OpenTK;
using OpenTK.Graphics;

using Pulse.Content;
using Pulse.Graphics;
using Pulse.Particles;
using Pulse.Particles.Emotion;
using Pulse.Components;

namespace Pulse.Scene
{
    public class EmotionParticleResourceNode : EmotionParticleRendererNode
    {
        /// <summary>
        /// Built once per type: RegisterProperties adds ParticlesName, then the base class's
        /// entries, to the same map.
        /// </summary>
        public static readonly PropertyMap PropertyMap = RegisterProperties(new PropertyMap());

        public string ParticlesName;

        public EmotionParticleResourceNode(Game game, IContentManager manager) :
            base(game, manager)
        {
        }

        public override PropertyMap GetPropertyMap()
        {
            return PropertyMap;
        }

        protected static PropertyMap RegisterProperties(PropertyMap map)
        {
            map.Register<EmotionParticleResourceNode, string>("ParticlesName", (o, v) => o.ParticlesName = v, (o) => o.ParticlesName);

            return EmotionParticleRendererNode.RegisterProperties(map);
        }

        protected override void OnInitialize()
        {
            // A null or empty name loads nothing and leaves RootLayer unchanged.
            if (!String.IsNullOrEmpty(ParticlesName))
            {
                var particles = ContentManager.Load<EmotionParticles>(ParticlesName);
                RootLayer = ParticleLayerBuilder.ConstructLayers(particles, 1);
            }

            // Called last so RootLayer is already assigned when base initialization runs.
            base.OnInitialize();
        }
    }
}
