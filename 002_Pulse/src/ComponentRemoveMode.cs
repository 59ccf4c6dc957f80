/*
 * Three ways a component can be taken out: remove, deinitialize or dispose.
 */
namespace Pulse
{
    public enum ComponentRemoveMode
    {
        Remove,
        Deinitialize,
        Dispose
    }
}
