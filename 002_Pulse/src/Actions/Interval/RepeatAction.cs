namespace Pulse.Actions.Interval
{
	/// <summary>
	/// Runs any action Iterations times in a row, beginning it again each time it is done.
	/// Duration is the total time of the runs when the action is an interval action, else 0.
	/// </summary>
	public class RepeatAction : AbstractAction
	{
		readonly AbstractAction _action;
		readonly int _iterations;
		int _count;
		public readonly int Duration;

		public RepeatAction(AbstractAction action, int iterations)
		{
			_action = action;
			_iterations = iterations;
			var interval = action as AbstractIntervalAction;
			if (interval != null)
				Duration = interval.Duration * iterations;
		}

		protected override void OnBegin()
		{
			_count = 0;
			_action.Begin();
		}

		protected override bool Update(float elapsedtime, float lastupdatetime)
		{
			if (!_action.Step(lastupdatetime))
				return false;
			if (++_count >= _iterations)
				return true;
			_action.Begin();
			return false;
		}

		protected override void OnEnd()
		{
			_action.End();
		}
	}
}
