namespace Pulse.Actions.Interval
{
	/// <summary>
	/// Fits Iterations runs of its action into its own Duration by speeding up or slowing down the
	/// action's time; when the duration is over the action is brought to its end.
	/// </summary>
	public class TimedIntervalAction : AbstractIntervalAction
	{
		readonly RepeatIntervalAction _runs;

		public TimedIntervalAction(AbstractIntervalAction action, int duration, int iterations)
		{
			_runs = new RepeatIntervalAction(action, iterations);
			Duration = duration;
		}

		protected override void OnBegin()
		{
			base.OnBegin();
			_runs.Begin();
		}

		protected override bool Update(float elapsedtime, float lastupdatetime)
		{
			Elapsed = elapsedtime;
			if (Elapsed >= Duration)
			{
				_runs.End();
				return true;
			}
			return _runs.Step(lastupdatetime * _runs.Duration / Duration);
		}

		protected override void OnEnd()
		{
			_runs.End();
		}

		protected override void Update(float progress)
		{
		}
	}
}
