/*
 * Holds a readable and writable contrast scale.
 */
namespace Pulse.Graphics
{
    public interface IContrast
    {
        float ContrastScale { get; set; }
    }
}
