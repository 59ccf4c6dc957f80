/*
 * Caches blend states per description. At construction it fetches six predefined blend
 * descriptions, so they exist up front and are reachable as fields.
 */
using Pulse.Graphics.States;

namespace Pulse.Graphics
{
    public class BlendStatesManager : AbstractStatesManager<
        BlendState, 
        BlendDescription>
    {
        public readonly BlendState Disabled;
        public readonly BlendState AlphaBlend;
        public readonly BlendState NonPremultAlphaBlend;
        public readonly BlendState DisabledWriteMaskNone;
        public readonly BlendState AdditiveBlend;
        public readonly BlendState NonPremultAdditiveBlend;

        public BlendStatesManager(IThreadEnvironment environment, IGraphicsDevice device)
            : base(environment, device)
        {
            // Each call goes through the cache, so once a state is created, a later GetResource
            // with the same description returns the same object.
            Disabled = GetResource(BlendDescription.Disabled);
            AlphaBlend = GetResource(BlendDescription.AlphaBlend);
            NonPremultAlphaBlend = GetResource(BlendDescription.NonPremultAlphaBlend);
            DisabledWriteMaskNone = GetResource(BlendDescription.DisabledWriteMaskNone);
            AdditiveBlend = GetResource(BlendDescription.AdditiveBlend);
            NonPremultAdditiveBlend = GetResource(BlendDescription.NonPremultAdditiveBlend);
        }
    }
}
