/*
 * Wraps a ServerException, handing it unchanged to the BaseApiException base constructor.
 */
using BelviRen.Network;

namespace BelviRen.Common {
    public class DifferentSocialIdException : BaseApiException {
        public DifferentSocialIdException(ServerException ex) :
            base(ex) {
           
        }
    }
}
