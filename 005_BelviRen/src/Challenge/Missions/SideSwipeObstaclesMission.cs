/*
 * Adds one unit for each obstacle side-swipe, after the base handler runs.
 */
namespace BelviRen.Challenge.Missions
{
	internal class SideSwipeObstaclesMission : CollectMission
	{
		public SideSwipeObstaclesMission(bool oneGame)
			: base(oneGame)
		{
		}

		public override void SideSwipeObstacle()
		{
			base.SideSwipeObstacle();
			Collect(1);
		}
	}
}
