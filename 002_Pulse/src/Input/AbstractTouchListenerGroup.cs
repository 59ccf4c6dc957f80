/*
 * Passes each touch callback on to every listener in TouchListeners, in list order, so several
 * gestures can share one touch stream. Subclasses can override the virtual methods to change
 * touches before calling the base method to pass them on.
 */
using System.Collections.Generic;

namespace Pulse.Input
{
    public abstract class AbstractTouchListenerGroup : ITouchListener
    {
        /// <summary>
        /// Only the reference is read-only, so callers add and remove listeners on the list
        /// directly. When the list is empty, every callback does nothing.
        /// </summary>
        public readonly List<ITouchListener> TouchListeners;

        protected AbstractTouchListenerGroup()
        {
            TouchListeners = new List<ITouchListener>();
        }

        public virtual void Begin(Touch begin)
        {
            for (int i = 0; i < TouchListeners.Count; i++)
            {
                TouchListeners[i].Begin(begin);
            }
        }

        public virtual void Move(Touch begin, Touch move)
        {
            for (int i = 0; i < TouchListeners.Count; i++)
            {
                TouchListeners[i].Move(begin, move);
            }
        }

        public virtual void End(Touch begin, Touch up)
        {
            for (int i = 0; i < TouchListeners.Count; i++)
            {
                TouchListeners[i].End(begin, up);
            }
        }

        public virtual void Cancel(Touch begin)
        {
            for (int i = 0; i < TouchListeners.Count; i++)
            {
                TouchListeners[i].Cancel(begin);
            }
        }
    }
}
