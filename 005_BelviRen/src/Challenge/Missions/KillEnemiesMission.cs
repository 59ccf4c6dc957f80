/*
 * Counts every enemy kill, of any type, one unit per kill, after the base handler runs.
 */
namespace BelviRen.Challenge.Missions
{
	using Play.Obstacles;

	internal class KillEnemiesMission : CollectMission
	{
		public KillEnemiesMission(bool oneGame)
			: base(oneGame)
		{
		}

		public override void EnemyKilled(EnemyVehicle.Type type)
		{
			base.EnemyKilled(type);
			Collect(1);
		}
	}
}
