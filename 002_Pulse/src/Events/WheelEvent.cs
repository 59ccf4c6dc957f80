/*
 * A touch event for wheel input that stores a Direction and a float delta alongside the Touch.
 * Both values are set once in the constructor.
 */
using Pulse.Input;

namespace Pulse.Events
{
	public sealed class WheelEvent : AbstractTouchEvent
    {
        #region Public fields
        public readonly float WheelDelta;
        public readonly Input.Direction Direction;
        #endregion
        #region Constructors
        public WheelEvent(Touch touch, Input.Direction direction, float wheelDelta)
            : base(touch)
        {
            WheelDelta = wheelDelta;
            Direction = direction;
        }
        #endregion
    }

}
