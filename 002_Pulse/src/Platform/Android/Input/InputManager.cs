/*
 * Binds the shared input manager to the Android keyboard.
 */
using Pulse.Input;

namespace Pulse.Platform.Android.Input
{
	internal sealed class InputManager : InputManagerBase<Keyboard>
	{
		public InputManager(Keyboard keyboard) : base(keyboard) {}
	}
}
