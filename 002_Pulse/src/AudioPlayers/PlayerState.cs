/*
 * Lifecycle states of an audio player, with Disposed as a separate value.
 */
namespace Pulse.AudioPlayers
{
    public enum PlayerState
    {
        Stopped,
        Playing,
        Paused,
        Disposed
    }
}
