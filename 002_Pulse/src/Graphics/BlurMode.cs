/*
 * Direction of a blur pass: vertical or horizontal.
 */
namespace Pulse.Graphics
{
    public enum BlurMode
    {
        Vertical,
        Horizontal
    }
}
