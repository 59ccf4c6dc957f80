/*
 * Formats the machine's standard UTC offset as "GMT", "GMT+h:mm" or "GMT-h:mm". Daylight saving is
 * ignored because it reads BaseUtcOffset.
 */
using System;

namespace BelviRen.Common
{
    public static class TimeZoneFormatter
    {
        public static string GetFormattedTimeZone()
        {
            var result = string.Empty;
            var offset = TimeZoneInfo.Local.BaseUtcOffset;
            if (Math.Abs(offset.TotalMinutes) < 1)
            {
                return "GMT";
            }

            // Hours are unpadded and minutes have two digits. An offset of +3h gives "GMT+3:00",
            // and -5h30m gives "GMT-5:30".
            var time = Math.Abs(offset.Hours) + ":" + Math.Abs(offset.Minutes).ToString("D2");
            if (offset.TotalMinutes > 0)
            {
                result = "GMT+" + time;
            }
            else if (offset.TotalMinutes < 0)
            {
                result = "GMT-" + time;
            }

            return result;
        }
    }
}
