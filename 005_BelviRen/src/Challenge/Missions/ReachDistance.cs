/*
 * A per-game reach mission whose progress is the best race distance reported, kept through
 * SetValue's maximum.
 */
namespace BelviRen.Challenge.Missions
{
	using Play;

	internal class ReachDistance : ReachMission
	{
		public ReachDistance() : base(true)
		{
		}

		public override void RaceStats(RaceStats raceStats)
		{
			base.RaceStats(raceStats);
			SetValue(raceStats.Distance);
		}
	}
}
