using System.Collections.Generic;
using System.Linq;

namespace Pulse.Actions.Interval
{
	/// <summary>
	/// Runs its actions together; it is done when the longest is. Its duration is the longest of
	/// theirs.
	/// </summary>
	public class ParallelIntervalAction : AbstractIntervalAction
	{
		readonly AbstractIntervalAction[] _actions;

		public ParallelIntervalAction(IEnumerable<AbstractIntervalAction> actions)
		{
			_actions = actions.ToArray();
			foreach (var action in _actions)
			{
				if (action.Duration > Duration)
					Duration = action.Duration;
			}
		}

		protected override void OnBegin()
		{
			base.OnBegin();
			foreach (var action in _actions)
				action.Begin();
		}

		protected override bool Update(float elapsedtime, float lastupdatetime)
		{
			Elapsed = elapsedtime;
			var done = true;
			foreach (var action in _actions)
			{
				if (!action.IsDone)
					done &= action.Step(lastupdatetime);
			}
			return done;
		}

		protected override void OnEnd()
		{
			foreach (var action in _actions)
				action.End();
		}

		protected override void Update(float progress)
		{
		}
	}
}
