using System;
using BelviRen.Network;

namespace BelviRen.Social.Services
{
    /// <summary>
    /// Holds the device authorization key and a separate Lanmeza session token. AuthorizationChanged
    /// signals updates.
    /// </summary>
    public interface IAuthorizationHolder
    {
        string GetAuthorizationKey();

        void RemoveAuthorizationKey();

        void SetAuthorization(DeviceAuthorizationResult authorization);

        void SetLanmezaToken(string token);

        string LanmezaSessionToken { get; }

        bool IsStandAlone { get; }

        bool IsFirstLogin { get; }

        string AuthId { get; }

        void Update();

        event Action AuthorizationChanged;
    }
}
