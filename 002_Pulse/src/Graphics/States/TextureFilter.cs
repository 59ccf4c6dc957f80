/*
 * Texture sampling filters: nearest, nearest with linear blending between mipmaps, or linear.
 */
namespace Pulse.Graphics.States
{
    public enum TextureFilter
    {
        Nearest,
        NearestMipMapLinear,
        Linear,
    }
}
