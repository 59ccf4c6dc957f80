/*
 * Groups rival animation state names with two rival enums; nothing in this class links the strings
 * to the enum values.
 */
namespace BelviRen.Common {

public class Rival
{
    public static readonly string[] RivalStates = {
        "noAnim",
        "up",
        "active"
    };   

    public enum BraggedState
    {
        NotBragged,
        Bragged,
        Nobody,
    }

    public enum State
    {
        Hunt,
        Overtaken,
        Collected    
    }
}

}
