/*
 * Hands out rivals from a leaderboard one at a time, walking from the end of the list toward its
 * start. The cursor persists across calls, so each entry is offered at most once, and the caller's
 * score decides when the next one is close enough.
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

		public RivalSystem(IList<LeaderBoardModel> rivals, int scoreBoardResetValue)
		{
			// Without a player entry, _playerScore stays 0.
			var player = rivals.FirstOrDefault(p => p.IsPlayer);
			if (player!=null)
			{
				_playerScore = player.Score;
			}
			
			_rivals = rivals;
			_rivalIndex = _rivals.Count - 1;
			_scoreBoardResetValue = scoreBoardResetValue;
		}

		public GameRival GetNextRival(int score, int rivalDistance)
		{
			while (_rivalIndex >= 0)
			{
				var rivalModel = _rivals[_rivalIndex];
				if (rivalModel.IsPlayer)
				{
					_rivalIndex--;
					continue;
				}
				// A rival too far ahead stops the search without being consumed, so a later call
				// with a higher score can return it. Example: score 500, distance 100 and rival
				// score 650 give 150 > 100.
				if ((rivalModel.Score - score) > rivalDistance)
				{
					break;
				}
				

				// Rivals the player already beats outside Hunt state, and those at or below the
				// reset value, are consumed. The call then returns null rather than looking
				// further.
				if ((_playerScore > rivalModel.Score && rivalModel.RivalState != BelviRen.Common.Rival.State.Hunt) || rivalModel.Score <= _scoreBoardResetValue)
				{
					_rivalIndex--;
					break;
				}
				_rivalIndex--;
				return new GameRival(rivalModel);
			}
			return null;
		}
	}
}
