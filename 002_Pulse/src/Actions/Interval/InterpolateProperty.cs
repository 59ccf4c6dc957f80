using System;
using Pulse.Components;

namespace Pulse.Actions.Interval
{
	/// <summary>
	/// Interpolates a property of Instance through its Holder; the connector sets both.
	/// </summary>
	public class InterpolateProperty<T> : InterpolateIntervalAction<T> where T : IEquatable<T>
	{
		public IPropertyHolder<T> Holder;
		public IReflectComponent Instance;

		protected override void OnValue(T value)
		{
			Holder.Set(Instance, value);
			base.OnValue(value);
		}
	}

	/// <summary>
	/// Sets a property of Instance through its Holder once per run.
	/// </summary>
	public class DiscreteProperty<T> : DiscreteIntervalAction<T> where T : IEquatable<T>
	{
		public IPropertyHolder<T> Holder;
		public IReflectComponent Instance;

		protected override void OnValue(T value)
		{
			Holder.Set(Instance, value);
			base.OnValue(value);
		}
	}
}
