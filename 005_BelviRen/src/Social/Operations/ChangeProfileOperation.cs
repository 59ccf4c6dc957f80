/*
 * Reloads the profile and resets the scoreboard's social state to match. If GetProfile returns no
 * value, nothing changes. An existing profile is stored and its rewards applied. A missing profile
 * resets the profile and the rivals.
 */
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Network.Utils;
using BelviRen.Social.Services;

namespace BelviRen.Social.Operations
{
    public class ChangeProfileOperation : BaseAsyncOperation
    {
        private readonly ISocialService _socialService;
        private readonly IUserInfoHolder _userInfoHolder;
        private readonly IScoreBoardHolder _scoreBoardHolder;
        private readonly IScoreBoardSocialInfo _scoreBoardSocialInfo;

        public ChangeProfileOperation(ISocialService socialService, IUserInfoHolder userInfoHolder,
            IScoreBoardHolder scoreBoardHolder, IScoreBoardSocialInfo scoreBoardSocialInfo)
        {
            _socialService = socialService;
            _userInfoHolder = userInfoHolder;
            _scoreBoardHolder = scoreBoardHolder;
            _scoreBoardSocialInfo = scoreBoardSocialInfo;
        }

        protected override async Task InternalExecute(CancellationToken token)
        {
            var decryptedProfileInfo = await _socialService.GetProfile();

            if (decryptedProfileInfo.HasValue)
            {
                var value = decryptedProfileInfo.Value;
                if (value.Exists)
                {
                    _userInfoHolder.SetProfile(value.ProfileData, value.User);
                    _scoreBoardSocialInfo.UpdateRewards(value.RewardData);
                }
                else
                {
                    _userInfoHolder.ResetProfile();
                    _scoreBoardSocialInfo.CleanRivals();
                }

                // Both branches reach this point, so lives are cleaned and bots reset whether or
                // not the profile exists. Rivals are cleaned only when no profile exists, and
                // rewards are updated only when one does.
                _scoreBoardSocialInfo.CleanLives();
                _scoreBoardHolder.ResetBots();
            }
        }
    }
}
