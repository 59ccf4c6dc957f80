using System;

namespace Pulse.Scene.Actions
{
	/// <summary>
	/// Gives a comparable value (an enum, say) the equality that discrete actions need: two
	/// values are equal when CompareTo gives 0.
	/// </summary>
	public struct ComparableEquality<T> : IEquatable<ComparableEquality<T>> where T : IComparable
	{
		public T Value;

		public bool Equals(ComparableEquality<T> other)
		{
			return Value.CompareTo(other.Value) == 0;
		}
	}
}
