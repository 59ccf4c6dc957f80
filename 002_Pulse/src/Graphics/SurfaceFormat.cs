/*
 * Pixel formats for textures: 8-bit-per-channel and packed 16-bit layouts, PVRTC compressed
 * formats, and luminance or alpha formats.
 */
namespace Pulse.Graphics
{
    public enum SurfaceFormat
    {
        Rgb888,
        Rgba8888,
        Bgra8888,
        Rgb565,
        Rgba4444,
        Argb4444,
        Rgba5551,
        Argb1555,
        RgbPvrtc2,
        RgbaPvrtc2,
        RgbPvrtc4,
        RgbaPvrtc4,
        Luminance,
        LuminanceAlpha,
        Alpha
    }
}
