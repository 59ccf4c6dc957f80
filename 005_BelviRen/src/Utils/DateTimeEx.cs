/*
 * Extension methods that convert between DateTime and Unix timestamps, in milliseconds or seconds,
 * counted from the UTC epoch. Converting to a timestamp turns the date into UTC first, and
 * converting back yields a UTC DateTime.
 */
using System;

namespace BelviRen.Utils
{
    public static class DateTimeEx
    {
        private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static DateTime UnixTimestampToDateTime(this long millis)
        {
            return UnixEpoch.AddMilliseconds(millis);
        }

        public static long DateTimeToUnixTimestamp(this DateTime date)
        {
            // The cast truncates toward zero, so 1.9 ms after the epoch gives 1. A date of
            // Unspecified kind is treated as local by ToUniversalTime.
            return (long)date.ToUniversalTime().Subtract(UnixEpoch).TotalMilliseconds;
        }

        public static long DateTimeToUnixTimestampSeconds(this DateTime date)
        {
            return (long)date.ToUniversalTime().Subtract(UnixEpoch).TotalSeconds;
        }

        public static DateTime UnixTimestampSecondsToDateTime(this long seconds)
        {
            return UnixEpoch.AddSeconds(seconds);
        }
    }
}
