/*
 * Managed form of SignalEventTranslatorData, with the signal name as a string and three int
 * arrays.
 */
namespace Pulse.Resource.SceneBin
{
	public struct SignalEventTranslatorResource
	{
		public uint SourceIndex;

		public string SignalName;

		public int[] ParameterTypes;

		public int[] TargetStates;

		public int[] TargetRules;
	}
}
