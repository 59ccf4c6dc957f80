using System;

namespace Pulse
{
    /// <summary>
    /// Makes easing functions on the unit interval: both ends stay fixed at 0 and 1.
    /// </summary>
    public static class TimeFunctionHelper
    {
        /// <summary>
        /// One coordinate of a cubic Bezier curve from 0 to 1 with control values p1 and p2.
        /// </summary>
        public static Func<float, float> GetCubicBezierOnUnitInterval(float p1, float p2)
        {
            return s => Bezier(p1, p2, s);
        }

        /// <summary>
        /// The inverse of GetCubicBezierOnUnitInterval for control values in 0..1, where the curve
        /// rises: gives the curve parameter at which the coordinate reaches x, found by halving.
        /// </summary>
        public static Func<float, float> GetInverseCubicBezierOnUnitInterval(float p1, float p2)
        {
            return x =>
            {
                if (x <= 0f)
                    return 0f;
                if (x >= 1f)
                    return 1f;
                float low = 0f, high = 1f, s = x;
                for (int i = 0; i < 24; i++)
                {
                    s = (low + high) * 0.5f;
                    if (Bezier(p1, p2, s) < x)
                        low = s;
                    else
                        high = s;
                }
                return s;
            };
        }

        /// <summary>
        /// λt² − λt + t: λ = 0 is linear, λ = 1 is a plain quadratic ease-in.
        /// </summary>
        public static Func<float, float> GetParametricEaseInOnUnitInterval(float lambda)
        {
            return t => lambda * t * t - lambda * t + t;
        }

        /// <summary>
        /// −λt² + λt + t: λ = 0 is linear, λ = 1 is a plain quadratic ease-out.
        /// </summary>
        public static Func<float, float> GetParametricEaseOutOnUnitInterval(float lambda)
        {
            return t => -lambda * t * t + lambda * t + t;
        }

        static float Bezier(float p1, float p2, float s)
        {
            var r = 1f - s;
            return 3f * r * r * s * p1 + 3f * r * s * s * p2 + s * s * s;
        }
    }
}
