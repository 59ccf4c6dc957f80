/*
 * Base event for touch input that carries the Touch which started it.
 */
using Pulse.Input;

namespace Pulse.Events
{
	public class AbstractTouchEvent : Event
	{
        #region Public fields
        public readonly Touch Touch;
        #endregion
        #region Constructors

        public AbstractTouchEvent(Touch touch)
		{
            Touch = touch;
		}

		#endregion
	}
}
