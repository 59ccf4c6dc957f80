/*
 * Formats numbers with ',' between thousands under the invariant culture, so the output is the
 * same whatever the device's locale.
 */
using System.Globalization;

namespace BelviRen.Utils
{
    public static class NumberEx
    {
        /// <summary>
        /// Whole number with ',' between thousands, e.g. 1234567 gives "1,234,567".
        /// </summary>
        public static string ToCommaSeparatedString(this long value)
        {
            return value.ToString("#,0", CultureInfo.InvariantCulture);
        }

        public static string ToCommaSeparatedString(this int value)
        {
            return ToCommaSeparatedString((long)value);
        }

        public static string ToCommaSeparatedString(this double value)
        {
            // For a double, "#,0" rounds to a whole number, e.g. 1234.6 gives "1,235".
            return value.ToString("#,0", CultureInfo.InvariantCulture);
        }
    }
}
