/*
 * Adds one each time the player is killed by a rocket.
 */
namespace BelviRen.Challenge.Missions
{
	internal class CrashInRocketsMission: CollectMission
	{

	    public CrashInRocketsMission(bool oneGame) : base(oneGame)
		{
		}

		public override void KilledBy(Who who)
		{
		    base.KilledBy(who);

			if (who == Who.Rocket)
                Collect(1);
	
		}
	}
}
