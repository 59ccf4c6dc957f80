/*
 * A per-game score mission that zeroes unfinished progress whenever a power-up is collected.
 */
namespace BelviRen.Challenge.Missions
{
	using Play.Powerups;

	internal class ScorePointsWithoutPowerups : ScoreMission
	{
		public ScorePointsWithoutPowerups()
			: base(true)
		{
		}

		public override void PowerupCollected(Powerup.Type type)
		{
			base.PowerupCollected(type);
			Reset();
		}
	}
}
