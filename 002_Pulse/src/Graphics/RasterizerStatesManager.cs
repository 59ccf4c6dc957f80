/*
 * Rasterizer state cache built on AbstractStatesManager. At construction it looks up two preset
 * states through GetResource and keeps them in fields; both have scissor disabled and differ only
 * in the viewport setting.
 */
using Pulse.Graphics.States;

namespace Pulse.Graphics
{
    public class RasterizerStatesManager : AbstractStatesManager<RasterizerState, RasterizerDescription>
    {
        public readonly RasterizerState ScissorDisableViewPortDisable;
        public readonly RasterizerState ScissorDisableViewPortEnable;

        public RasterizerStatesManager(IThreadEnvironment environment, IGraphicsDevice device)
            : base(environment, device)
        {
            ScissorDisableViewPortDisable = GetResource(RasterizerDescription.ScissorDisableViewPortDisable);
            ScissorDisableViewPortEnable = GetResource(RasterizerDescription.ScissorDisableViewPortEnable);
        }
    }
}
