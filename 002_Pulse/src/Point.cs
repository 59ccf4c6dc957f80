/*
 * Integer X and Y pair with value equality: ==, != and both Equals compare X and Y alike, and
 * GetHashCode mixes them so that equal points hash equal.
 */
using System;

namespace Pulse
{
    /// <summary>
    /// Integer position, e.g. a touch location in pixels.
    /// </summary>
    public struct Point : IEquatable<Point>
    {
        public int X;
        public int Y;

        public static readonly Point Zero = new Point(0, 0);

        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public static bool operator ==(Point value1, Point value2)
        {
            return value1.X == value2.X && value1.Y == value2.Y;
        }

        public static bool operator !=(Point value1, Point value2)
        {
            return !(value1 == value2);
        }

        public bool Equals(Point other)
        {
            return X == other.X && Y == other.Y;
        }

        public override bool Equals(object obj)
        {
            // Null or a boxed value of any other type gives false.
            return obj is Point && Equals((Point)obj);
        }

        public override int GetHashCode()
        {
            // Multiplying Y keeps swapped points apart: (1, 2) hashes to 1 ^ 794 = 795, and (2, 1)
            // to 2 ^ 397 = 399.
            return X ^ (Y * 397);
        }

        public override string ToString()
        {
            return string.Format("{{X:{0} Y:{1}}}", X, Y);
        }
    }
}
