/*
 * Twenty bytes of uint indices: source, signal name, parameter types, target states and target
 * rules, in that order.
 */
using System.Runtime.InteropServices;

namespace Pulse.Resource.Package
{
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct SignalEventTranslatorData
	{
		public readonly uint SourceIndex;

		public readonly uint SignalNameIndex;

		public readonly uint ParameterTypesIndices;

		public readonly uint TargetStatesIndices;

		public readonly uint TargetRulesIndices;
	}
}
