/*
 * A DistanceMission built with false that calls the inherited Reset each time an enemy is avoided.
 */
namespace BelviRen.Challenge.Missions
{
	using Play.Obstacles;

	internal class KillAllEnemiesMission : DistanceMission
	{
		public KillAllEnemiesMission() : base(false)
		{
		}

		public override void EnemyAvoided(EnemyVehicle.Type enemyType)
		{
			base.EnemyAvoided(enemyType);
			Reset();
		}
	}
}
