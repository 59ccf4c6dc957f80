/*
 * Touch phase: unknown, begin, move or end.
 */
namespace Pulse.Input
{
    public enum TouchState
    {
        Unknown,
        Begin,
        Move,
        End
    }
}
