/*
 * Swipe directions, plus Unknown.
 */
namespace Pulse.Input
{
    public enum SwipeDirection
    {
        Left,
        Right,
        Up,
        Down,
        Unknown
    }
}
