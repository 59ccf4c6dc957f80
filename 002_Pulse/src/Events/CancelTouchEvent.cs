/*
 * A touch event that holds only its starting Touch.
 */
using Pulse.Input;

namespace Pulse.Events
{
	public sealed class CancelTouchEvent : AbstractTouchEvent
	{

		#region Constructors
		public CancelTouchEvent(Touch touch) : base(touch)
		{ }
		#endregion
	}
}
