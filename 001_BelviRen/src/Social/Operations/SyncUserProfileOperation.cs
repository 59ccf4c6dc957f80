/*
 * Builds a reward summary from the scoreboard's per-rival states and sends it, together with the
 * previously stored overtaken set, to the social service. After the sync, it clears the stored set
 * if that set is unchanged, then starts a challenge update. Call SetPushEmptyRewards before
 * execution to send an empty RewardData instead of null when there are no rivals.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Common;
using BelviRen.Common.Rival;
using BelviRen.Lobby;
using BelviRen.Play;
using BelviRen.Social.Network.Api.Game.Dto;
using BelviRen.Social.Services;

namespace BelviRen.Social.Operations
{
    public class SyncUserProfileOperation : BaseAsyncOperation
    {
        private readonly IOperationExecutor _operationExexcutor;
        private readonly ISocialService _socialService;
        private readonly IScoreBoardSocialInfo _scoreBoardSocialInfo;
        private readonly RivalsHolder _rivalsHolder;
        private readonly LobbyStage _lobby;
        private bool _shouldPushEmptyRewards;

        public SyncUserProfileOperation(IOperationExecutor operationExexcutor, ISocialService socialService, IScoreBoardSocialInfo scoreBoardSocialInfo, LobbyStage lobby,
                                         RivalsHolder rivalsHolder)
        {
            _socialService = socialService;
            _rivalsHolder = rivalsHolder;
            _scoreBoardSocialInfo = scoreBoardSocialInfo;
            _lobby = lobby;
            _operationExexcutor = operationExexcutor;
        }

        /// <summary>
        /// Returns this so the call can be chained on creation. Nothing resets the flag, so it
        /// holds for every later run of this instance.
        /// </summary>
        public SyncUserProfileOperation SetPushEmptyRewards()
        {
            _shouldPushEmptyRewards = true;
            return this;
        }

        protected override async Task InternalExecute(CancellationToken token)
        {
            // The overtaken set stored by the last race; SyncProfile sends it.
            var oldOvertaken = _rivalsHolder.GetOvertakenRivals();

            var rivals = _scoreBoardSocialInfo.GetRivals();

            var rewardData = new RewardData
                             {
                                 Overtaken = new Dictionary<string, bool>(),
                                 Prizes = new Dictionary<string, int>(),
                                 Bragged = new Dictionary<string, int>()
                             };

            // A rival can land in up to three maps independently. Dictionary.Add throws if
            // GetRivals yields the same id twice.
            foreach (var rival in rivals)
            {
                // Null or empty ids are skipped but still count in rivals.Count below, so a list
                // holding only empty ids sends an empty RewardData, not null.
                if (string.IsNullOrEmpty(rival))
                    continue;

                var rivalState = _scoreBoardSocialInfo.GetRivalState(rival);
                var rivalStateCount = _scoreBoardSocialInfo.GetRivalStateCount(rival);
                var braggedState = _scoreBoardSocialInfo.GetBraggedState(rival);

                // Only Overtaken rivals get a prize entry, holding their state count. For example,
                // a rival that is Overtaken with count 3 gives Prizes[id]=3 and also
                // Overtaken[id]=true.
                if (rivalState == State.Overtaken)
                    rewardData.Prizes.Add(rival, rivalStateCount);

                // Any state other than None marks the rival in Overtaken, including states that
                // earn no prize.
                if (rivalState != State.None)
                    rewardData.Overtaken.Add(rival, true);

                // The stored number is the integer value of BraggedState.Bragged.
                if (braggedState == BraggedState.Bragged)
                    rewardData.Bragged.Add(rival, (int) braggedState);
            }

            // Null is sent only when the rival list is empty and the push flag is unset. Otherwise
            // the built data is sent, even if every map is empty.
            await _socialService.SyncProfile(rivals.Count == 0 && !_shouldPushEmptyRewards ? null : rewardData, oldOvertaken);

            // Cleared only after the sync call, so a failed sync keeps the set for the next one,
            // and a set stored by a race that ended meanwhile stays.
            if (_rivalsHolder.GetOvertakenRivals() == oldOvertaken)
                _rivalsHolder.SetOvertakenRivals(null);

            // Reached only if the sync did not throw. The result of StartOperation is awaited, so
            // this operation completes after it.
            await _operationExexcutor.StartOperation<UpdateChallengesOperation>();
        }
    }
}
