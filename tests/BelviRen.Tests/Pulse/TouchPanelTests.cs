using System.Collections.Generic;
using Android.Views;
using Pulse.Platform.Android.Input;
using Xunit;

namespace BelviRen.Tests.Pulse
{
	public class TouchPanelTests
	{
		[Fact]
		public void MotionEventsBecomeTouchesFromTheDownPoint()
		{
			var panel = new AndroidTouchPanel();
			var seen = new List<string>();
			panel.Down += t => seen.Add("down " + t.Location.X + "," + t.Location.Y + " @" + t.Time);
			panel.Move += (from, to) => seen.Add("move " + from.Location.X + "," + from.Location.Y + " to " + to.Location.X + "," + to.Location.Y);
			panel.Up += (from, to) => seen.Add("up " + from.Location.X + "," + from.Location.Y + " to " + to.Location.X + "," + to.Location.Y);

			// A move before any down is dropped; coordinates are cut to whole pixels.
			panel.OnTouchEvent(MotionEvent.Obtain(0, 5, MotionEventActions.Move, 1, 1, 0));
			panel.OnTouchEvent(MotionEvent.Obtain(10, 10, MotionEventActions.Down, 10.9f, 20.2f, 0));
			panel.OnTouchEvent(MotionEvent.Obtain(10, 20, MotionEventActions.Move, 15f, 25f, 0));
			panel.OnTouchEvent(MotionEvent.Obtain(10, 30, MotionEventActions.Up, 30f, 40f, 0));

			Assert.Equal(new[] { "down 10,20 @10", "move 10,20 to 15,25", "up 10,20 to 30,40" }, seen);
		}
	}
}
