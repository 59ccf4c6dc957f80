using System;

namespace Pulse.Actions.Interval
{
	/// <summary>
	/// Fits Iterations runs of its action into its own Duration by speeding up or slowing down the
	/// action's time; when the duration is over the action is brought to its end.
	/// </summary>
	public class TimedIntervalAction : AbstractIntervalAction
	{
		readonly AbstractIntervalAction _action;
		readonly int _iterations;
		int _count;

		public TimedIntervalAction(AbstractIntervalAction action, int duration, int iterations)
		{
			_action = action;
			_iterations = iterations;
			Duration = duration;
		}

		protected override void OnBegin()
		{
			base.OnBegin();
			_count = 0;
			_action.Begin();
		}

		protected override bool OnStep(float delta)
		{
			Elapsed += delta;
			if (Elapsed >= Duration)
			{
				_action.End();
				return true;
			}
			var childDelta = delta * _action.Duration * _iterations / Duration;
			while (true)
			{
				var remaining = _action.Remaining;
				if (!_action.Step(childDelta))
					return false;
				if (++_count >= _iterations)
					return true;
				childDelta = Math.Max(childDelta - remaining, 0f);
				_action.Begin();
			}
		}

		protected override void OnEnd()
		{
			_action.End();
		}

		protected override void Update(float progress)
		{
		}
	}
}
