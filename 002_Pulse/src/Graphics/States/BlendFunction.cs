/*
 * How the source and destination are combined in blending: add, subtract or reverse subtract.
 */
namespace Pulse.Graphics.States
{
    public enum BlendFunction
    {
        Add,
        Subtract,
        ReverseSubtract
    }
}
