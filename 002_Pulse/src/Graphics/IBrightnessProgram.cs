/*
 * Program that takes a write-only brightness value.
 */
namespace Pulse.Graphics
{
    public interface IBrightnessProgram : IProgram
    {
        float Brightness { set; }
    }
}
