/*
 * Holds no logic, only the RivalStates name array and the State and BraggedState enums used by
 * other code.
 */
namespace BelviRen.Common
{
    public class Rival
    {
        public static readonly string[] RivalStates = { "noAnim", "up", "active" };

        public enum State
        {
            Hunt,
            Overtaken,
            Collected
        }

        public enum BraggedState
        {
            NotBragged,
            Bragged
        }
    }
}
