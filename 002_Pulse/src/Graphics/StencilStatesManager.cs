/*
 * Hands out stencil states by description, with the disabled state ready from construction.
 */
using Pulse.Graphics.States;

namespace Pulse.Graphics
{
    public class StencilStatesManager : AbstractStatesManager<StencilState, StencilDescription>
    {
        public readonly StencilState Disabled;

        public StencilStatesManager(IThreadEnvironment environment, IGraphicsDevice device)
            : base(environment, device)
        {
            // Fetched once here, so callers can use the field without another lookup.
            Disabled = GetResource(StencilDescription.Disabled);
        }
    }
}
