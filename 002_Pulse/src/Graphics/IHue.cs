/*
 * Holds a readable and writable hue angle.
 */
namespace Pulse.Graphics
{
    public interface IHue
    {
        float HueAngle { get; set; }
    }
}
