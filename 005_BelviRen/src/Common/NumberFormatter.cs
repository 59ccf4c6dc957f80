/*
 * Formats numbers for display in the fixed en-US culture, so the output uses '.' for decimals and
 * ',' for grouping whatever the device culture is.
 */
using System.Globalization;

namespace BelviRen.Common
{
    public static class NumberFormatter
    {
        private static readonly CultureInfo UsCultureInfo = new CultureInfo("en-US");

        public static string FormatMoney(double sum)
        {
            return string.Format(UsCultureInfo, "${0:F2}", sum);
        }

        public static string Format(double value)
        {
            return value.ToString("#,0.##", UsCultureInfo);
        }

        /// <summary>
        /// Scales large counts by their size: 12345 becomes 12.345 and prints as "12.35 K", and
        /// 1500000 prints as "1.5 M".
        /// </summary>
        public static string FormatCoins(double val)
        {
            if (val <= 9999)
            {
                return Format(val);
            }

            if (val <= 999999)
            {
                val /= 1000.0;
                return Format(val) + " K";
            }

            if (val <= 999999999)
            {
                val /= 1000000.0;
                return Format(val) + " M";
            }

            // Past 999999999 the value stays in millions but loses its decimals, so 2500000000
            // prints as "2,500 M".
            val /= 1000000.0;
            return val.ToString("#,0", UsCultureInfo) + " M";
        }
    }
}
