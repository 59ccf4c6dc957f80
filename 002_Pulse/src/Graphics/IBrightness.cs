/*
 * Holds a readable and writable brightness factor.
 */
namespace Pulse.Graphics
{
    public interface IBrightness
    {
        float BrightnessFactor { get; set; }
    }
}
