/*
 * Adds one to the collected count for each avoided obstacle, using the oneGame setting from its
 * caller.
 */
namespace BelviRen.Challenge.Missions
{
	internal class AvoidObstaclesMission: CollectMission
	{
	    public AvoidObstaclesMission(bool oneGame) 
            : base(oneGame)
		{
		}

		public override void ObstacleAvoided()
		{
		    base.ObstacleAvoided();

			Collect(1);
		}
	}
}
