/*
 * Wraps the array of built rules.
 */
using Pulse.Rules;

namespace Pulse.Scene.BinBuilders
{
	public struct RuleBuilderResult
	{
		public AbstractRule[] Rules;
	}
}
