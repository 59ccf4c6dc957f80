/*
 * Fetches the score board from the social service through a try wrapper and, when data arrives,
 * stores the previous scoreboard and the friend list. It empties the friend list when no data came
 * back or the user is not in social mode.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Network;
using BelviRen.Social.Network.Api.Common.Dto;
using BelviRen.Social.Network.Api.Game.Dto;
using BelviRen.Social.Services;
using BelviRen.Utils;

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
            // GetScoreBoard goes through FuncEx's Try wrapper with Exception as the caught type.
            // The code below treats a null response.Value as having no data.
            var response = await FuncEx.Do(FuncEx.Try<GetScoreBoardResponse, Exception>(FuncEx.Make(GetScoreBoard)));

            if (response.Value != null)
            {
                // The response's Unix timestamps become DateTimes, and the board stored is the
                // previous scoreboard, not a current one.
                var board = new ScoreBoardModel
                            {
                                ScoreBoard = response.Value.PreviousScoreboard,
                                NextResetTime = DateTimeEx.UnixTimestampToDateTime(response.Value.NextResetTime),
                                CurrentTime = DateTimeEx.UnixTimestampToDateTime(response.Value.CurrentTime)
                            };

                // A null friend list is replaced by an empty list before it is stored.
                _scoreBoardHolder.SetFriends(response.Value.Friends ?? new List<User>());
                _scoreBoardHolder.SetPreviousScoreBoard(board);
            }
            // This runs after the block above, so in non-social mode friends just set from the
            // response are overwritten with an empty list, while the previous score board is kept.
            if (!_userInfoHolder.IsSocialMode || response.Value == null)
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
