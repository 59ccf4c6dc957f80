/*
 * Holds scoreboard data. Friends and bots are set from any IEnumerable but read back as
 * IReadOnlyList. A previous ScoreBoardModel is kept, alongside Update, UpdateModels, ResetBots and
 * a ScoreBoardChanged event.
 */
using System;
using System.Collections.Generic;
using BelviRen.Common;
using BelviRen.Social.Network.Api.Common.Dto;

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

        void ResetBots();

        void Update();

        void UpdateModels();

        event Action ScoreBoardChanged;
    }
}
