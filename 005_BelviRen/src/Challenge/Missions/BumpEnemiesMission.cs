/*
 * Adds one to the collected count for each bump into an enemy.
 */
namespace BelviRen.Challenge.Missions
{
	internal class BumpEnemiesMission: CollectMission
	{

	    public BumpEnemiesMission(bool oneGame) 
            : base(oneGame)
		{
		}

		public override void BumpsEnemy()
		{
		    base.BumpsEnemy();

			Collect(1);
		}
		
	}
}
