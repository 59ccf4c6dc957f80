/*
 * Mutable form with the same three uint fields in the same order as TransitionData.
 */
namespace Pulse.Resource.SceneBin
{
	public struct TransitionResource
	{
		public uint SourceStateIndex;

		public uint TargetStateIndex;

		public uint RuleIndex;
	}
}
