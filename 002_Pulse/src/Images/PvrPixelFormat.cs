/*
 * PVRTC variants: RGB or RGBA, at two or four bits per pixel.
 */
namespace Pulse.Images
{
    public enum PvrPixelFormat
    {
        RgbPvrtc2,
        RgbaPvrtc2,
        RgbPvrtc4,
        RgbaPvrtc4
    }
}
