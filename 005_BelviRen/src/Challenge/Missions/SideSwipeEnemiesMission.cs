/*
 * Adds one unit per enemy side-swipe, counting it before the base handler runs.
 */
namespace BelviRen.Challenge.Missions
{
	internal class SideSwipeEnemiesMission : CollectMission
	{
		public SideSwipeEnemiesMission(bool oneGame)
			: base(oneGame)
		{
		}

		public override void SideSwipeEnemy()
		{
			Collect(1);
			base.SideSwipeEnemy();
		}
	}
}
