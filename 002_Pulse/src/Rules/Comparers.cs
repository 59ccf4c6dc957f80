using System;
using System.Collections.Generic;

namespace Pulse.Rules
{
	/// <summary>
	/// Comparers for the parameters of rules; the event's value comes first, the rule's second.
	/// </summary>
	public static class Comparers
	{
		/// <summary>
		/// The default comparer of ParameterRule: the two values are equal.
		/// </summary>
		public static bool Equals<T>(T eventParam, T ruleParam) where T : IEquatable<T>
		{
			return EqualityComparer<T>.Default.Equals(eventParam, ruleParam);
		}
	}
}
