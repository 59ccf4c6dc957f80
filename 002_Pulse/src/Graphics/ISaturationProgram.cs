/*
 * Program that takes a write-only saturation value.
 */
namespace Pulse.Graphics
{
    public interface ISaturationProgram : IProgram
    {
        float Saturation { set; }
    }
}
