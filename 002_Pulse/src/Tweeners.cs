/*
 * Easing curves for animation: each maps a progress value r, nominally from 0 to 1, to a value
 * that starts at x0 and ends at x0 + dx, shaped by power, exponential, sine, circle, elastic,
 * bounce or overshooting curves. The OnUnitInterval forms are the same curves with x0 = 0 and dx =
 * 1. The static delegate fields hold one delegate per such method, for callers that take a
 * Func<float, float>. The methods keep no state, and none of them clamps r.
 */
using System;

namespace Pulse
{
	/// <summary>
	/// Defines interpolation methods to be used in animations.
	/// </summary>
	public static class Tweeners
	{

		// simple linear tweening - no easing
		//retain r [0..1] as before, but return = r
		public static class Linear
		{
			/// <summary>
			/// One shared delegate instance, so every caller that needs a Func&lt;float, float&gt;
			/// can pass the same object.
			/// </summary>
			public static readonly Func<float, float> LinearOnUnitIntervalDelegate = LinearOnUnitInterval;

			//ultra optimized
			public static float LinearOnUnitInterval(float r)
			{
				return r;
			}
		}

		// quadratic easing in/out - acceleration until halfway, then deceleration
		public static class Quad
		{
			public static readonly Func<float, float> EaseInOnUnitIntervalDelegate = (Func<float, float>)EaseInOnUnitInterval;
			public static readonly Func<float, float> EaseOutOnUnitIntervalDelegate = (Func<float, float>)EaseOutOnUnitInterval;

			//ultra optimized
			public static float EaseInOnUnitInterval(float r)
			{ return r * r; }

			/// <summary>
			/// Same as EaseOut(r, 0, 1): r = 0.5 gives -0.5 * (0.5 - 2) = 0.75.
			/// </summary>
			public static float EaseOutOnUnitInterval(float r)
			{ return -r * (r - 2.0f); }

			/// <summary>
			/// x0 is the start value and dx the total change; r = 0.5 with x0 = 0 and dx = 10 gives
			/// 10 * 0.25 = 2.5.
			/// </summary>
			public static float EaseIn(float r, float x0, float dx)
			{
				return (dx * r * r + x0);
			}

			public static float EaseOut(float r, float x0, float dx)
			{ return (-dx * r * (r - 2) + x0); }

			/// <summary>
			/// The curve is split at r = 0.5: r is doubled, the first half is a rising parabola
			/// scaled to dx / 2, and the second half is lifted by dx / 2. Example with x0 = 0 and
			/// dx = 10: r = 0.75 becomes 1.5, --r gives 0.5, 0.5 * (0.5 - 2) - 1 = -1.75, and -5 *
			/// -1.75 = 8.75.
			/// </summary>
			public static float EaseInOut(float r, float x0, float dx)
			{
				r *= 2.0f;
				if (r < 1.0f) return (dx / 2 * r * r + x0);
				return (-dx / 2 * ((--r) * (r - 2) - 1) + x0);
			}
		}

		// cubic easing in/out - acceleration until halfway, then deceleration
		public static class Cubic
		{
			public static float EaseIn(float r, float x0, float dx)
			{
				return (dx * r * r * r + x0);
			}

			public static float EaseOut(float r, float x0, float dx)
			{
				// --r changes r before the other factors are read, so all three factors use r - 1,
				// and reordering the expression would change the result. r = 0.5 with dx = 10
				// gives (-0.5)^3 + 1 = 0.875, so 8.75.
				return dx * ((--r) * r * r + 1) + x0;
			}

			public static float EaseInOut(float r, float x0, float dx)
			{
				r *= 2.0f;
				// In the second half, r -= 2 maps r from 1..2 to -1..0 before cubing. r = 0.75
				// becomes 1.5 and then -0.5, and (-0.125 + 2) * 5 = 9.375 with dx = 10.
				return ((r < 1)
				  ? dx / 2 * r * r * r + x0
				  : dx / 2 * ((r -= 2) * r * r + 2) + x0);
			}
		}

		// quartic easing in/out - acceleration until halfway, then deceleration
		public static class Quart
		{
			public static float EaseIn(float r, float x0, float dx)
			{
				return dx * r * r * r * r + x0;
			}

			public static float EaseOut(float r, float x0, float dx)
			{
				// With r shifted to r - 1, the fourth power falls from 1 to 0, so the result rises
				// from x0 at r = 0 to x0 + dx at r = 1.
				return -dx * ((--r) * r * r * r - 1) + x0;
			}

			public static float EaseInOut(float r, float x0, float dx)
			{
				r *= 2.0f;
				if (r < 1) return (dx / 2 * r * r * r * r + x0);
				return (-dx / 2 * ((r -= 2) * r * r * r - 2) + x0);
			}
		}

		// quintic easing in/out - acceleration until halfway, then deceleration
		public static class Quint
		{
			public static float EaseIn(float r, float x0, float dx)
			{
				return (dx * r * r * r * r * r + x0);
			}

