/*
 * Fetches the scoreboard from the social service through FuncEx.Try. When a response comes back,
 * it stores the previous scoreboard, the reset and current times converted from Unix timestamps,
 * and the friends list in the holder. The friends list is reset to empty when there is no response
 * or when the user is not in social mode. The scoreboard is never cleared here.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Social.Network.Api.Common.Dto;
using BelviRen.Social.Network.Api.Game.Dto;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;
using BelviRen.Utils;
using BelviRen.Network.Utils;
using System;

namespace BelviRen.Social.Operations
{
    public class UpdateScoreBoardOperation : BaseAsyncOperation
    {
        private readonly ISocialService _socialService;
        private readonly IScoreBoardHolder _scoreBoardHolder;
        private readonly IUserInfoHolder _userInfoHolder;


        public UpdateScoreBoardOperation(ISocialService socialService, IScoreBoardHolder scoreBoardHolder, IUserInfoHolder userInfoHolder)
        {
            _socialService = socialService;
            _scoreBoardHolder = scoreBoardHolder;
            _userInfoHolder = userInfoHolder;
        }

        protected override async Task InternalExecute(CancellationToken token)
        {
            var result = await FuncEx.Try<GetScoreBoardResponse, Exception>(FuncEx.Make(GetScoreBoard)).Do();

            // Without a response the holder's previous scoreboard is left as it was; only the
            // friends list is reset below.
            if (result.Value != null)
            {
                var scoreBoardModel = new ScoreBoardModel
                {
                    ScoreBoard = result.Value.PreviousScoreboard,
                    NextResetTime = DateTimeEx.UnixTimestampToDateTime(result.Value.NextResetTime),
                    CurrentTime = DateTimeEx.UnixTimestampToDateTime(result.Value.CurrentTime)
                };
                // A missing Friends list is replaced by an empty list, so the holder never
                // receives null from this call.
                _scoreBoardHolder.SetFriends(result.Value.Friends ?? new List<User>());
                _scoreBoardHolder.SetPreviousScoreBoard(scoreBoardModel);
            }

            // This check runs after the success branch, so outside social mode the friends just
            // set are overwritten with an empty list while the new scoreboard stays stored.
            if (!_userInfoHolder.IsSocialMode || result.Value == null)
            {
                _scoreBoardHolder.SetFriends(new List<User>());
            }
        }

        private Task<GetScoreBoardResponse> GetScoreBoard()
        {
            return _socialService.GetScoreBoard();
        }
    }
}
