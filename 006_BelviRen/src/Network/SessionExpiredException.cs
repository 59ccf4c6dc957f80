namespace BelviRen.Network
{
    /// <summary>
    /// The session sent with the request has expired (E_SESSION_EXPIRED).
    /// </summary>
    public class SessionExpiredException : BaseApiException
    {
        public SessionExpiredException(ServerException ex)
            : base(ex)
        {
        }
    }
}
