using System;

namespace Pulse.Actions.Interval
{
	/// <summary>
	/// Sets StartValue once, on the first step of a run, and then holds it for the duration.
	/// </summary>
	public class DiscreteIntervalAction<T> : AbstractIntervalAction
	{
		bool _applied;

		public T StartValue;

		public event Action<T> ValueChange;

		protected override void OnBegin()
		{
			_applied = false;
			base.OnBegin();
		}

		protected override void Update(float progress)
		{
			if (!_applied)
			{
				_applied = true;
				OnValue(StartValue);
			}
		}

		protected virtual void OnValue(T value)
		{
			if (ValueChange != null)
				ValueChange(value);
		}
	}
}
