/*
 * A touch event that holds only its starting Touch.
 */
using Pulse.Input;

namespace Pulse.Events
{
	public sealed class LongTouchEvent : AbstractTouchEvent
	{
		#region Constructors
		public LongTouchEvent(Touch touch) : base(touch)
		{ }
		#endregion
	}
}
