/*
 * Maps each mission id to its description format string, which MissionFactory reads.
 */
namespace BelviRen.Challenge
{
	class MissionsConfig
	{
		public System.Collections.Generic.Dictionary<int, string> Missions;
	}
}
