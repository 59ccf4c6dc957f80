/*
 * A linear congruential generator on one static seed that every method advances, so the sequence
 * is the same on every run.
 */
using System;

namespace BelviRen.Utils
{
    class RandomGenerator
    {
        static int _nSeed = 5323;
        // Get next random number.

        public static int Next()
        {
            _nSeed = (8253729 * _nSeed + int.MaxValue);

            return Math.Abs(_nSeed) % int.MaxValue;
        }

        // Return next random number in given range.

        public static int Next(int minVal, int maxVal)
        {
            _nSeed = 8253729 * _nSeed + int.MaxValue;

            // Scales |seed| divided by int.MaxValue into the range and truncates: the range 10 to
            // 20 with a fraction of 0.37 gives 13.
            return (int)(minVal + ((maxVal - minVal) * (Math.Abs(_nSeed) / (double)int.MaxValue)));
        }

        public static double GetDouble()
        {
            var n = (Next()) / ((double)int.MaxValue);
            return n;
        }
    }
}
