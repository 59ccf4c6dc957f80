using System;

namespace BelviRen.Network
{
    /// <summary>
    /// The server answered with an error. Error.Message is the server's error name (E_...), the key
    /// by which the exception handler facade picks the exception that stands for it.
    /// </summary>
    public class ServerException : Exception
    {
        public ServerException(RequestError error)
            : base(error.Message)
        {
            Error = error;
        }

        public RequestError Error { get; private set; }
    }
}
