/*
 * Embeds the 4-byte RuleData first, so RuleType leads the record, then three uint index fields, 16
 * bytes in total.
 */
using System.Runtime.InteropServices;

namespace Pulse.Resource.Package
{
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct ParameterRuleData
	{
		public readonly RuleData RuleData;

		public readonly uint ParameterTypesIndices;

		public readonly uint ParameterIndices;

		public readonly uint ComparersIndices;
	}
}
