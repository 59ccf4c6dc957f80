/*
 * Formats numbers with en-US rules regardless of the current culture, for money, plain values and
 * compact coin counts.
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
		/// Examples: 9,999 prints as is, 15,000 becomes "15 K", and 1,234,567 becomes "1.23 M".
		/// </summary>
		public static string FormatCoins(double val)
		{
			if (val <= 9999)
			{
				return Format(val);
			}
			if (val <= 999999)
			{
				val /= 1000;
				return Format(val) + " K";
			}
			if (val <= 999999999)
			{
				val /= 1000000;
				return Format(val) + " M";
			}

			// Above 999,999,999 no decimals are kept, so 2,500,000,000 gives "2,500 M".
			val /= 1000000;
			return val.ToString("#,0", UsCultureInfo) + " M";
		}
	}
}
