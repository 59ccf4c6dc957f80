/*
 * Blur settings: radius and its multiplier, direction, texture function, and a color with an alpha
 * multiplier.
 */
namespace Pulse.Graphics
{
    public interface IBlur
    {
        float RadiusMultiplier { get; set; }
        int Radius { get; set; }
        BlurMode Mode { get; set; }
        TextureFunction Function { get; set; }
        Color Color { get; set; }
        float AlphaMultiplier { get; set; }
    }
}
