/*
 * Counts enemy kills only while one chosen booster type is active, using a flag that is switched
 * by that booster's start and end events.
 */
namespace BelviRen.Challenge.Missions
{
	using Play.Boosters;
	using Play.Obstacles;

	internal class KillEnemiesWithBoosterMission : CollectMission
	{
		private readonly Booster.Type _boosterType;
		/// <summary>
		/// True between the chosen booster's start and end events; kills outside that window add
		/// nothing.
		/// </summary>
		private bool _collecting;

		public KillEnemiesWithBoosterMission(bool oneGame, Booster.Type boosterType)
			: base(oneGame)
		{
			_boosterType = boosterType;
		}

		public override void EnemyKilled(EnemyVehicle.Type type)
		{
			base.EnemyKilled(type);

			if (_collecting)
			{
				Collect(1);
			}
		}

		public override void BoosterStarted(Booster.Type type)
		{
			base.BoosterStarted(type);
			if (_boosterType == type)
			{
				_collecting = true;
			}
		}

		public override void BoosterEnded(Booster.Type type)
		{
			if (_boosterType == type)
			{
				_collecting = false;
			}

			base.BoosterEnded(type);
		}
	}
}