			public static float EaseOut(float r, float x0, float dx)
			{
				return dx * ((--r) * r * r * r * r + 1) + x0;
			}

			public static float EaseInOut(float r, float x0, float dx)
			{
				r *= 2.0f;
				return ((r < 1)
				  ? dx / 2 * r * r * r * r * r + x0
				  : dx / 2 * ((r -= 2) * r * r * r * r + 2) + x0);
			}
		}

		// exponential easing in/out - accelerating until halfway, then decelerating
		public static class Expo
		{
			public static float EaseIn(float r, float x0, float dx)
			{
				// 2^(10(r - 1)) is about 0.001 at r = 0, not 0, so r = 0 is answered directly with
				// x0.
				return ((r == 0)
					   ? x0
					   : dx * (float)Math.Pow(2, 10 * (r - 1))
								+ x0);
			}

			public static float EaseOut(float r, float x0, float dx)
			{
				// 1 - 2^(-10r) only nears 1, so r = 1 returns x0 + dx directly.
				return ((r == 1)
					   ? x0 + dx
					   : dx * (-(float)Math.Pow(2, -10 * r) + 1) + x0);
			}

			public static float EaseInOut(float r, float x0, float dx)
			{
				// Both ends are fixed first for the same reason. The two halves then use the
				// EaseIn and EaseOut shapes on doubled r, each scaled to dx / 2.
				if (r == 0) return x0;
				if (r == 1) return x0 + dx;
				r *= 2;
				if (r < 1) return (dx / 2 * (float)Math.Pow(2, 10 * (r - 1)) + x0);
				return (dx / 2 * (-(float)Math.Pow(2, (-10 * --r)) + 2) + x0);

			}
		}

		// sinusoidal easing in/out - accelerating until halfway, then decelerating
		public static class Sine
		{
			public static float EaseIn(float r, float x0, float dx)
			{
				// cos falls from 1 to 0 as r goes from 0 to 1, so -dx * cos + dx rises from 0 to
				// dx.
				return (-dx * (float)Math.Cos(r * (Math.PI / 2)) + dx + x0);
			}

			public static float EaseOut(float r, float x0, float dx)
			{
				return (dx * (float)Math.Sin(r * (Math.PI / 2)) + x0);
			}

			public static float EaseInOut(float r, float x0, float dx)
			{
				// cos(pi r) - 1 runs from 0 to -2, so the halved negation spans 0 to dx; r = 0.5
				// gives dx / 2.
				return (-dx / 2 * (float)(Math.Cos(Math.PI * r) - 1) + x0);
			}
		}

		// circular easing in/out - acceleration until halfway, then deceleration
		public static class Circ
		{
			public static float EaseIn(float r, float x0, float dx)
			{
				// r must lie within [-1, 1]: outside it 1 - r * r is negative and Math.Sqrt
				// returns NaN.
				return (-dx * ((float)Math.Sqrt(1 - r * r) - 1) + x0);
			}

			public static float EaseOut(float r, float x0, float dx)
			{
				// --r shifts r to r - 1 before squaring, tracing the other quarter circle from x0
				// up to x0 + dx.
				return dx * (float)Math.Sqrt(1 - (--r) * r) + x0;
			}

			public static float EaseInOut(float r, float x0, float dx)
			{
				r *= 2.0f;
				if (r < 1.0f) return -dx / 2 * ((float)Math.Sqrt(1 - r * r) - 1) + x0;
				return dx / 2 * ((float)Math.Sqrt(1 - (r -= 2) * r) + 1) + x0;
			}
		}

		// elastic bounce easing in/out
		public static class Elastic
		{
			public static float EaseIn(float r, float x0, float dx)
			{
				if (r == 0) return x0;
				if (r == 1) return x0 + dx;
				// The sine repeats every p in r, and s is a quarter of p; it shifts the wave so
				// that at r = 1 the sine is -1 and the result is x0 + dx. The ends are still
				// answered directly because the power of two is not 0 at r = 0.
				const float p = 0.3f;
				const float s = 0.075f;
				float a = dx * (float)Math.Pow(2, 10 * (--r));
				return (-(a * (float)Math.Sin((r - s) * (2 * Math.PI) / p)) + x0);
			}

			public static float EaseOut(float r, float x0, float dx)
			{
				if (r == 0) return x0;
				if (r == 1) return x0 + dx;
				const float p = 0.3f;
				const float s = 0.075f;
				float a = dx;
				return (a * (float)Math.Pow(2, -10 * r) * (float)Math.Sin((r - s) * (2 * Math.PI) / p) + dx + x0);
			}

