/*
 * Integer width and height with componentwise addition, value equality and per-axis linear
 * interpolation through MathHelper, which LinearInterpolationDelegate offers as one cached Func.
 */
using System;

namespace Pulse
{
    /// <summary>
    /// Integer width and height.
    /// </summary>
    public struct Size : IEquatable<Size>
    {
        public int Width;
        public int Height;

        public static readonly Size Empty = new Size(0, 0);
        public static readonly Func<Size, Size, float, Size> LinearInterpolationDelegate = LinearInterpolation;

        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public static Size LinearInterpolation(Size value1, Size value2, float amount)
        {
            return new Size(MathHelper.LinearInterpolation(value1.Width, value2.Width, amount), MathHelper.LinearInterpolation(value1.Height, value2.Height, amount));
        }

        public static Size operator +(Size value1, Size value2)
        {
            return new Size(value1.Width + value2.Width, value1.Height + value2.Height);
        }

        public static bool operator ==(Size value1, Size value2)
        {
            return value1.Width == value2.Width && value1.Height == value2.Height;
        }

        public static bool operator !=(Size value1, Size value2)
        {
            return !(value1 == value2);
        }

        public bool Equals(Size other)
        {
            return Width == other.Width && Height == other.Height;
        }

        public override bool Equals(object obj)
        {
            // A null or any non-Size object gives false before the cast is tried.
            return obj is Size && Equals((Size)obj);
        }

        public override int GetHashCode()
        {
            // Height is scaled before the xor so swapped sizes hash apart, e.g. (1,2) gives 1 ^
            // 794 = 795 while (2,1) gives 2 ^ 397 = 399.
            return Width ^ (Height * 397);
        }

        public override string ToString()
        {
            // Doubled braces print as literal braces, e.g. {Width:3 Height:4}.
            return string.Format("{{Width:{0} Height:{1}}}", Width, Height);
        }
    }
}
