/*
 * An empty class with only a parameterless constructor; it does not derive from Mission.
 */
namespace BelviRen.Challenge.Missions
{
	class BeatHighScoreMission
	{
		public BeatHighScoreMission()
		{
		}
	}
}
