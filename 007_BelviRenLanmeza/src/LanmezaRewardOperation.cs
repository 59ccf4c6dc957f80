/*
 * Grants a one-time gem reward whose amount comes from the game config, guarded by the profile's
 * FacebookRewardTaken flag, so runs after the flag is saved do nothing. The work is synchronous,
 * and the method returns an already completed task.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Network.Utils;
using BelviRen.Play;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Common.Social.Analytics.Events;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;
using BelviRen.Utils;
using BelviRen.Common;
using BelviRen.Common.Social.Analytics;

namespace BelviRen.Lanmeza
{
	class LanmezaRewardOperation : BaseAsyncOperation
	{
		readonly IUserInfoHolder _userInfoHolder;
		readonly ConfigProvider _configProvider;
		readonly ToastsSystem _toastSystem;
		/// <summary>
		/// Generated once per operation instance and passed with the bonus analytics event.
		/// </summary>
		readonly string _exchangeId;
		readonly IAnalyticsService _analyticsService;
		readonly IGenericEventsFactory _eventsFactory;

		public LanmezaRewardOperation(IUserInfoHolder userInfoHolder, ConfigProvider configProvider, ToastsSystem toastSystem, IAnalyticsService analyticsService, IGenericEventsFactory eventsFactory)
		{
			_userInfoHolder = userInfoHolder;
			_configProvider = configProvider;
			_toastSystem = toastSystem;
			_exchangeId = _exchangeId = EventTokenGenerator.GenerateEventToken();
			_analyticsService = analyticsService;
			_eventsFactory = eventsFactory;
		}

		protected override Task InternalExecute(CancellationToken token)
		{
			var profile = _userInfoHolder.Profile;
			if (!profile.FacebookRewardTaken)
			{
				var gameConfig = _configProvider.Get<GameConfig>(KnownConfigs.Config.GetDescription());
				// Tracked before the try block, so this bonus event is sent even if showing or
				// granting the reward then throws.
				_analyticsService.TrackEvent(new BonusEvent(_userInfoHolder, _exchangeId, BonusEvent.Category.FbConnect, BonusEvent.Type.Gems.ToString(), gameConfig.FacebookReward, 0, null, null));

				try
				{
					_toastSystem.ShowFbReward(gameConfig.FacebookReward);
					_analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.LanmezaReward).AddEventValue(GenericEvent.EventValue.AttemptToShow));
					// If the toast or the gem grant throws, the flag is never set, so a later run
					// tries again.
					profile.AddGems(gameConfig.FacebookReward, true);
					profile.FacebookRewardTaken = true;
					_userInfoHolder.SaveProfile();
					_analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.LanmezaReward).AddAdditionalParams(gameConfig.FacebookReward.ToString()).AddEventValue(GenericEvent.EventValue.Success));
				}
				catch (Exception e)
				{
					_analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.LanmezaReward).AddEventValue(GenericEvent.EventValue.Exception).AddAdditionalParams(e.Message));
					// Rethrown after tracking, so the failure reaches whoever started the
					// operation.
					throw;
				}
			}

			return Task.FromResult(NullType.Value);
		}
	}
}
