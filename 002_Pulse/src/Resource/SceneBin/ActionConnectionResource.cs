/*
 * Links a uint node index and a uint action index through a third uint, MemberIndex.
 */
namespace Pulse.Resource.SceneBin
{
	public struct ActionConnectionResource
	{
		public uint NodeIndex;

		public uint ActionIndex;

		public uint MemberIndex;
	}
}
