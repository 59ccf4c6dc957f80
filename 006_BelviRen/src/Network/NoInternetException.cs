using System;

namespace BelviRen.Network
{
    /// <summary>
    /// The server could not be reached, the request timed out, or its reply was unusable.
    /// </summary>
    public class NoInternetException : Exception
    {
        public NoInternetException(Exception innerException)
            : base(innerException.Message, innerException)
        {
        }

        public NoInternetException(string message)
            : base(message)
        {
        }
    }
}
