/*
 * Two run states of a state machine: not running and running.
 */
namespace Pulse.Fsm
{
    public enum State
    {
        NotRunning,
        Running
    }
}
