using System;
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;
using BelviRen.Common.Portable.Social.Analytics;

namespace BelviRen.Lanmeza
{
    /// <summary>
    /// Reports to the Lanmeza API that the current player is active. Failures are swallowed and sent
    /// to the silent crash tracker, so a scheduled run never throws.
    /// </summary>
    public class UpdateUserActivityOperation : BaseAsyncOperation
    {
        private readonly ILanmezaApiService _lanmezaApiService;
        private readonly IUserInfoHolder _userInfoHolder;
        private readonly ISilentCrashTracker _silentCrashTracker;

        public UpdateUserActivityOperation(ILanmezaApiService lanmezaApiService,
            IUserInfoHolder userInfoHolder, ISilentCrashTracker silentCrashTracker)
        {
            _lanmezaApiService = lanmezaApiService;
            _userInfoHolder = userInfoHolder;
            _silentCrashTracker = silentCrashTracker;
        }

        protected override async Task InternalExecute(CancellationToken token)
        {
            try
            {
                var user = _userInfoHolder.GetUserInfo();
                // Skips the report when no user info or user id is held yet, e.g. before login.
                if (user != null && !string.IsNullOrEmpty(user.UserId))
                    await _lanmezaApiService.OnActiveUser();
            }
            catch (Exception e)
            {
                _silentCrashTracker.TrackException(e);
            }
        }
    }
}
