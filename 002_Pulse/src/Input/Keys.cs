/*
 * Key codes for device and system buttons, editing keys, the digits 0 to 9 and a few symbols;
 * Unknown is 0.
 */
namespace Pulse.Input
{
    public enum Keys
    {
        Unknown,
        Back,
        Home,
        Menu,
        Search,
        Call,
        Endcall,
        VolumeUp,
        VolumeDown,
        BackSpace,
        Enter,
        Space,
        Number0,
        Number1,
        Number2,
        Number3,
        Number4,
        Number5,
        Number6,
        Number7,
        Number8,
        Number9,
        Tilda,
        Minus,
        Plus
    }
}
