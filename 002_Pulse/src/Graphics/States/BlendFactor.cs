/*
 * Blend weights: zero, one, and source or destination color or alpha, each with its inverse.
 */
namespace Pulse.Graphics.States
{
    public enum BlendFactor
    {
        Zero,
        One,

        SourceColor,
        InverseSourceColor,
        SourceAlpha,
        InverseSourceAlpha,

        DestinationColor,
        InverseDestinationColor,
        DestinationAlpha,
        InverseDestinationAlpha,
    }
}
