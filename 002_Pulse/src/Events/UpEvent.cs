/*
 * A touch event that keeps the starting Touch in the base class and the releasing Touch in
 * UpTouch.
 */
using Pulse.Input;

namespace Pulse.Events
{
	public sealed class UpEvent : AbstractTouchEvent
	{
		#region Public fields

		public readonly Touch UpTouch;

		#endregion
		#region Constructors

		public UpEvent(Touch beginTouch, Touch upTouch)
			: base(beginTouch)
		{
			UpTouch = upTouch;
		}
		#endregion
	}
}
