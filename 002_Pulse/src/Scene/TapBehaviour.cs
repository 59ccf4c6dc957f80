/*
 * Turns down, move and up pointer input into tap callbacks. The default behaviour reports every
 * down, but reports the up only when no move since that down went farther than Threshold.
 */
using System;
using OpenTK;

namespace Pulse.Scene
{
	public abstract class TapBehaviour
	{
		public Action<Vector2D> PointTouch;
		public Action<Vector2D> PointTouchUp;

		public float Threshold { get; set; }

		protected TapBehaviour ()
		{
		}

		public abstract void OnDown(Vector2D p);
		public abstract void OnMove(Vector2D p1, Vector2D p2);
		public abstract void OnUp(Vector2D p2);

		protected void DoPointTouch(Vector2D point)
		{
			if(PointTouch != null)
				PointTouch(point);
		}

		protected void DoPointTouchUp(Vector2D point)
		{
			if (PointTouchUp != null)
				PointTouchUp(point);
		}
	}

	public class DefaultTapBehaviour : TapBehaviour
	{
		bool _capture;
		public DefaultTapBehaviour ()
		{
			_capture = false;
		}

		public override void OnDown(Vector2D p)
		{
			_capture = true;
			DoPointTouch(p);
		}

		public override void OnMove(Vector2D p1, Vector2D p2)
		{
			var dx = p1.X - p2.X;
			var dy = p1.Y - p2.Y;

			// Threshold is compared with the squared distance of a single move step. For example,
			// (0,0) to (3,4) gives 25, so Threshold 25 keeps the tap and 24 cancels it. Once
			// cancelled, capture stays off until the next OnDown.
			if (dx * dx + dy * dy > Threshold)
			{
				_capture = false;
			}
		}

		public override void OnUp(Vector2D p)
		{
			if (_capture)
			{
				DoPointTouchUp(p);
			}
		}
	}

}
