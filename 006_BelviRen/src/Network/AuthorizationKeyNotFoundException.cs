namespace BelviRen.Network
{
    /// <summary>
    /// The server knows no authorization by the key sent (E_AUTHORIZATION_KEY_NOT_FOUND).
    /// </summary>
    public class AuthorizationKeyNotFoundException : BaseApiException
    {
        public AuthorizationKeyNotFoundException(ServerException ex)
            : base(ex)
        {
        }
    }
}
