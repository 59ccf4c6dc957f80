/*
 * Tracks client events and sends out a cache using a session token.
 */
using BelviRen.Social.Analytics.Events;

namespace BelviRen.Social.Analytics
{
    public interface IAnalyticsService
    {
        void TrackEvent(IClientEvent clientEvent);

        void SendOutCache(string sessionToken);
    }
}
