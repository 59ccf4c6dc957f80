/*
 * A per-game ScoreMission with no extra rules.
 */
namespace BelviRen.Challenge.Missions
{
	internal class ScorePointsMission : ScoreMission
	{
		public ScorePointsMission() : base(true)
		{
		}
	}
}
