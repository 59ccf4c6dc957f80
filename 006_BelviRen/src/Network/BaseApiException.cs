using System;

namespace BelviRen.Network
{
    /// <summary>
    /// Base of the exceptions that stand for one known server error; the ServerException that
    /// carried it is the inner exception.
    /// </summary>
    public class BaseApiException : Exception
    {
        public BaseApiException(ServerException ex)
            : base(ex.Message, ex)
        {
        }
    }
}
