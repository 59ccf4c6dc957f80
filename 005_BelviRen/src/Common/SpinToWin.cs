/*
 * Turns a wheel node through three phases: a constant-acceleration run-up, a constant-speed spin,
 * and a slowdown that comes to rest at a requested angle after extra full turns. WheelSpinAction
 * is the engine-facing action and forwards each Update to its replaceable ActiveAction. The
 * accelerating phase swaps itself for the constant-speed phase once it reaches full speed.
 * StopWheel swaps in the slowdown phase and then awaits the action's Done event. When the slowdown
 * returns true, the outer action latches that result and stops forwarding.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using Pulse;
using Pulse.Actions;
using Pulse.Events;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Menu;
using BelviRen.Network.Utils;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;

namespace BelviRen.Common
{
	internal class WheelSpinAction : AbstractAction
	{
		public BaseSpinAction ActiveAction { get; set; }
		private readonly Node _wheel;
		private bool _wheelUpdateResult;

		public WheelSpinAction(Node wheel, int timeToFullSpeed, double fullSpeed)
		{
			_wheel = wheel;
			ActiveAction = new AcceleratingSpinAction(this, wheel, fullSpeed, timeToFullSpeed);
		}

		
		public async Task StopWheel(float angle, int fullSpinsBeforeStop)
		{
			// The slowdown starts from the current phase's Velocity field, so it decelerates from
			// whatever speed the wheel has reached, whether it is still accelerating or already at
			// full speed.
			ActiveAction = new SlowDownSpinAction(_wheel, ActiveAction.Velocity, angle + 1, fullSpinsBeforeStop);
			// ConfigureAwait(false) means code after this await may resume off the caller's
			// synchronization context.
			await EventHelper.TaskFromEvent(h => Done += h, h => Done -= h).ConfigureAwait(false);
		}

		protected override bool Update(float elapsedtime, float lastupdatetime)
		{
			// Once a phase reports true the result is latched, so later frames no longer call
			// ActiveAction and keep returning completion.
			if (!_wheelUpdateResult)
			{
				_wheelUpdateResult = ActiveAction.Update(elapsedtime, lastupdatetime);
			}

			return _wheelUpdateResult;
		}
	}

	internal abstract class BaseSpinAction
	{
		protected readonly Node Wheel;
		protected double Acceleration;
		public double Velocity;
		private bool _initialized;

		protected BaseSpinAction(Node wheel, double acceleration = 0, double velocity = 0)
		{
			Wheel = wheel;
			Acceleration = acceleration;
			Velocity = velocity;
		}

		/// <summary>
		/// The first call runs DoInitialize with the current elapsed time, so a phase captures its
		/// start time and start angle when it first runs, not when it is constructed.
		/// </summary>
		public bool Update(float elapsedtime, float lastupdatetime)
		{
			if (!_initialized)
			{
				_initialized = true;
				DoInitialize(elapsedtime);
			}

			return InnerUpdate(elapsedtime, lastupdatetime);
		}

		protected abstract bool InnerUpdate(float elapsedtime, float lastupdatetime);

		protected virtual void DoInitialize(float alapsedtime)
		{
			
		}

		/// <summary>
		/// Constant-acceleration displacement v*t + a*t*t/2; e.g. Velocity 0.5, Acceleration -0.001
		/// and t 16 give 8 - 0.128 = 7.872.
		/// </summary>
		protected float GetAngleChange(float lastupdatetime)
		{
			float change = (float)(Velocity * lastupdatetime + Acceleration * lastupdatetime * lastupdatetime / 2);
			return change;
		}

		public virtual double GetVelocity()
		{
			return Velocity;
		}
	}

	internal class AcceleratingSpinAction : BaseSpinAction
	{
		private readonly WheelSpinAction _parent;
		private readonly double _fullSpeed;

		public AcceleratingSpinAction(WheelSpinAction parent, Node wheel, double fullSpeed, double acceleratingTime)
			: base(wheel, 0, 0)
		{
			_parent = parent;
			_fullSpeed = fullSpeed;
			// Acceleration is chosen so Velocity reaches fullSpeed after acceleratingTime; e.g.
			// fullSpeed 0.9 over 300 gives 0.003.
			Acceleration = fullSpeed / acceleratingTime;
		}

		protected override bool InnerUpdate(float elapsedtime, float lastupdatetime)
		{
			var v = Velocity + Acceleration * lastupdatetime;
			Velocity = v;
			if (Velocity >= _fullSpeed)
			{
				// Later frames go to a constant-speed phase, but this frame still advances the
				// angle with the velocity that just crossed full speed.
				_parent.ActiveAction = new SimpleSpinAction(Wheel, _fullSpeed);
			}
			// The angle is accumulated frame by frame and wrapped with %, which in C# keeps the
			// sign of the dividend.
			Wheel.TransformModel.Angle = (Wheel.TransformModel.Angle + GetAngleChange(lastupdatetime)) % 360;
			return false;
		}
	}

	internal class SimpleSpinAction : BaseSpinAction
	{
		public SimpleSpinAction(Node wheel, double velocity)
			: base(wheel, 0, velocity)
		{
		}

		protected override bool InnerUpdate(float elapsedtime, float lastupdatetime)
		{
			Wheel.TransformModel.Angle = (Wheel.TransformModel.Angle + GetAngleChange(lastupdatetime)) % 360;
			return false;
		}
	}

	internal class SlowDownSpinAction : BaseSpinAction
	{
		private readonly float _targetAngle;
		private readonly int _fullSpinsBeforeStop;
		private float _slowdownStart;
		private float _angleDiff;
		private float _initialAngle;
		private float _lastAngleChange;
		private double _currentVelocity;
		private bool _reversed;

		public SlowDownSpinAction(Node wheel, double initialVelocity, float targetAngle, int fullSpinsBeforeStop)
			: base(wheel, 0, initialVelocity)
		{
			_targetAngle = targetAngle;
			_fullSpinsBeforeStop = fullSpinsBeforeStop;
		}

		public override double GetVelocity()
		{
			return _currentVelocity;
		}

		protected override void DoInitialize(float elapsedtime)
		{
			_slowdownStart = elapsedtime;
			_initialAngle = Wheel.TransformModel.Angle;
			// Total degrees to travel is the full turns plus the gap from the start angle to the
			// target; e.g. 2 spins, target 91 and start 300 give 720 + 91 - 300 = 511.
			_angleDiff = (360 * _fullSpinsBeforeStop + _targetAngle - _initialAngle);
			// From v² = 2·a·d, this deceleration brings Velocity to zero after exactly _angleDiff
			// degrees; e.g. Velocity 0.5 over 511 degrees gives about -0.000245.
			Acceleration = - Velocity * Velocity / 2 / _angleDiff;
		}

		protected override bool InnerUpdate(float elapsedtime, float lastupdatetime)
		{
			// Time here is measured from the slowdown start rather than per frame. The angle is
			// recomputed from _initialAngle each frame instead of being accumulated, and
			// _currentVelocity is only exposed through GetVelocity.
			_currentVelocity = Velocity + Acceleration * (elapsedtime - _slowdownStart);
			var angleChange = GetAngleChange(elapsedtime - _slowdownStart);
			// Displacement is a parabola that peaks when velocity reaches zero. The first frame
			// whose change is smaller than the previous one means the peak has passed and the
			// wheel would turn back, so this is taken as the stop.
			if (! _reversed && _lastAngleChange > 0 && _lastAngleChange > angleChange)
			{
				_reversed = true;
				_lastAngleChange = 0;
			}

			
			if (_reversed)
			{
				// The wheel snaps exactly to the target and returns true, which WheelSpinAction
				// then latches.
				Wheel.TransformModel.Angle = _targetAngle;
				return true;
			}
			_lastAngleChange = angleChange;
			Wheel.TransformModel.Angle = (_initialAngle + angleChange) % 360;
			return false;
		}
	}
}
