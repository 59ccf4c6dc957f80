/*
 * Key state: unknown, down or up.
 */
namespace Pulse.Input
{
    public enum KeyState
    {
        Unknown,
        Down,
        Up
    }
}
