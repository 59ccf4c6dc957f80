/*
 * Three stages in a state's life: exited, entering and entered.
 */
namespace Pulse.Fsm
{
    public enum StateStatus
    {
        Exited,
        Entering,
        Entered
    }
}
