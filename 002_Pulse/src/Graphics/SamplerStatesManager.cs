/*
 * Sampler state cache built on AbstractStatesManager that fetches the LinearClamp preset through
 * GetResource at construction and keeps it in a field.
 */
using Pulse.Graphics.States;

namespace Pulse.Graphics
{
    public class SamplerStatesManager : AbstractStatesManager<SamplerState, SamplerDescription>
    {
        public readonly SamplerState LinearClamp;

        public SamplerStatesManager(IThreadEnvironment environment, IGraphicsDevice device)
            : base(environment, device)
        {
            LinearClamp = GetResource(SamplerDescription.LinearClamp);
        }
    }
}
