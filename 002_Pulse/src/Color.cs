/*
 * Holds a colour as one byte per channel with mixing operations: a per-channel multiply scaled by
 * 255, a saturating add and linear interpolation, plus equality over all four channels.
 * LinearInterpolationDelegate has the Func shape that InterpolateIntervalAction takes as its
 * InterpolateFunction.
 */
using System;

namespace Pulse
{
    /// <summary>
    /// Colour of four bytes, red, green, blue and alpha, each 0 to 255.
    /// </summary>
    public struct Color : IEquatable<Color>
    {
        public byte R;
        public byte G;
        public byte B;
        public byte A;

        public static readonly Color White = new Color(255, 255, 255, 255);
        public static readonly Color Black = new Color(0, 0, 0, 255);
        public static readonly Color Transparent = new Color(0, 0, 0, 0);
        public static readonly Func<Color, Color, float, Color> LinearInterpolationDelegate = LinearInterpolation;

        public Color(byte r, byte g, byte b, byte a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        /// <summary>
        /// Product of two colours per channel, scaled back to 0..255: white leaves a colour as it is.
        /// </summary>
        public static void Multiply(ref Color value1, ref Color value2, out Color result)
        {
            // The bytes promote to int, so the product stays at most 65025 before dividing;
            // division truncates, e.g. 128 * 128 / 255 gives 64.
            result.R = (byte)(value1.R * value2.R / 255);
            result.G = (byte)(value1.G * value2.G / 255);
            result.B = (byte)(value1.B * value2.B / 255);
            result.A = (byte)(value1.A * value2.A / 255);
        }

        public static Color LinearInterpolation(Color value1, Color value2, float amount)
        {
            // Each interpolated channel is cast to byte, which drops its fraction.
            return new Color(
                (byte)MathHelper.LinearInterpolation(value1.R, value2.R, amount),
                (byte)MathHelper.LinearInterpolation(value1.G, value2.G, amount),
                (byte)MathHelper.LinearInterpolation(value1.B, value2.B, amount),
                (byte)MathHelper.LinearInterpolation(value1.A, value2.A, amount));
        }

        /// <summary>
        /// Sum per channel, kept at 255 at most.
        /// </summary>
        public static Color operator +(Color value1, Color value2)
        {
            // Sums reach at most 510 as ints; Math.Min clamps before the byte cast, so 200 + 100
            // gives 255 instead of wrapping to 44.
            return new Color((byte)Math.Min(value1.R + value2.R, 255), (byte)Math.Min(value1.G + value2.G, 255),
                (byte)Math.Min(value1.B + value2.B, 255), (byte)Math.Min(value1.A + value2.A, 255));
        }

        public static Color operator *(Color value1, Color value2)
        {
            Color result;
            Multiply(ref value1, ref value2, out result);
            return result;
        }

        public static bool operator ==(Color value1, Color value2)
        {
            // Equality compares all four channels, so colours differing only in alpha are unequal.
            return value1.Equals(value2);
        }

        public static bool operator !=(Color value1, Color value2)
        {
            return !value1.Equals(value2);
        }

        public bool Equals(Color other)
        {
            return R == other.R && G == other.G && B == other.B && A == other.A;
        }

        public override bool Equals(object obj)
        {
            return obj is Color && Equals((Color)obj);
        }

        public override int GetHashCode()
        {
            // Packs the four bytes into one int with R in the top byte, so distinct colours get
            // distinct hashes.
            return (R << 24) | (G << 16) | (B << 8) | A;
        }

        public override string ToString()
        {
            // Doubled braces are literal braces, giving text like {R:255 G:0 B:0 A:255}.
            return string.Format("{{R:{0} G:{1} B:{2} A:{3}}}", R, G, B, A);
        }
    }
}
