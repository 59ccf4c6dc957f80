/*
 * Fetches the Lanmeza profile and copies its photo into the locally held profile as the avatar,
 * then stamps the update time, but only when enough minutes have passed since the previous stamp.
 * The profile request is made on every run, before the period is checked.
 */
using System;
using System.Threading.Tasks;
using System.Threading;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;
using BelviRen.Common;
using BelviRen.Network.Utils;
using BelviRen.Play;
using BelviRen.Common.Portable.Social.Analytics;

namespace BelviRen.Lanmeza
{
    public class UpdateLanmezaProfileOperation : BaseAsyncOperation
    {
        private readonly ILanmezaApiService _lanmezaApiService;
        private readonly IUserInfoHolder _userInfoHolder;
        private readonly ConfigProvider _configProvider;
        private readonly ISilentCrashTracker _silentCrashTracker;

        public UpdateLanmezaProfileOperation(ILanmezaApiService lanmezaApiService, IUserInfoHolder userInfoHolder,
            ConfigProvider configProvider, ISilentCrashTracker silentCrashTracker)
        {
            _lanmezaApiService = lanmezaApiService;
            _userInfoHolder = userInfoHolder;
            _configProvider = configProvider;
            _silentCrashTracker = silentCrashTracker;
        }

        /// <summary>
        /// Refreshes the stored avatar from the Lanmeza profile at most once per
        /// SocialProfileUpdatePeriod minutes; any exception is tracked and swallowed.
        /// </summary>
        protected override async Task InternalExecute(CancellationToken token)
        {
            try
            {
                var gameConfig = _configProvider.Get<GameConfig>(KnownConfigs.Config.GetDescription());
                var userProfile = await _lanmezaApiService.GetProfile();

                // Elapsed time is measured against DateTime.UtcNow, so LastProfileUpdate is
                // treated as a UTC value. For example, a stamp 45 minutes old with a period of 60
                // gives 45 < 60, which leaves the avatar unchanged.
                var timeSinceLastProfileUpdate = DateTime.UtcNow - _userInfoHolder.Profile.LastProfileUpdate;
                if (userProfile != null && timeSinceLastProfileUpdate.TotalMinutes >= gameConfig.SocialProfileUpdatePeriod)
                {
                    _userInfoHolder.Profile.AvatarId = userProfile.Photo;
                    // The stamp is written only after the photo is copied, so a null profile keeps
                    // the old stamp and the next run tries again.
                    _userInfoHolder.Profile.LastProfileUpdate = DateTime.UtcNow;
                }
            }
            catch (Exception e)
            {
                _silentCrashTracker.TrackException(e);
            }
        }
    }
}
