/*
 * Tracks client events and sends out its cache, where sending takes a session token.
 */
using BelviRen.Social.Analytics.Events;

namespace BelviRen.Social.Analytics
{
    public interface IClientEventsTracker
    {
        void TrackEvent(IClientEvent clientEvent);
        void SendOutCache(string sessionToken);
    }
}
