/*
 * ScrollBehavior turns touch input (Down, Move, Up) into content offsets, reported through
 * ChangePosition, and signals ScrollFinished. BounceableScrollBehavior moves from Idle to Moved on
 * Down, to Scrolled on Up, and back to Idle once its per-frame update, fed by IFramePulse, finds
 * the motion settled. Dragging past the bounds is damped by a resistance factor. After release,
 * velocity decays and a spring pulls the position back between _delta and 0. SetParams must run
 * first, because an axis scrolls only when its content is larger than the view.
 */
using System;

namespace Pulse.Scene
{
	public abstract class ScrollBehavior
	{
		public event Action<Vector2D> ChangePosition;

		public event Action ScrollFinished;

		protected void OnChangePosition(Vector2D position)
		{
			if (ChangePosition != null)
			{
				ChangePosition.Invoke(position);
			}
		}

		protected void OnScrollFinished()
		{
			if (ScrollFinished != null)
			{
				ScrollFinished.Invoke();
			}
		}

		public abstract void Cancel();

		public abstract void Down(Vector2D position);

		public abstract void Move(Vector2D position, float dx, float dy, float dt);

		/// <summary>
		/// Moves the content to the position without a touch, as a drag to it would.
		/// </summary>
		public void Move(Vector2D position)
		{
			// Negated like every other reported position, so a scroll to a given point matches a
			// drag that ends there.
			OnChangePosition(new Vector2D(-position.X, -position.Y));
		}

		public abstract void Up(Vector2D position, float dx, float dy, float dt);

		public abstract void SetParams(Size scrollSize,
			Size contentSize);
	}

	public class BounceableScrollBehavior : ScrollBehavior
	{
		enum State
		{
			Idle,
			Moved,
			Scrolled
		}

		/// <summary>
		/// Lowest allowed position on each axis (viewport minus content, zero or below); the upper
		/// bound is always 0.
		/// </summary>
		private Vector2D _delta;
		private Vector2D _currPos;
		/// <summary>
		/// Despite its name, used as a velocity in units per second: Calculate adds it to the
		/// position, scaled by seconds.
		/// </summary>
		private Vector2D _acceleration;
		private State _state;
		private bool _hScrolled;
		private bool _vScrolled;
		/// <summary>
		/// Duration of the last frame in milliseconds while dragging, used to turn drag deltas into
		/// per-second amounts.
		/// </summary>
		private float _frameDt;

		public float SpringStiffness;
		public float Damping;
		public float Resistance;
		public float ScrollThreshold;

		private const float AccelEps = 0.1f;

		public BounceableScrollBehavior(IFramePulse pulse)
		{
			SpringStiffness = 6.0f;
			Damping = 2.0f;
			Resistance = 200.0f;
			ScrollThreshold = 0.01f;

			// Subscribes through WeakEventHandler.Make, passing an OnUpdate callback and an action
			// that removes the handler again.
			pulse.FramePulsate += WeakEventHandler.Make<IFramePulse, BounceableScrollBehavior, float>(pulse,
				this,
				(c, p) => c.OnUpdate(p),
				(s, e) => s.FramePulsate -= e);

			_state = State.Idle;
		}

		public override void Cancel()
		{
			_acceleration = Vector2D.Zero;
			_state = State.Idle;
		}

		public override void Down(Vector2D position)
		{
			_currPos = position;
			_acceleration = Vector2D.Zero;
			_state = State.Moved;
			_frameDt = 0.0f;
		}

		public override void Move(Vector2D position, float dx, float dy, float dt)
		{
			if (_state == State.Moved)
			{
				var d = Vector2D.Zero;

				if (_hScrolled)
				{
					// Past an edge and moving outward, the drag delta is scaled down by the
					// resistance factor; inside the bounds it passes through unchanged.
					d.X = CalculateResistance(position.X, dx, _delta.X, 0)*dx;
				}

				if (_vScrolled)
				{
					d.Y = CalculateResistance(position.Y, dy, _delta.Y, 0)*dy;
				}

				_currPos = position + d;

				// Milliseconds become frames per second, with a 1 ms floor so 0 gives 1000:
				// frameDt 16 gives 62.5, and a delta of 2 adds 125 to the velocity.
				var fps = 1000.0f/Math.Max(_frameDt, 1.0f);
				_acceleration = _acceleration + d * fps;

				OnChangePosition(new Vector2D(-_currPos.X, -_currPos.Y));
			}
		}

