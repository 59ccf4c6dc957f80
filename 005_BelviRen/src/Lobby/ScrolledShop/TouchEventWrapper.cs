/*
 * Wraps a touch as an event that can carry another touch event in WrappedEvent.
 */
using Pulse;
using Pulse.Events;
using Pulse.Input;
using Pulse.Scene;

namespace BelviRen.Lobby.ScrolledShop
{
    class TouchEventWrapper : AbstractTouchEvent
    {
		public AbstractTouchEvent WrappedEvent;
        
		public TouchEventWrapper(Touch touch)
            : base(touch)
        {
        }
    }
}
