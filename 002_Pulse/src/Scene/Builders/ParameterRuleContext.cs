/*
 * Holds an object array of parameters for a parameter rule.
 */
namespace Pulse.Scene.Builders
{
	public struct ParameterRuleContext
	{
		public object[] Params;
	}
}