			public static float EaseInOut(float r, float x0, float dx)
			{
				if (r == 0) return x0;
				if (r == 1) return x0 + dx;
				// The in-out form uses a longer period of 0.45, with s again a quarter of it, and
				// each half is scaled by 0.5.
				const float p = 0.45f;
				const float s = 0.1125f;
				float a = dx;
				r *= 2;
				if (r < 1)
				{
					float r2 = a * (float)Math.Pow(2, 10 * (--r));
					return -0.5f * (r2 * (float)Math.Sin((r - s) * (2 * Math.PI) / p)) + x0;
				}
				float r1 = a * (float)Math.Pow(2, -10 * (--r));
				return (r1 * (float)Math.Sin((r - s) * (2 * Math.PI) / p) * 0.5f + dx + x0);
			}

			/// <summary>
			/// Same as EaseIn with x0 = 0 and dx = 1, with p and s written inline.
			/// </summary>
			public static float EaseInOnUnitInterval(float r)
			{
				if (r == 0) return 0;
				if (r == 1) return 1;

				float a = (float)Math.Pow(2, 10 * (--r));
				return (-(a * (float)Math.Sin((r - 0.075f) * (2 * Math.PI) / 0.3f)));
			}

			public static float EaseOutOnUnitInterval(float r)
			{
				if (r == 0) return 0;
				if (r == 1) return 1;

				return ((float)Math.Pow(2, -10 * r) * (float)Math.Sin((r - 0.075f) * (2 * Math.PI) / 0.3f) + 1);
			}

			public static float EaseInOutOnUnitInterval(float r)
			{
				if (r == 0) return 0;
				if (r == 1) return 1;

				r *= 2;
				if (r < 1)
				{
					float r2 = (float)Math.Pow(2, 10 * (--r));
					return -0.5f * (r2 * (float)Math.Sin((r - 0.1125f) * (2 * Math.PI) / 0.45f));
				}
				float r1 = (float)Math.Pow(2, -10 * (--r));
				return (r1 * (float)Math.Sin((r - 0.1125f) * (2 * Math.PI) / 0.45f) * 0.5f + 1);
			}
		}

		// bounce easing in/out
		public static class Bounce
		{
			public static float EaseIn(float r, float x0, float dx)
			{
				// Runs EaseOut backwards in r and subtracts it from dx; at r = 0, EaseOut(1, 0,
				// dx) is dx, so the result is x0.
				return dx - EaseOut(1.0f - r, 0, dx) + x0;
			}

			public static float EaseOut(float r, float x0, float dx)
			{
				// Four upward parabola arcs, split at 1, 2 and 2.5 over 2.75; each later arc dips
				// less, to 0.75, 0.9375 and 0.984375 of dx. Example: r = 1 falls in the last arc,
				// r - 2.625 / 2.75 = 0.125 / 2.75, and 7.5625 times that squared is 0.015625,
				// which plus 0.984375 gives 1, so x0 + dx.
				if (r < (1 / 2.75f))
				{
					return dx * (7.5625f * r * r) + x0;
				}
				if (r < (2 / 2.75f))
				{
					const float tmp = 1.5f / 2.75f;
					return dx * (7.5625f * (r -= tmp) * r + 0.75f) + x0;
				}
				if (r < (2.5 / 2.75))
				{
					const float tmp = 2.25f / 2.75f;
					return dx * (7.5625f * (r -= tmp) * r + .9375f) + x0;
				}
				{
					const float tmp = 2.625f / 2.75f;
					return dx * (7.5625f * (r -= tmp) * r + .984375f) + x0;
				}
			}

			public static float EaseInOut(float r, float x0, float dx)
			{
				// The first half plays EaseIn over doubled r at half height; the second plays
				// EaseOut over 2r - 1, lifted by dx / 2, so r = 0.5 gives x0 + dx / 2.
				if (r < 0.5)
					return EaseIn(r * 2, 0, dx) * 0.5f + x0;
				return EaseOut(r * 2 - 1, 0, dx) * 0.5f + dx * 0.5f + x0;
			}
		}

		// back easing in/out - backtracking slightly, then reversing direction
		public static class Back
		{
			public static float EaseIn(float r, float x0, float dx)
			{
				const float s = 1.70158f;
				// r * r * ((s + 1) r - s) is negative until r = s / (s + 1), about 0.63, so the
				// value first dips below x0; r = 0.5 with dx = 10 gives about -0.88.
				return dx * r * r * ((s + 1) * r - s) + x0;
			}

			public static float EaseOut(float r, float x0, float dx)
			{
				const float s = 1.70158f;
				return dx * ((--r) * r * ((s + 1) * r + s) + 1) + x0;
			}

			public static float EaseInOut(float r, float x0, float dx)
			{
				// s is a local and not const because s *= 1.525f scales it inside the expression,
				// and the later - s or + s reads the scaled value. Each branch returns, so each
				// call scales it exactly once.
				float s = 1.70158f;
				r *= 2.0f;
				if (r < 1)
				{
					return dx / 2 * r * r * (((s *= (1.525f)) + 1) * r - s) + x0;
				}

				return dx / 2 * ((r -= 2) * r * (((s *= (1.525f)) + 1) * r + s) + 2) + x0;
			}
		}
	}
}
