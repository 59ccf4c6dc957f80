/*
 * How texture coordinates outside the range are handled: wrap, clamp or mirror.
 */
namespace Pulse.Graphics.States
{
    public enum TextureAddressMode
    {
        Wrap,
        Clamp,
        Mirror
    }
}
