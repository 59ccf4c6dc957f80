using System;

namespace Pulse
{
    /// <summary>
    /// Float rectangle: X and Y are the top-left corner, the Y axis points down.
    /// </summary>
    public struct RectangleF : IEquatable<RectangleF>
    {
        public float X;
        public float Y;
        public float Width;
        public float Height;

        public static readonly RectangleF Empty = new RectangleF(0f, 0f, 0f, 0f);

        public RectangleF(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// True when the two rectangles overlap with some area; touching edges do not count.
        /// </summary>
        public static bool Intersecting(ref RectangleF value1, ref RectangleF value2)
        {
            return value1.X < value2.X + value2.Width && value2.X < value1.X + value1.Width &&
                value1.Y < value2.Y + value2.Height && value2.Y < value1.Y + value1.Height;
        }

        /// <summary>
        /// World bounds of a node's local rectangle: each corner c goes to position + transform * (c - origin),
        /// and the result is the axis-aligned box around the four corners.
        /// </summary>
        public static void BoundingRectangle(Vector2D position, Vector2D origin, Rectangle bounds, Matrix2D transform, out RectangleF result)
        {
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            for (int i = 0; i < 4; i++)
            {
                var corner = new Vector2D(bounds.X + ((i & 1) != 0 ? bounds.Width : 0) - origin.X, bounds.Y + ((i & 2) != 0 ? bounds.Height : 0) - origin.Y);
                Matrix2D.Multiply(ref transform, ref corner, out corner);
                float x = corner.X + position.X;
                float y = corner.Y + position.Y;
                minX = Math.Min(minX, x);
                minY = Math.Min(minY, y);
                maxX = Math.Max(maxX, x);
                maxY = Math.Max(maxY, y);
            }
            result = new RectangleF(minX, minY, maxX - minX, maxY - minY);
        }

        public bool Equals(RectangleF other)
        {
            return X == other.X && Y == other.Y && Width == other.Width && Height == other.Height;
        }

        public override bool Equals(object obj)
        {
            return obj is RectangleF && Equals((RectangleF)obj);
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Width.GetHashCode() * 7919) ^ (Height.GetHashCode() * 104729);
        }

        public override string ToString()
        {
            return string.Format("{{X:{0} Y:{1} Width:{2} Height:{3}}}", X, Y, Width, Height);
        }
    }
}
