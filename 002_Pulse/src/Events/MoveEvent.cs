/*
 * A touch event that keeps the starting Touch in the base class and the current Touch of the move
 * in MoveTouch.
 */
using Pulse.Input;

namespace Pulse.Events
{
	public sealed class MoveEvent : AbstractTouchEvent
	{
		#region Public fields

		public readonly Touch MoveTouch;
		#endregion
		#region Constructors

		public MoveEvent(Touch beginTouch, Touch moveTouch) : base(beginTouch)
		{
			MoveTouch = moveTouch;
		}
		#endregion
	}

}
