namespace Pulse.Actions.Interval
{
	/// <summary>
	/// Lets a plain action stand among interval actions: it begins, steps and ends the wrapped
	/// Action and is done when that action is.
	/// </summary>
	public class IntervalAction : AbstractIntervalAction
	{
		public readonly AbstractAction Action;

		public IntervalAction(AbstractAction action)
		{
			Action = action;
		}

		protected override void OnBegin()
		{
			base.OnBegin();
			Action.Begin();
		}

		protected override bool OnStep(float delta)
		{
			Elapsed += delta;
			return Action.Step(delta);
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
