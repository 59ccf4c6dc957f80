/*
 * Builds a GMT offset label from the local time zone's standard offset, so daylight saving time is
 * not reflected in it.
 */
using System;

namespace BelviRen.Social.Utils
{
    public static class TimeZoneFormatter
    {
        public static string GetFormattedTimeZone()
        {
            var tz = string.Empty;

            // Offsets smaller than one minute in either direction print as plain "GMT".
            if (Math.Abs(TimeZoneInfo.Local.BaseUtcOffset.TotalMinutes) < 1)
            {
                return "GMT";
            }

            // Hours are not padded but minutes are: an offset of +5:30 gives "GMT+5:30", and -3:00
            // gives "GMT-3:00".
            var offset = Math.Abs(TimeZoneInfo.Local.BaseUtcOffset.Hours) + @":" +
                         Math.Abs(TimeZoneInfo.Local.BaseUtcOffset.Minutes).ToString("D2");

            if (TimeZoneInfo.Local.BaseUtcOffset.TotalMinutes > 0)
            {
                tz = "GMT+" + offset;
            }
            else if (TimeZoneInfo.Local.BaseUtcOffset.TotalMinutes < 0)
            {
                tz = "GMT-" + offset;
            }

            return tz;

        }
    }
}
