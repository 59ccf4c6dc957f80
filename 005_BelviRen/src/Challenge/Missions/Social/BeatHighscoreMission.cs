/*
 * Counts one unit each time a reported highscore total is at least the mission's Target.
 */
namespace BelviRen.Challenge.Missions.Social
{
	internal class BeatHighscoreMission : CollectMission
	{
		public BeatHighscoreMission()
			: base(false)
		{
		}

		public override void BeatHighscore(long totalScore)
		{
			base.BeatHighscore(totalScore);

			if (totalScore >= Target)
			{
				Collect(1);
			}
		}
	}
}
