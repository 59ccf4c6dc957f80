using System;

namespace Pulse.Actions.Interval
{
	/// <summary>
	/// Moves a value from StartValue to EndValue over the duration. TimeFunction, when set, eases
	/// the progress first; InterpolateFunction makes the value, and ValueChange receives it on
	/// every step.
	/// </summary>
	public class InterpolateIntervalAction<T> : AbstractIntervalAction
	{
		public T StartValue;
		public T EndValue;
		public Func<float, float> TimeFunction;
		public Func<T, T, float, T> InterpolateFunction;

		public event Action<T> ValueChange;

		public InterpolateIntervalAction<T> WithParameters(int duration, T startValue, T endValue,
			Func<T, T, float, T> interpolateFunction, Action<T> valueChange)
		{
			Duration = duration;
			StartValue = startValue;
			EndValue = endValue;
			InterpolateFunction = interpolateFunction;
			ValueChange += valueChange;
			return this;
		}

		/// <summary>
		/// Without an interpolate function the value jumps from StartValue to EndValue at the end.
		/// </summary>
		protected override void Update(float progress)
		{
			var amount = TimeFunction != null ? TimeFunction(progress) : progress;
			T value;
			if (InterpolateFunction != null)
				value = InterpolateFunction(StartValue, EndValue, amount);
			else
				value = progress < 1f ? StartValue : EndValue;
			OnValue(value);
		}

		protected virtual void OnValue(T value)
		{
			if (ValueChange != null)
				ValueChange(value);
		}
	}
}
