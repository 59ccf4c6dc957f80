/*
 * Counts kills of the one enemy type fixed at construction; kills of other types still reach the
 * base handler but add nothing.
 */
namespace BelviRen.Challenge.Missions
{
	using Play.Obstacles;

	internal class KillEnemyMission : CollectMission
	{
		private readonly EnemyVehicle.Type _type;

		public KillEnemyMission(EnemyVehicle.Type type, bool oneGame)
			: base(oneGame)
		{
			_type = type;
		}

		public override void EnemyKilled(EnemyVehicle.Type type)
		{
			base.EnemyKilled(type);
			if (_type == type)
			{
				Collect(1);
			}
		}
	}
}
