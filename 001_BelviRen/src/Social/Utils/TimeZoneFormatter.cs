/*
 * Formats the local base UTC offset, which leaves out daylight saving, as GMT with a signed
 * hours:minutes suffix.
 */
using System;

namespace BelviRen.Social.Utils
{
	public static class TimeZoneFormatter
	{
		public static string GetFormattedTimeZone()
		{
			var prefix = string.Empty;
			string timeStr;
			if (Math.Abs(TimeZoneInfo.Local.BaseUtcOffset.TotalMinutes) < 1)
			{
				return "GMT";
			}
			// Absolute parts keep the sign out: an offset of -5:30 gives "5:30" and then
			// "GMT-5:30", while +3 gives "GMT+3:00".
			timeStr = Math.Abs(TimeZoneInfo.Local.BaseUtcOffset.Hours) + ":" + Math.Abs(TimeZoneInfo.Local.BaseUtcOffset.Minutes).ToString("D2");

			if (TimeZoneInfo.Local.BaseUtcOffset.TotalMinutes > 0)
			{
				prefix = "GMT+" + timeStr;
			}
			else if (TimeZoneInfo.Local.BaseUtcOffset.TotalMinutes < 0)
			{
				prefix = "GMT-" + timeStr;
			}

			return prefix; 
		}
	}
}
