/*
 * Drives a scroll view with drag resistance past the edges and spring-back inertia after release.
 * Positions are kept as offsets from GetDelta up to zero. Down hooks TouchedUpdate to the frame
 * pulse, and Move reports positions and accumulates speed. Up swaps to ScrollUpdate, which runs
 * Decelerate each frame until every axis settles and then raises OnScrollFinished. Cancel unhooks
 * both frame handlers.
 */
using System;
using Pulse;
using Pulse.Scene;
using BelviRen.Common.CachedTable;

namespace BelviRen.Lobby.ScrolledShop
{
	public class CarouselScrollBehavior : ScrollBehavior
	{
		private readonly WeakEventHandler<IFramePulse, CarouselScrollBehavior, float> _touchedUpdate;
		private readonly WeakEventHandler<IFramePulse, CarouselScrollBehavior, float> _scrollUpdate;
		private readonly IFramePulse _pulse;
		private Size _scrollSize;
		private Size _contentSize;
		private float _frameDt;
		private Vector2D _currPos;
		private Vector2D _acceleration;
		private bool _horizontalScrolled;
		private bool _verticalScrolled;
		private bool _isScrolled;
		private const float AccelEps = 0.1f;

		public CarouselScrollBehavior(IFramePulse pulse)
		{
			_pulse = pulse;

			SpringStiffness = 15;
			Damping = 8;
			Resistance = 200.0f;
			ScrollThreshold = 0.01f;

			_touchedUpdate = WeakEventHandler.Make<IFramePulse, CarouselScrollBehavior, float>(
				pulse, this,
				(c, p) => c.TouchedUpdate(p),
				(s, e) => s.FramePulsate -= e);
			
			_scrollUpdate = WeakEventHandler.Make<IFramePulse, CarouselScrollBehavior, float>(
				pulse, this,
				(c, p) => c.ScrollUpdate(p),
				(s, e) => s.FramePulsate -= e);
		}

		public float SpringStiffness { get; set; }

		public float Damping { get; set; }

		public float Resistance { get; set; }

		public float ScrollThreshold { get; set; }

		public override void Cancel()
		{
			_acceleration = Vector2D.Zero;

			_pulse.FramePulsate -= _scrollUpdate;
			_pulse.FramePulsate -= _touchedUpdate;
			_isScrolled = false;
		}

		public override void Down(Vector2D position)
		{
			// _isScrolled stops repeated Down calls from subscribing TouchedUpdate twice.
			if (!_isScrolled)
			{
				_pulse.FramePulsate -= _scrollUpdate;
				_pulse.FramePulsate += _touchedUpdate;
				_isScrolled = true;
			}

			_acceleration = Vector2D.Zero;
		}

		public override void Move(Vector2D position, float dx, float dy, float touchDt)
		{
			var delta = GetDelta();
			var resistance = Vector2D.Zero;

			if (_horizontalScrolled)
			{
				resistance.X = CalculateResistance(position.X, dx, delta.X, 0);
			}

			if (_verticalScrolled)
			{
				resistance.Y = CalculateResistance(position.Y, dy, delta.Y, 0);
			}

			var distance = new Vector2D(dx, dy);
			// Inside the range resistance is 1, so the drag applies in full; past an edge it
			// shrinks the step.
			var resultPos = position + distance * resistance;

			OnChangePosition(new Vector2D(-resultPos.X, -resultPos.Y));

			_currPos = new Vector2D(resultPos.X, resultPos.Y);

			// Turns the last frame time, treated as milliseconds, into frames per second, e.g. 16
			// gives 62.5; values below 1 count as 1.
			var frameRate = 1000 / Math.Max(_frameDt, 1);

			var calcAccel = distance * resistance * frameRate;

			_acceleration += calcAccel;
		}

		public override void Up(Vector2D position, float dx, float dy, float dt)
		{
			if (_isScrolled)
			{
				_pulse.FramePulsate -= _touchedUpdate;
				_pulse.FramePulsate += _scrollUpdate;
				_isScrolled = false;
			}
		}

