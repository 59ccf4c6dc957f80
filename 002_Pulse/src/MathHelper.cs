/*
 * Static float helpers for angle conversion, trigonometry, clamping, bit counting and
 * interpolation, each a pure function of its arguments. The int and float LinearInterpolation
 * overloads are also held in delegate fields, so callers can pass a ready interpolator without
 * creating a new delegate each time.
 */
using System;

namespace Pulse
{
    /// <summary>
    /// Float math helpers of the engine: angles, clamping and interpolation used by the actions.
    /// </summary>
    public static class MathHelper
    {
        public const float Pi = (float)Math.PI;
        public const float TwoPi = (float)(Math.PI * 2.0);
        public const float PiOver2 = (float)(Math.PI / 2.0);

        /// <summary>
        /// Each field binds to the overload whose signature matches its delegate type: (int, int,
        /// float) to int, and (float, float, float) to float.
        /// </summary>
        public static readonly Func<int, int, float, int> LinearIntInterpolationDelegate = LinearInterpolation;
        public static readonly Func<float, float, float, float> LinearFloatInterpolationDelegate = LinearInterpolation;

        public static float ToRadians(float degrees)
        {
            return degrees * (Pi / 180f);
        }

        public static float ToDegrees(float radians)
        {
            return radians * (180f / Pi);
        }

        public static float Sin(float angle)
        {
            return (float)Math.Sin(angle);
        }

        public static float Cos(float angle)
        {
            return (float)Math.Cos(angle);
        }

        public static int Clamp(int value, int min, int max)
        {
            // If min exceeds max, values below min give min and all other values give max.
            return value < min ? min : (value > max ? max : value);
        }

        public static float Clamp(float value, float min, float max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        /// <summary>
        /// Number of bits set in the value.
        /// </summary>
        public static int BitsCount(int value)
        {
            // As a uint the sign bit counts like any other bit, so -1 gives 32.
            var bits = (uint)value;
            var count = 0;
            while (bits != 0)
            {
                // Each pass clears the lowest set bit, so the loop runs once per set bit: 12
                // (binary 1100) becomes 8, then 0, giving a count of 2.
                bits &= bits - 1;
                count++;
            }
            return count;
        }

        public static int LinearInterpolation(int value1, int value2, float amount)
        {
            // Math.Round rounds halves to even, so 0 to 5 at 0.5 gives 2.5, which rounds to 2.
            return (int)Math.Round(value1 + (value2 - value1) * amount);
        }

        public static float LinearInterpolation(float value1, float value2, float amount)
        {
            return value1 + (value2 - value1) * amount;
        }

        /// <summary>
        /// Catmull-Rom curve between value1 and value2; value0 and value3 are the control points
        /// before and after.
        /// </summary>
        public static float CubicInterpolation(float value0, float value1, float value2, float value3, float amount)
        {
            float amount2 = amount * amount;
            float amount3 = amount2 * amount;
            // At amount 0 this gives value1, and at amount 1 the terms sum to 2*value2, so the
            // result is value2.
            return 0.5f * (2f * value1 + (value2 - value0) * amount +
                (2f * value0 - 5f * value1 + 4f * value2 - value3) * amount2 +
                (3f * value1 - value0 - 3f * value2 + value3) * amount3);
        }

        /// <summary>
        /// Point of the cubic Bezier curve p0..p3 at t.
        /// </summary>
        public static float CubicBezierInterpolation(float p0, float p1, float p2, float p3, float t)
        {
            float u = 1f - t;
            // t = 0 gives p0 and t = 1 gives p3; at t = 0.5 the weights are 1/8, 3/8, 3/8 and 1/8.
            return u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3;
        }
    }
}
