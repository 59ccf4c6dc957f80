using Pulse;

namespace Pulse
{
    /// <summary>
    /// Whether something runs a single time or loops.
    /// </summary>
    public enum PassMode
    {
        Once,
        Repeat
    }
}
