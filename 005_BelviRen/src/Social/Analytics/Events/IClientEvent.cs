/*
 * An analytics event with a settable type string, a long timestamp, a model and an
 * EventDescriptor.
 */
using BelviRen.Social.Services;

namespace BelviRen.Social.Analytics.Events
{
    public interface IClientEvent
    {
        string EventType { get; set; }

        long EventTs { get; set; }

        IClientEventModel GetModel();

        EventDescriptor GetEventDescriptor();
    }
}
