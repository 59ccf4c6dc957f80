/*
 * Splits a time span into display digits for the daily prize countdown.
 */
using System;
using System.Collections.Generic;

namespace BelviRen.Common
{
    internal static partial class TimeSpanEx
    {
        /// <summary>
        /// Returns six strings for hh mm ss, dropping whole days, so 1 day 2:03:04 gives 0 2 0 3 0
        /// 4.
        /// </summary>
        public static IList<string> GetDigits(this TimeSpan time)
        {
            var digits = new List<string>(6);
            digits.AddRange(GetDigits(time.Hours));
            digits.AddRange(GetDigits(time.Minutes));
            digits.AddRange(GetDigits(time.Seconds));
            return digits;
        }

        /// <summary>
        /// The tens and units digits of a field; 7 gives "0" and "7".
        /// </summary>
        private static IList<string> GetDigits(int value)
        {
            return new[] { (value / 10).ToString(), (value % 10).ToString() };
        }
    }
}
