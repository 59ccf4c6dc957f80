using Pulse;

namespace Pulse
{
    /// <summary>
    /// Whether something runs a single time or loops.
    /// </summary>
    public enum PassMode
    {
        Once,
        Repeat,
        /// <summary>
        /// A pass forgets its items after each run, so they must be queued again every frame.
        /// </summary>
        CleanHistory
    }
}
