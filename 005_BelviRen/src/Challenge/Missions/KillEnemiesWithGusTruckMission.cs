/*
 * Adds one unit for each kill reported through the gas-truck event; kills reported through
 * EnemyKilled do not count here.
 */
namespace BelviRen.Challenge.Missions
{
	using Play.Obstacles;

	internal class KillEnemiesWithGusTruckMission : CollectMission
	{
		public KillEnemiesWithGusTruckMission(bool oneGame)
			: base(oneGame)
		{
		}

		public override void EnemyKilledWithGasTruck(EnemyVehicle.Type type)
		{
			base.EnemyKilledWithGasTruck(type);
			Collect(1);
		}
	}
}
