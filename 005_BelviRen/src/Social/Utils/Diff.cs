/*
 * Converts a stored string to T. Enums go through Enum.Parse, which accepts a name or a number;
 * all other types go through Convert.ChangeType.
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

            return (T)Convert.ChangeType(val, typeof(T));
        }
    }
}
