/*
 * Choice of axis: horizontal or vertical.
 */
namespace Pulse
{
    public enum Direction
    {
        Horizontal,
        Vertical
    }
}
