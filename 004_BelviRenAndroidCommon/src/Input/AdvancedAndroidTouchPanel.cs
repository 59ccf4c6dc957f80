/*
 * Reduces Android motion events to a single gesture for the Pulse touch panel: the first down
 * starts it, each move reports the start point and the latest point, and an up ends it. A down
 * while a gesture is active is ignored, so extra fingers cannot restart the gesture. Coordinates
 * come from GetX and GetY, which read the first pointer of the event.
 */
using Android.Views;
using Pulse;
using Pulse.Input;
using Touch = Pulse.Input.Touch;

namespace BelviRen.Android.Common.Input
{
    public class AdvancedAndroidTouchPanel : TouchPanel
    {
        private bool _isTouching;
        private Touch _beginTouch;
        private Touch _currentTouch;
        private const int FirstPointerIndex = 0;

        public AdvancedAndroidTouchPanel()
        {
        }

        public void OnTouchEvent(MotionEvent e)
        {
            switch (e.Action)
            {
                case MotionEventActions.Down:
                case MotionEventActions.PointerDown:
                    // Only the first finger starts a gesture; later downs are dropped until the
                    // gesture ends.
                    if (!_isTouching)
                    {
                        _beginTouch = TouchFrom(e);
                        _currentTouch = _beginTouch;
                        DoDown(_beginTouch);
                        _isTouching = true;
                    }
                    break;
                case MotionEventActions.Move:
                    if (_isTouching)
                    {
                        _currentTouch = TouchFrom(e);
                        // Each move passes the fixed start touch together with the newest
                        // position, e.g. for drag distance.
                        DoMove(_beginTouch, _currentTouch);
                    }
                    break;
                case MotionEventActions.Up:
                // A PointerUp ends the gesture even though another finger may still be on the
                // screen.
                case MotionEventActions.PointerUp:
                    if (_isTouching)
                    {
                        // The end position is the last one recorded by Down or Move; the up
                        // event's own coordinates are not read.
                        DoUp(_beginTouch, _currentTouch);
                        _isTouching = false;
                    }
                    break;
            }
        }

        private Touch TouchFrom(MotionEvent e)
        {
            // Coordinates are truncated to whole pixels, e.g. 120.7 becomes 120.
            var point = new Point((int)e.GetX(), (int)e.GetY());
            var touch = new Touch(point, e.EventTime);
            return touch;
        }

        protected override void Dispose(bool disposing)
        {
            // do nothing
        }
    }
}
