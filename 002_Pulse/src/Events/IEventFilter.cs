/*
 * Gives a boolean verdict on an event for a given listener.
 */
namespace Pulse.Events
{
    public interface IEventFilter
    {
        bool FilterEvent(IEventListener listener, Event e);
    }
}
