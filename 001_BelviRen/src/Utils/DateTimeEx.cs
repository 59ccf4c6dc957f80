/*
 * Converts between DateTime values and Unix timestamps in milliseconds counted from the UTC epoch.
 */
using System;
namespace BelviRen.Utils
{
	public static class DateTimeEx
	{
		private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		public static DateTime UnixTimestampToDateTime( this long millis )
		{
			// The result has Kind Utc; for example 1000 gives one second past the epoch.
			return UnixEpoch.AddMilliseconds( millis );
		}

		public static long DateTimeToUnixTimestamp( this DateTime date )
		{
			// Local or Unspecified values are converted to UTC first; the cast drops fractional
			// milliseconds.
			return (long) date.ToUniversalTime().Subtract( UnixEpoch ).TotalMilliseconds;
		}
	}
}
