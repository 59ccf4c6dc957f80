/*
 * Initial data for soft input, which holds only keyboard data.
 */
namespace Pulse.Input
{
    public struct InputInitialData
    {
        public KeyboardInitialData Keyboard;
    }
}