		private void TouchedUpdate(float time)
		{
			_frameDt = time;
			// Halving speed every held frame makes only recent moves count toward the fling.
			_acceleration *= 0.5f;
		}

		private void ScrollUpdate(float time)
		{
			if (Decelerate(time))
			{
				_pulse.FramePulsate -= _scrollUpdate;
				OnScrollFinished();
			}
		}

		public override void SetParams(Size scrollSize, Size contentSize)
		{
			_scrollSize = scrollSize;
			_contentSize = contentSize;
			_horizontalScrolled = contentSize.Width > scrollSize.Width;
			_verticalScrolled = contentSize.Height > scrollSize.Height;

			if (!_horizontalScrolled)
			{
				_currPos.X = 0.0f;
			}

			if (!_verticalScrolled)
			{
				_currPos.Y = 0.0f;
			}
		}
		
		/// <summary>
		/// Lowest allowed position: scroll size minus content size, or zero when content fits, e.g.
		/// a 400 view over 1000 content gives -600, so positions run from -600 to 0.
		/// </summary>
		private Vector2D GetDelta()
		{
			var width = _contentSize.Width < _scrollSize.Width ? _scrollSize.Width : _contentSize.Width;
			var height = _contentSize.Height < _scrollSize.Height ? _scrollSize.Height : _contentSize.Height;

			return new Vector2D(_scrollSize.Width, _scrollSize.Height) - new Vector2D(width, height);
		}

		/// <summary>
		/// Returns 1 unless v is past an edge and still moving away; then it drops linearly with
		/// the overshoot to 0 at Resistance, e.g. 50 past with Resistance 200 gives 0.75.
		/// </summary>
		private float CalculateResistance(float v, float direction, float min, float max)
		{
			float distance;
			
			if (v > max && direction > 0)
			{
				distance = v - max;
			}
			else if (v < min && direction < 0)
			{
				distance = min - v;
			}
			else
			{
				return 1;
			}
			
			return Resistance > distance ? (Resistance - distance) / Resistance : 0;
		}
		
		private bool Calculate(ref float pos, ref float accel, float min, float max, float dt)
		{
			var res = CalculateResistance(pos, accel, min, max);
			
			// With min and max both 0 the spring pulls speed toward zero, scaling it by 1 - dt *
			// Damping, e.g. 0.872 for 0.016 s and Damping 8.
			accel = CalculateSpring(accel, 0, 0, Damping, dt) * res;
			pos += accel * dt;

			// Moves an out-of-range position toward the nearest edge by SpringStiffness; inside
			// the range change is 0.
			var change = pos - CalculateSpring(pos, min, max, SpringStiffness, dt);

			pos -= change;

			// Returns false, meaning the axis has stopped, once speed is tiny and the position is
			// near 0 or min (snapped exactly) or the spring correction is negligible.
			if (System.Math.Abs(accel) < AccelEps)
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

				if (Math.Abs(change) < AccelEps)
				{
					return false;
				}
			}

			return true;
		}

		private float Spring(float v, float t, float stiffness, float dt)
		{
			var delta = t - v;
			return v + (delta * dt) * stiffness;
		}

		private float CalculateSpring(float v, float min, float max, float stiffness, float dt)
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
			var pos = _currPos;
			var delta = GetDelta();

			// Frame time is clamped to at least 1 and passed to Calculate divided by 1000.
			dt = Math.Max(dt, 1);

			var horizontalDone = false;
			var verticalDone = false;
			
			if (_horizontalScrolled)
			{
				horizontalDone = Calculate(ref pos.X, ref _acceleration.X, delta.X, 0, dt / 1000);
			}

			if (_verticalScrolled)
			{
				verticalDone = Calculate(ref pos.Y, ref _acceleration.Y, delta.Y, 0, dt / 1000);
			}

			if (_currPos.X != pos.X || _currPos.Y != pos.Y)
			{
				_currPos = new Vector2D(pos.X, pos.Y);
				OnChangePosition(_currPos * -1);
			}

			// An unscrolled axis counts as stopped, so this returns true only when no axis is
			// still moving.
			return !(horizontalDone || verticalDone);
		}
	}
}
