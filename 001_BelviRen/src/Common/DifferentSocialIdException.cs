/*
 * Wraps a ServerException in its own BaseApiException subtype, letting callers catch it
 * separately.
 */
using BelviRen.Network;
using BelviRen.Social.Network.Api.Common;

namespace BelviRen.Common
{
    public class DifferentSocialIdException : BaseApiException
    {
        public DifferentSocialIdException(ServerException ex)
            : base(ex)
        {
        }
    }
}
