/*
 * Initial text for a keyboard.
 */
namespace Pulse.Input
{
    public struct KeyboardInitialData
    {
        public string Text;
    }
}
