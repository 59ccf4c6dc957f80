/*
 * Receives Android KeyEvent objects and answers each one with a bool result.
 */
using Android.Views;
using Pulse.Platform.Android.Input;

namespace Pulse.Platform.Android.Input
{
	public interface IKeyEventListener
	{
		bool HandleKeyEvent(KeyEvent e);
	}
}
