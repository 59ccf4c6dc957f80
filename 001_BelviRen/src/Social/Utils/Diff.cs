/*
 * Parses a stored string into T: enum types by member name through Enum.Parse, all others through
 * Convert.ChangeType.
 */
using System;
using System.Reflection;

namespace BelviRen.Social.Utils
{
	public class Diff
	{
		public static T ConvertString<T>(string val)
		{
			if (typeof(T).GetTypeInfo().IsEnum)
			{
				return (T)Enum.Parse(typeof(T), val);
			}

			return (T) Convert.ChangeType(val, typeof (T));
		}
	}
}
