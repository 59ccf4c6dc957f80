using System;

namespace Pulse
{
    /// <summary>
    /// Time of one game step: the total time since the game started and the time since the last step.
    /// </summary>
    public class GameTime
    {
        public GameTime(TimeSpan totalTime, TimeSpan elapsedTime)
        {
            TotalTime = totalTime;
            ElapsedTime = elapsedTime;
        }

        public TimeSpan TotalTime { get; internal set; }

        public TimeSpan ElapsedTime { get; internal set; }
    }
}
