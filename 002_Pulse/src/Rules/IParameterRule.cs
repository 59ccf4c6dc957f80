/*
 * Exposes an int parameter count for a rule.
 */
namespace Pulse.Rules
{
	public interface IParameterRule
	{
		int ParametersCount { get; }
	}
}
