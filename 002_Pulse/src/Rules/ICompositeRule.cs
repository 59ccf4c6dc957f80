/*
 * Exposes child rules as a read-only list of AbstractRule.
 */
using System.Collections.Generic;

namespace Pulse.Rules
{
	public interface ICompositeRule
	{
		IReadOnlyList<AbstractRule> Rules { get; }
	}
}
