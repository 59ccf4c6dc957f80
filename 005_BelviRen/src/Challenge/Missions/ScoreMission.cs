/*
 * Adds score gains to progress: each rise in the reported score since the last report is added to
 * Current.
 */
namespace BelviRen.Challenge.Missions
{
	using Play;

	internal class ScoreMission : ReachMission
	{
		private int _lastScore;

		public ScoreMission(bool oneGame)
			: base(oneGame)
		{
		}

		public override void StartRace()
		{
			base.StartRace();
			_lastScore = 0;
		}

		public override void RaceStats(RaceStats raceStats)
		{
			CheckStats(raceStats.RaceScore);

			base.RaceStats(raceStats);
		}

		public override void SummarizeStats(RaceStats raceStats)
		{
			CheckStats(raceStats.TotalScore);
			base.SummarizeStats(raceStats);
		}

		/// <summary>
		/// Example: with last at 0, a score of 150 adds 150; a later 200 adds 50; a lower score
		/// adds nothing and leaves last unchanged.
		/// </summary>
		private void CheckStats(int score)
		{
			var difference = score - _lastScore;

			if (difference > 0)
			{
				SetValue(Current + difference);

				_lastScore = score;
			}
		}
	}
}
