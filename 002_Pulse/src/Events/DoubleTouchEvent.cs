/*
 * A touch event that holds only its starting Touch.
 */
using Pulse.Input;

namespace Pulse.Events
{
	public sealed class DoubleTouchEvent : AbstractTouchEvent
	{
		#region Constructors
		public DoubleTouchEvent(Touch touch)
			: base(touch)
		{
		}
		#endregion
	}
}
