/*
 * Program that takes a write-only contrast value.
 */
namespace Pulse.Graphics
{
    public interface IContrastProgram : IProgram
    {
        float Contrast { set; }
    }
}
