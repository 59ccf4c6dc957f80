using BelviRen.Common;

namespace BelviRen.Utils
{
	/// <summary>
	/// Numbers as the game shows them, with a comma between thousands (12345 gives "12,345").
	/// </summary>
	public static class NumberEx
	{
		public static string ToCommaSeparatedString(this int value)
		{
			return NumberFormatter.Format(value);
		}

		public static string ToCommaSeparatedString(this long value)
		{
			return NumberFormatter.Format(value);
		}

		public static string ToCommaSeparatedString(this double value)
		{
			return NumberFormatter.Format(value);
		}
	}
}
