/*
 * Adds one each time the player is killed by an obstacle.
 */
namespace BelviRen.Challenge.Missions
{
	internal class CrashInObstaclesMission: CollectMission
	{

	    public CrashInObstaclesMission(bool oneGame) : base(oneGame)
		{
		}

		public override void KilledBy(Who who)
		{
		    base.KilledBy(who);
			if (who == Who.Obstacle)
				Collect(1);
		}
	}
}
