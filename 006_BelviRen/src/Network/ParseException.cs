using System;

namespace BelviRen.Network
{
    /// <summary>
    /// The reply of the server could not be read as the expected data.
    /// </summary>
    public class ParseException : Exception
    {
        public ParseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
