/*
 * Gives raw pointer input as events. Callers send input in through the Do methods, which raise the
 * matching event only while IsEnabled is true and a handler is attached. Disabling the panel
 * therefore drops input rather than queuing it.
 */
using System;

namespace Pulse.Input
{
    public enum Direction
    {
        Horizontal,
        Vertical
    }

    public abstract class TouchPanel : Disposable
    {
        protected TouchPanel()
        {
            // Panels start enabled, and setting IsEnabled to false silences every event, including
            // the wheel.
            IsEnabled = true;
        }

        public bool IsEnabled { get; set; }

        public event Action<Touch> Down;
        /// <summary>
        /// Move and Up pass the touch that began the gesture first and the current touch second.
        /// </summary>
        public event Action<Touch, Touch> Move;
        public event Action<Touch, Touch> Up;
        public event Action<Touch> Cancel;
        public event Action<Touch> PointerMoved;

        public event Action<Touch, Direction, float> WheelChanged;

        public void DoDown(Touch t)
        {
            RaiseEvent(Down, t);
        }

        public void DoMove(Touch t1, Touch t2)
        {
            RaiseEvent(Move, t1, t2);
        }

        public void DoUp(Touch t1, Touch t2)
        {
            RaiseEvent(Up, t1, t2);
        }

        public void DoCancel(Touch t1)
        {
            RaiseEvent(Cancel, t1);
        }

        public void DoPointerMove(Touch t)
        {
            RaiseEvent(PointerMoved, t);
        }

        public void DoWheelChanged(Touch t1, Direction direction, float wheelDelta)
        {
            if (IsEnabled && WheelChanged != null)
                WheelChanged(t1, direction, wheelDelta);
        }

        private void RaiseEvent(Action<Touch> handler, Touch touch)
        {
            if (IsEnabled && handler != null)
                handler(touch);
        }

        private void RaiseEvent(Action<Touch, Touch> handler, Touch touch1, Touch touch2)
        {
            if (IsEnabled && handler != null)
                handler(touch1, touch2);
        }
    }
}
