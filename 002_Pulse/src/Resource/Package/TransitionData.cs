/*
 * Twelve bytes of uint indices for the source state, the target state and a rule;
 * TransitionResource keeps the same order.
 */
using System.Runtime.InteropServices;

namespace Pulse.Resource.Package
{
	[StructLayout(LayoutKind.Sequential, Pack = 4)]
	public struct TransitionData
	{
		public readonly uint SourceStateIndex;

		public readonly uint TargetStateIndex;

		public readonly uint RuleIndex;
	}
}
