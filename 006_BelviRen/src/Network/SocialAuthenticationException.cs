namespace BelviRen.Network
{
    /// <summary>
    /// The social account is not signed in or its sign-in failed.
    /// </summary>
    public class SocialAuthenticationException : BaseApiException
    {
        public SocialAuthenticationException(ServerException ex)
            : base(ex)
        {
        }
    }
}
