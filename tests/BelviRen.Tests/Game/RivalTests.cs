/*
 * Checks RivalSystem on a best-first board, with the player at 3000 and the constructor given 100.
 * The asserted answers show that a call's result also depends on the calls made before it.
 */
using System.Collections.Generic;
using BelviRen.Common;
using BelviRen.Lobby.LeaderBoard;
using BelviRen.Play.Rivals;
using Xunit;

namespace BelviRen.Tests.Play
{
	public class RivalTests
	{
		[Fact]
		public void RivalsComeFromTheBottomOfTheBoardWhenNearAndOnlyHuntedOnesBelowThePlayer()
		{
			// The scoreboard as the lobby hands it to the race: best first.
			var board = new List<LeaderBoardModel>
			{
				Ranked("top", 5000, Rival.State.Hunt),
				new LeaderBoardModel { Name = "me", Score = 3000, IsPlayer = true },
				Ranked("overtaken", 2000, Rival.State.Overtaken),
				Ranked("hunted", 1000, Rival.State.Hunt),
				Ranked("reset", 50, Rival.State.Hunt),
			};
			var rivals = new RivalSystem(board, 100);

			// The same call at 0 and 1500 first returns null and then "hunted". Only a Hunt rival
			// below the player is offered; the Overtaken one at 2000 is passed over.
			Assert.Null(rivals.GetNextRival(0, 1500));
			Assert.Equal("hunted", rivals.GetNextRival(0, 1500).Name);
			Assert.Null(rivals.GetNextRival(500, 1500));
			Assert.Null(rivals.GetNextRival(500, 1500));
			Assert.Equal("top", rivals.GetNextRival(4000, 1500).Name);
		}

		static LeaderBoardModel Ranked(string name, long score, Rival.State state)
		{
			return new LeaderBoardModel { Name = name, Score = score, RivalState = state };
		}
	}
}
