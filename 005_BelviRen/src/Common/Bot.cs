/*
 * Plain data holder for a bot player's id, name, level and scores.
 */
namespace BelviRen.Common
{
	public class Bot
	{
		public int Id;
		public string Name;
		public int Level;
		public int Score;
		public int HighScoreEver;
	}
}
