/*
 * Holds friend users, bots and a previous scoreboard model. Setters accept any enumerable while
 * getters return read-only lists. ScoreBoardChanged notifies subscribers without passing any
 * arguments.
 */
using System;
using System.Collections.Generic;
   using User = BelviRen.Social.Network.Api.Common.Dto.User;
   using BelviRen.Common;

namespace BelviRen.Social.Services
{
    public interface IScoreBoardHolder
    {
        IReadOnlyList<User> GetFriends();

        IReadOnlyList<Bot> GetBots();

        ScoreBoardModel GetPreviousScoreBoard();

        void SetPreviousScoreBoard(ScoreBoardModel model);

        void SetFriends(IEnumerable<User> friends);

        void SetBots(IEnumerable<Bot> bots);

        event Action ScoreBoardChanged;
    }
}
