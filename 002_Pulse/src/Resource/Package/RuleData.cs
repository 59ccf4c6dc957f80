/*
 * Single 4-byte record holding the rule type; ParameterRuleData embeds it as its first field.
 */
using System.Runtime.InteropServices;

namespace Pulse.Resource.Package
{
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct RuleData
	{
		public readonly int RuleType;
	}
}
