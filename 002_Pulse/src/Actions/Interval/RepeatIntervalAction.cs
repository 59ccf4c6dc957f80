/*
 * Steps one interval action and, when a run ends inside a step, begins it again within that step,
 * so one large step can complete several runs.
 */
using System;

namespace Pulse.Actions.Interval
{
	/// <summary>
	/// Runs its action Iterations times in a row; time left over from one run starts the next.
	/// </summary>
	public class RepeatIntervalAction : AbstractIntervalAction
	{
		readonly AbstractIntervalAction _action;
		readonly int _iterations;
		int _count;

		public RepeatIntervalAction(AbstractIntervalAction action, int iterations)
		{
			_action = action;
			_iterations = iterations;
			Duration = action.Duration * iterations;
		}

		protected override void OnBegin()
		{
			base.OnBegin();
			_count = 0;
			_action.Begin();
		}

		protected override bool Update(float elapsedtime, float lastupdatetime)
		{
			Elapsed = elapsedtime;
			while (true)
			{
				var remaining = _action.Remaining;
				if (!_action.Step(lastupdatetime))
					return false;
				if (++_count >= _iterations)
					return true;
				// Remaining is read before Step moves the action on; e.g. 30 left and a step of
				// 100 passes 70 to the next run.
				lastupdatetime = Math.Max(lastupdatetime - remaining, 0f);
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
