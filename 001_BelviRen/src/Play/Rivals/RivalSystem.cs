/*
 * Hands out leaderboard rivals one at a time as the race score grows, walking the list from its
 * last entry toward its first.
 */
using System.Collections.Generic;
using System.Linq;
using BelviRen.Lobby.LeaderBoard;

namespace BelviRen.Play.Rivals
{
	public class RivalSystem
	{
		private readonly IList<LeaderBoardModel> _rivals;
		private int _rivalIndex;
		private readonly long _playerScore;

		private readonly int _scoreBoardResetValue;

		/// <summary>
		/// _playerScore stays 0 when the list has no player entry.
		/// </summary>
		public RivalSystem(IList<LeaderBoardModel> rivals, int scoreBoardResetValue)
		{
			var player = rivals.FirstOrDefault(p => p.IsPlayer);
			if (player != null)
				_playerScore = player.Score;
			_rivals = rivals;
			_rivalIndex = _rivals.Count - 1;
			_scoreBoardResetValue = scoreBoardResetValue;
		}

		/// <summary>
		/// Returns null without consuming the rival while it is more than rivalDistance ahead. At
		/// score 500 with distance 200, a rival at 800 waits and is offered once the score passes
		/// 600. A rival the player has already outscored (unless it is in the Vehicle state), or
		/// one at or below the reset value, is consumed and this call returns null.
		/// </summary>
		public GameRival GetNextRival(int score, int rivalDistance)
		{
			while (_rivalIndex >= 0)
			{
				var rival = _rivals[_rivalIndex];
				if (rival.IsPlayer)
					_rivalIndex--;
				else
				{
					if (rival.Score - score > rivalDistance)
						return null;

					if ((_playerScore > rival.Score && rival.RivalState != RivalState.Vehicle) || rival.Score <= _scoreBoardResetValue)
					{
						_rivalIndex--;
						return null;
					}

					_rivalIndex--;
					return new GameRival(rival);
				}
			}
			return null;
		}
	}
}
