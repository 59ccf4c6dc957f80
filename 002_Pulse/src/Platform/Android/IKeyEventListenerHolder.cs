/*
 * Lets the key event listener be read and replaced on its holder.
 */
using Pulse.Platform.Android.Input;

namespace Pulse.Platform.Android
{
	internal interface IKeyEventListenerHolder
	{
		IKeyEventListener KeyListener { get; set; }
	}
}
