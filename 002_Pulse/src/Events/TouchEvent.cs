/*
 * A touch event that holds only its starting Touch.
 */
using Pulse.Input;

namespace Pulse.Events
{
	public sealed class TouchEvent : AbstractTouchEvent
	{

		#region Constructors
		public TouchEvent(Touch touch)
			: base(touch)
		{
		}
		#endregion
	}
}
