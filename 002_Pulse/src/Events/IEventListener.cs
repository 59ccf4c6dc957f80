/*
 * Receives events through SendEvent and has a settable BlockEvents flag.
 */
namespace Pulse.Events
{
    public interface IEventListener
    {
        bool BlockEvents { get; set; }

        void SendEvent(Event e);
    }
}
