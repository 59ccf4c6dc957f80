using Pulse.Graphics;
using Pulse.Particles;

namespace Pulse.Renderers
{
    public class ParticleRenderer
    {
        public SpriteFrameSheet SpriteFrameSheet;
        /// <summary>
        /// Set by the constructor, but public, so either field can be replaced later.
        /// </summary>
        public IParticleSystem ParticleSystem;

        public ParticleRenderer(IParticleSystem particleSystem)
        {
            ParticleSystem = particleSystem;
        }
    }
}
