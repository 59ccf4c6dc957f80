/*
 * Generates numbers with a linear congruential step over one static seed that starts at a fixed
 * value, so each run repeats the same sequence and all callers share that state.
 */
using System;

namespace BelviRen.Utils
{
	internal class RandomGenerator
	{
		static int _nSeed = 5323;

		public static int Next()
		{
			_nSeed = (8253729 * _nSeed + 2147483647);
			return Math.Abs(_nSeed) % 2147483647;
		}

		public static int Next(int minVal, int maxVal)
		{
			_nSeed = (8253729 * _nSeed + 2147483647);
			return (int) (minVal + (maxVal - minVal) * (Math.Abs(_nSeed) / 2147483647.0));
		}

		public static double GetDouble()
		{
			double d = (Next() / 2147483647.0);
			return d;
		}
	}
}
