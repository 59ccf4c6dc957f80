/*
 * Turns Android single-pointer motion events into engine touches. A Down event records the
 * starting touch, and later Move and Up events are reported together with that start. Move and Up
 * are ignored until a first Down arrives, and other actions are ignored entirely.
 */
using Android.Views;
using Pulse.Input;

namespace Pulse.Platform.Android.Input
{
	internal class AndroidTouchPanel : TouchPanel
	{
		private Touch _beginTouch;

		public AndroidTouchPanel()
		{
		}

		public void OnTouchEvent(MotionEvent e)
		{
			var touch = TouchFromMotionEvent(e);
			switch(e.Action)
			{
				case MotionEventActions.Down:
					_beginTouch = touch;
					DoDown(touch);
					break;
				case MotionEventActions.Move:
					if(_beginTouch != null)
					{
						DoMove(_beginTouch, touch);
					}
					break;
				case MotionEventActions.Up: 
					if(_beginTouch != null)
					{
						DoUp(_beginTouch, touch);
					}
					break;
			}
		}

		private static Touch TouchFromMotionEvent(MotionEvent e)
		{
			// Coordinates are truncated to whole pixels and stamped with the event time.
			var vector = new Point((int) e.GetX(), (int) e.GetY());
			var touch = new Touch(vector, e.EventTime);
			return touch;
		}

		protected override void Dispose(bool disposing)
		{
		}
	}
}