		public override void Up(Vector2D position, float dx, float dy, float dt)
		{
			if (_state == State.Moved)
			{
				// On release, the event's own dt sets the rate instead of the last frame's
				// duration.
				var fps = 1000.0f/Math.Max(dt, 1.0f);

				var d = Vector2D.Zero;

				if (_hScrolled)
				{
					d.X = CalculateResistance(position.X, dx, _delta.X, 0)*dx*fps;
				}

				if (_vScrolled)
				{
					d.Y = CalculateResistance(position.Y, dy, _delta.Y, 0)*dy*fps;
				}

				_acceleration = _acceleration + d;

				_state = State.Scrolled;
			}
		}

		private void OnUpdate(float time)
		{
			if (_state == State.Moved)
			{
				_frameDt = time;
				// While dragging, the velocity is halved each frame, so on release it reflects
				// mostly recent movement.
				_acceleration *= 0.5f;
			}
			else if (_state == State.Scrolled)
			{
				if (Decelerate(time))
				{
					_state = State.Idle;
					OnScrollFinished();
				}
			}
		}

		public override void SetParams(Size scrollSize, Size contentSize)
		{
			// Content 300 in a view of 200 gives -100 and enables that axis; content that fits
			// gives 0 and disables it.
			_delta.X = contentSize.Width <= scrollSize.Width ? 0 : scrollSize.Width - contentSize.Width;
			_delta.Y = contentSize.Height <= scrollSize.Height ? 0 : scrollSize.Height - contentSize.Height;

			_hScrolled = contentSize.Width > scrollSize.Width;
			_vScrolled = contentSize.Height > scrollSize.Height;
		}

		private float CalculateResistance(float v, float direction, float min, float max)
		{
			float d;
			// Returns 1 inside the bounds or when moving back toward them. Past an edge it falls
			// linearly to 0 over Resistance units: with Resistance 200, 50 units past gives 0.75,
			// and 200 or more gives 0.
			if (v > max && direction > 0)
			{
				d = v - max;
			}
			else if (v < min && direction < 0)
			{
				d = min - v;
			}
			else
			{
				return 1;
			}

			return Resistance > d ? (Resistance - d)/Resistance : 0;
		}

		private bool Calculate(ref float pos, ref float accel, float min, float max, float dt)
		{
			var r = CalculateResistance(pos, accel, min, max);

			// A spring toward 0 with Damping gives velocity * (1 - dt * Damping): dt 0.016 and
			// Damping 2 keep 96.8%, which is then scaled by resistance.
			accel = CalculateSpring(accel, 0, 0, Damping, dt)*r;

			pos += accel*dt;

			// springedPos is (pos - bound) * dt * stiffness outside the bounds and 0 inside: 50
			// past the upper bound at dt 0.016 with stiffness 6 pulls the position back from 50 to
			// 45.2.
			var spp = CalculateSpring(pos, min, max, SpringStiffness, dt);
			var springedPos = pos - spp;

			pos -= springedPos;

			// Once velocity is below AccelEps, the axis settles and returns false: it snaps to 0
			// or to min when within AccelEps of either, or stops once the spring correction is
			// negligible.
			if (Math.Abs(accel) < AccelEps)
			{
				if (Math.Abs(pos) < AccelEps)
				{
					pos = 0;
					accel = 0;
					return false;
				}

				if (Math.Abs(min - pos) < AccelEps)
				{
					pos = min;
					accel = 0;
					return false;
				}

				if (Math.Abs(springedPos) < AccelEps)
				{
					return false;
				}
			}

			return true;
		}

		private static float Spring(float v, float t, float stiffness, float dt)
		{
			var errorDelta = t - v;
			return v + errorDelta*dt*stiffness;
		}

		private static float CalculateSpring(float v, float min, float max, float stiffness, float dt)
		{
			if (v > max)
			{
				return Spring(v, max, stiffness, dt);
			}

			if (v < min)
			{
				return Spring(v, min, stiffness, dt);
			}

			return v;
		}

		private bool Decelerate(float dt)
		{
			// Clamps dt to at least 1 ms; each axis then gets it in seconds.
			dt = Math.Max(dt, 1.0f);

			var a = Calculate(ref _currPos.X, ref _acceleration.X, _delta.X, 0, dt/1000.0f);
			var b = Calculate(ref _currPos.Y, ref _acceleration.Y, _delta.Y, 0, dt/1000.0f);

			OnChangePosition(_currPos*-1);

			// Finished only when both axes report settled.
			return !(a || b);
		}
	}
}
