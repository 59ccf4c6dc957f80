/*
 * Actions applied to a stencil value: keep, zero, replace, increment, decrement or invert.
 */
namespace Pulse.Graphics.States
{
    public enum StencilOperation
    {
        Keep,
        Zero,
        Replace,
        Increment,
        Decrement,
        Invert
    }
}
