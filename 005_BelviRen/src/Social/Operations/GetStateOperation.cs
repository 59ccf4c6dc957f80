/*
 * Fetches the profile and returns its User. Unlike ChangeProfileOperation, it writes nothing to
 * the user or scoreboard holders.
 */
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Network.Utils;
using BelviRen.Social.Network.Api.Common.Dto;
using BelviRen.Social.Services;

namespace BelviRen.Social.Operations
{
    internal class GetStateOperation : BaseAsyncOperation<User>
    {
        private readonly ISocialService _socialService;
        private readonly IUserInfoHolder _userInfoHolder;
        private readonly IScoreBoardHolder _scoreBoardHolder;
        private readonly IScoreBoardSocialInfo _scoreBoardSocialInfo;

        public GetStateOperation(ISocialService socialService, IUserInfoHolder userInfoHolder,
            IScoreBoardHolder scoreBoardHolder, IScoreBoardSocialInfo scoreBoardSocialInfo)
        {
            _socialService = socialService;
            _userInfoHolder = userInfoHolder;
            _scoreBoardHolder = scoreBoardHolder;
            _scoreBoardSocialInfo = scoreBoardSocialInfo;
        }

        protected override async Task<User> InternalExecuteWithResult(CancellationToken token)
        {
            var decryptedProfileInfo = await _socialService.GetProfile();

            // Returns null when the profile's Value is null, so callers must handle a null user.
            return decryptedProfileInfo.Value?.User;
        }
    }
}
