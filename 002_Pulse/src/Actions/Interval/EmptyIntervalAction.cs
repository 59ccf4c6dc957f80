namespace Pulse.Actions.Interval
{
	/// <summary>
	/// Only waits for its duration.
	/// </summary>
	public class EmptyIntervalAction : AbstractIntervalAction
	{
		public EmptyIntervalAction(int duration)
		{
			Duration = duration;
		}

		protected override void Update(float progress)
		{
		}
	}
}
