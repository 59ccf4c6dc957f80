/*
 * Holds authorization state: a key that can be fetched or removed, a DeviceAuthorizationResult
 * setter, a Lanmeza token setter and getter, standalone and first-login flags, an id and a type.
 * It also has an Update call and an AuthorizationChanged event.
 */
using System;
using BelviRen.Network;

namespace BelviRen.Social.Services
{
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
        string AuthorizationType { get; }

        void Update();

        event Action AuthorizationChanged;
    }
}
