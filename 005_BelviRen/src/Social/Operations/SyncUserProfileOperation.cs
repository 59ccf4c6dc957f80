/*
 * Sends the player's rival outcomes to the social service and applies what it returns.
 * InternalExecute reads the overtaken rivals from RivalsHolder and each rival's state from the
 * scoreboard info, builds a RewardData from them, and passes both to SyncProfile. When a reply
 * comes back, it clears the holder's overtaken rivals, updates the user profile and passes the
 * returned rewards back to the scoreboard info. SetPushEmptyRewards must be called before
 * execution to have any effect.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Common;
using static BelviRen.Common.Rival;
using BelviRen.Common.Utils;
using BelviRen.Network.Utils;
using BelviRen.Social.Network.Api.Game.Dto;
using BelviRen.Social.Services;

namespace BelviRen.Social.Operations
{
    public class SyncUserProfileOperation : BaseAsyncOperation
    {
        private readonly IOperationExecutor _operationExexcutor;
        private readonly ISocialService _socialService;
        private readonly IUserInfoHolder _userInfoHolder;
        private readonly IScoreBoardSocialInfo _scoreBoardSocialInfo;
        private readonly RivalsHolder _rivalsHolder;
        private bool _shouldPushEmptyRewards;

        public SyncUserProfileOperation(IOperationExecutor operationExexcutor, ISocialService socialService, IScoreBoardSocialInfo scoreBoardSocialInfo, IUserInfoHolder userInfoHolder, RivalsHolder rivalsHolder)
        {
            _socialService = socialService;
            _rivalsHolder = rivalsHolder;
            _scoreBoardSocialInfo = scoreBoardSocialInfo;
            _userInfoHolder = userInfoHolder;
            _operationExexcutor = operationExexcutor;
        }

        /// <summary>
        /// Returns this so it can be chained onto construction. With the flag set, an empty
        /// RewardData is sent instead of null when there are no rivals.
        /// </summary>
        public SyncUserProfileOperation SetPushEmptyRewards()
        {
            _shouldPushEmptyRewards = true;
            return this;
        }

        protected override async Task InternalExecute(CancellationToken token)
        {
            var profileOvertakenRivals = _rivalsHolder.GetOvertakenRivals();
            var rivals = _scoreBoardSocialInfo.GetRivals();

            var profileRewardData = new RewardData
            {
                Overtaken = new Dictionary<string, bool>(),
                Prizes = new Dictionary<string, int>(),
                Bragged = new Dictionary<string, int>()
            };
            // Null or empty rival names are skipped. A name that appears twice in the list would
            // make Dictionary.Add throw.
            foreach(var rival in rivals)
            {
                if(!string.IsNullOrEmpty(rival))
                {
                    var rivalState = _scoreBoardSocialInfo.GetRivalState(rival);
                    var braggedState = _scoreBoardSocialInfo.GetBraggedState(rival);

                    if(rivalState == State.Overtaken)
                    {
                        var rivalPrizesCount = _scoreBoardSocialInfo.GetRivalStateCount(rival);
                        profileRewardData.Prizes.Add(rival, rivalPrizesCount);
                    }
                    // Overtaken receives every rival not in Hunt, so it holds the Overtaken rivals
                    // from the branch above along with any other non-Hunt state.
                    if(rivalState != State.Hunt)
                    {
                        profileRewardData.Overtaken.Add(rival, true);
                    }
                    if(braggedState == BraggedState.Bragged)
                    {
                        profileRewardData.Bragged.Add(rival, (int)braggedState);
                    }
                }
            }
            // Null rewards are sent only when the list is empty and the flag is unset. A list
            // holding only empty names still sends the empty RewardData.
            var data = await _socialService.SyncProfile(rivals.Count == 0 && !_shouldPushEmptyRewards ? null : profileRewardData, profileOvertakenRivals);
            // Without a reply nothing local changes, so the overtaken rivals are kept for the next
            // sync.
            if(data.HasValue)
            {
                // Cleared once sent, unless a race that ended meanwhile has set its own.
                if(_rivalsHolder.GetOvertakenRivals() == profileOvertakenRivals)
                {
                    _rivalsHolder.SetOvertakenRivals(null);
                }
                _userInfoHolder.UpdateProfile(data.Value.ProfileData, data.Value.User);
                _scoreBoardSocialInfo.UpdateRewards(data.Value.RewardData);
            }
        }
    }
}
