/*
 * Holds an unchanging screen location and timestamp, and gestures subtract Time values between
 * touches to measure how long a touch lasted.
 */
using System;

namespace Pulse.Input
{
    public class Touch
    {
        public readonly Point Location;
        public readonly long Time;

        public Touch(Point position, long time)
        {
            Time = time;
            Location = position;
        }

        public override string ToString()
        {
            return String.Format("Touch:  ({0},{1})", Location.X, Location.Y);
        }
    }
}
