/*
 * Whether the graphics device is lost or working normally.
 */
namespace Pulse.Graphics
{
    public enum GraphicsDeviceStatus
    {
        Lost,
        Normal
    }
}
