/*
 * Three playback states of a source voice: played, paused or stopped.
 */
namespace Pulse.Audio
{
    public enum SourceVoiceState
    {
        Played,
        Paused,
        Stopped
    }
}
