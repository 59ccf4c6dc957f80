/*
 * A per-game score mission that zeroes unfinished progress whenever a booster is collected.
 */
namespace BelviRen.Challenge.Missions
{
	using Play.Boosters;

	internal class ScorePointsWithoutBoosters : ScoreMission
	{
		public ScorePointsWithoutBoosters()
			: base(true)
		{
		}

		public override void BoosterCollected(Booster.Type type)
		{
			base.BoosterCollected(type);
			Reset();
		}
	}
}
