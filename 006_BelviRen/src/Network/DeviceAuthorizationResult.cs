using System.Collections.Generic;
using BelviRen.Social.Services;

namespace BelviRen.Network
{
    /// <summary>
    /// Outcome of a sign-in. It succeeds when the server opened a session; without one the server
    /// names the two accounts the device and the social account belong to, and the caller signs
    /// in again with the one it selects.
    /// </summary>
    public class DeviceAuthorizationResult
    {
        private DeviceAuthorizationResult(AuthorizationInfo info)
        {
            Info = info;
            Success = !string.IsNullOrEmpty(info.Session);
            if (!Success)
            {
                UserAmbiguity = new UserAmbiguity(info.NewUser, info.PreviousUser);
            }
        }

        public static DeviceAuthorizationResult FromApiResponse(AuthorizationInfo info)
        {
            return new DeviceAuthorizationResult(info);
        }

        public bool Success { get; private set; }
        public AuthorizationInfo Info { get; private set; }
        public UserAmbiguity UserAmbiguity { get; private set; }

        public string Session
        {
            get { return Info.Session; }
        }

        public string AuthorizationKey
        {
            get { return Info.AuthorizationKey; }
        }

        public string AuthorizationType
        {
            get { return Info.AuthorizationType; }
        }

        public List<ClientConfigProperty> ClientConfigProperties
        {
            get { return Info.ClientConfigProperties; }
        }
    }
}
