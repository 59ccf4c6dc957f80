namespace Pulse.Actions.Interval
{
	/// <summary>
	/// Lets a plain action stand among interval actions: it begins, steps and ends the wrapped
	/// Action and is done when that action is. Its Duration is the wrapped action's, where that
	/// has one (an interval action, or a repeat of one).
	/// </summary>
	public class IntervalAction : AbstractIntervalAction
	{
		public readonly AbstractAction Action;

		public IntervalAction(AbstractAction action)
		{
			Action = action;
			var interval = action as AbstractIntervalAction;
			var repeat = action as RepeatAction;
			Duration = interval != null ? interval.Duration : repeat != null ? repeat.Duration : 0;
		}

		protected override void OnBegin()
		{
			base.OnBegin();
			Action.Begin();
		}

		protected override bool Update(float elapsedtime, float lastupdatetime)
		{
			Elapsed = elapsedtime;
			return Action.Step(lastupdatetime);
		}

		protected override void OnEnd()
		{
			Action.End();
		}

		protected override void Update(float progress)
		{
		}
	}
}
