/*
 * Color and alpha multiplier handed to a blur program through IBlurProgram.
 */
namespace Pulse.Graphics
{
    public struct BlurReplaceParameters
    {
        public Color Color;
        public float AlphaMultiplier;
    }
}
