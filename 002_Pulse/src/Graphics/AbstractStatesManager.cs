/*
 * Fills in resource creation for state caches: a missing state is built by asking the device for a
 * TState from the description.
 */
using System;

namespace Pulse.Graphics
{
    public abstract class AbstractStatesManager<TState, TDescription> : AbstractContentManager<TState, TDescription>
        where TState : class, IDisposable
        where TDescription : IGraphicsResourceDescription
    {
        protected AbstractStatesManager(IThreadEnvironment environment, IGraphicsDevice device)
            : base(environment, device)
        {
        }

        protected override TState CreateResource(TDescription description)
        {
            // The result is cached by the base class under this description.
            return Device.CreateState<TState>(description);
        }
    }
}
