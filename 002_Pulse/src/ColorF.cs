/*
 * Holds a colour as floats for arithmetic the byte Color cannot keep: add, subtract, multiply,
 * scale and divide work on all four channels with no clamping. The ref and out overloads pass the
 * structs by reference, and the + and * operators route through Add and Multiply.
 */
using System;

namespace Pulse
{
    /// <summary>
    /// Colour of four floats, 1 being full intensity; values may leave 0..1 while colours are summed.
    /// </summary>
    public struct ColorF : IEquatable<ColorF>
    {
        public float R;
        public float G;
        public float B;
        public float A;

        public static readonly Func<ColorF, ColorF, float, ColorF> LinearInterpolationDelegate = LinearInterpolation;

        public ColorF(float r, float g, float b, float a)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        /// <summary>
        /// The byte colour scaled to 0..1.
        /// </summary>
        public ColorF(Color color)
        {
            // Dividing by 255f maps 0..255 onto 0..1; e.g. a byte 51 becomes 0.2.
            R = color.R / 255f;
            G = color.G / 255f;
            B = color.B / 255f;
            A = color.A / 255f;
        }

        public static void Add(ref ColorF value1, ref ColorF value2, out ColorF result)
        {
            result.R = value1.R + value2.R;
            result.G = value1.G + value2.G;
            result.B = value1.B + value2.B;
            result.A = value1.A + value2.A;
        }

        public static void Sub(ref ColorF value1, ref ColorF value2, out ColorF result)
        {
            // Nothing is clamped, so subtracting a brighter colour gives negative channels.
            result.R = value1.R - value2.R;
            result.G = value1.G - value2.G;
            result.B = value1.B - value2.B;
            result.A = value1.A - value2.A;
        }

        public static void Multiply(ref ColorF value1, ref ColorF value2, out ColorF result)
        {
            // Per-channel product with no scaling, so white, 1 in each channel, leaves a colour
            // unchanged.
            result.R = value1.R * value2.R;
            result.G = value1.G * value2.G;
            result.B = value1.B * value2.B;
            result.A = value1.A * value2.A;
        }

        public static void Multiply(ref ColorF value, float scale, out ColorF result)
        {
            result.R = value.R * scale;
            result.G = value.G * scale;
            result.B = value.B * scale;
            result.A = value.A * scale;
        }

        public static void Divide(ref ColorF value, float divider, out ColorF result)
        {
            // A zero divider gives infinity or NaN per channel by float rules instead of an
            // exception.
            result.R = value.R / divider;
            result.G = value.G / divider;
            result.B = value.B / divider;
            result.A = value.A / divider;
        }

        public static ColorF LinearInterpolation(ColorF value1, ColorF value2, float amount)
        {
            // Unlike Color's version there is no byte cast, so fractions are kept.
            return new ColorF(
                MathHelper.LinearInterpolation(value1.R, value2.R, amount),
                MathHelper.LinearInterpolation(value1.G, value2.G, amount),
                MathHelper.LinearInterpolation(value1.B, value2.B, amount),
                MathHelper.LinearInterpolation(value1.A, value2.A, amount));
        }

        public static ColorF operator +(ColorF value1, ColorF value2)
        {
            ColorF result;
            Add(ref value1, ref value2, out result);
            return result;
        }

        public static ColorF operator *(ColorF value1, ColorF value2)
        {
            ColorF result;
            Multiply(ref value1, ref value2, out result);
            return result;
        }

        public bool Equals(ColorF other)
        {
            // Exact comparison: values that differ only by float rounding, e.g. from a different
            // order of sums, are unequal.
            return R == other.R && G == other.G && B == other.B && A == other.A;
        }

        public override bool Equals(object obj)
        {
            return obj is ColorF && Equals((ColorF)obj);
        }

        public override int GetHashCode()
        {
            // Each channel's hash is multiplied by a different constant before the XOR, so equal
            // values in different channels do not simply cancel out.
            return R.GetHashCode() ^ (G.GetHashCode() * 397) ^ (B.GetHashCode() * 7919) ^ (A.GetHashCode() * 104729);
        }
    }
}
