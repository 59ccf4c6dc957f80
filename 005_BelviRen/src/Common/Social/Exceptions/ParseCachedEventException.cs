/*
 * Exception whose message quotes the cached data between vertical bars, so empty input or leading
 * and trailing whitespace stays visible. One constructor also keeps the inner exception.
 */
using System;

namespace BelviRen.Common.Social.Exceptions
{
    internal class ParseCachedEventException : Exception
    {
        public ParseCachedEventException(string data, Exception innerException)
            : base(GetMessage(data), innerException)
        {
        }

        public ParseCachedEventException(string data)
            : base(GetMessage(data))
        {
        }

        private static string GetMessage(string data)
        {
            return "Cannot parse the following cached data => |" + data + "|";
        }
    }
}
