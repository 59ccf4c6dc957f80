/*
 * Receives one touch sequence; every callback after Begin also gets the touch that began it.
 */
namespace Pulse.Input
{
    public interface ITouchListener
    {
        void Begin(Touch begin);

        void Move(Touch begin, Touch move);

        void End(Touch begin, Touch up);

        void Cancel(Touch begin);
    }
}
