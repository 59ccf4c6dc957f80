/*
 * Program that takes a write-only hue value.
 */
namespace Pulse.Graphics
{
    public interface IHueProgram : IProgram
    {
        float Hue { set; }
    }
}
