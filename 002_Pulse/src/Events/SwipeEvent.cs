/*
 * A touch event that adds the SwipeDirection of the swipe to the starting Touch.
 */
using Pulse.Input;

namespace Pulse.Events
{
	public sealed class SwipeEvent : AbstractTouchEvent
	{
		#region Public fields
		public readonly SwipeDirection Direction;
		#endregion
		#region Constructors
		public SwipeEvent (Touch t, SwipeDirection direction) : base(t)
		{
			Direction = direction;
		}
		#endregion
	}
}
