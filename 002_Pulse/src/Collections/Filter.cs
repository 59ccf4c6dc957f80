using System;

namespace Pulse.Collections
{
	/// <summary>
	/// A set of component indices as a bit mask: bit i is set when component i is in the set.
	/// Filters with the same mask are equal.
	/// </summary>
	public struct Filter : IEquatable<Filter>
	{
		public readonly ulong Mask;

		public Filter(ulong mask)
		{
			Mask = mask;
		}

		public bool Equals(Filter other)
		{
			return Mask == other.Mask;
		}

		public override bool Equals(object obj)
		{
			return obj is Filter && Equals((Filter)obj);
		}

		public override int GetHashCode()
		{
			return Mask.GetHashCode();
		}
	}
}
