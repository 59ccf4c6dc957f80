using System;

namespace Pulse
{
    /// <summary>
    /// Integer rectangle: X and Y are the top-left corner, the Y axis points down.
    /// </summary>
    public struct Rectangle : IEquatable<Rectangle>
    {
        public int X;
        public int Y;
        public int Width;
        public int Height;

        public static readonly Rectangle Empty = new Rectangle(0, 0, 0, 0);

        public Rectangle(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public Size Size
        {
            get { return new Size(Width, Height); }
            set
            {
                Width = value.Width;
                Height = value.Height;
            }
        }

        public int Left
        {
            get { return X; }
        }

        public int Top
        {
            get { return Y; }
        }

        /// <summary>
        /// True when all four values are 0.
        /// </summary>
        public bool IsZero
        {
            get { return X == 0 && Y == 0 && Width == 0 && Height == 0; }
        }

        /// <summary>
        /// True when the rectangle has no area.
        /// </summary>
        public bool IsEmpty
        {
            get { return Width == 0 || Height == 0; }
        }

        /// <summary>
        /// A rectangle of the given size at the origin.
        /// </summary>
        public Rectangle(Size size)
            : this(0, 0, size.Width, size.Height)
        {
        }

        public bool Contains(int x, int y)
        {
            return Contains(new Point(x, y));
        }

        /// <summary>
        /// True when the point lies inside; the right and bottom edges are outside.
        /// </summary>
        public bool Contains(Point point)
        {
            return point.X >= X && point.X < X + Width && point.Y >= Y && point.Y < Y + Height;
        }

        public static bool operator ==(Rectangle value1, Rectangle value2)
        {
            return value1.Equals(value2);
        }

        public static bool operator !=(Rectangle value1, Rectangle value2)
        {
            return !value1.Equals(value2);
        }

        public bool Equals(Rectangle other)
        {
            return X == other.X && Y == other.Y && Width == other.Width && Height == other.Height;
        }

        public override bool Equals(object obj)
        {
            return obj is Rectangle && Equals((Rectangle)obj);
        }

        public override int GetHashCode()
        {
            return X ^ (Y * 397) ^ (Width * 7919) ^ (Height * 104729);
        }

        public override string ToString()
        {
            return string.Format("{{X:{0} Y:{1} Width:{2} Height:{3}}}", X, Y, Width, Height);
        }
    }
}
