/*
 * Asks an eligible player to link a Lanmeza account and starts the login operation if they accept,
 * reporting the result to analytics. A player is eligible only with no Lanmeza session token and a
 * profile level of at least the configured minimum. The same config supplies that level gate and
 * is passed to the popup. A successful login records an Invite/Ok event. Any exception records
 * Invite/Fail with its message and is rethrown, so the caller still sees the failure.
 */
using System;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Common;
using BelviRen.Common.Social.Analytics;
using BelviRen.Common.Social.Analytics.Events;
using BelviRen.Lobby;
using BelviRen.Menu;
using BelviRen.Network.Utils;
using BelviRen.Play;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;

namespace BelviRen.Lanmeza
{
	public class BeSocialOperation : BaseAsyncOperation
	{
		private readonly IOperationExecutor _operationExecutor;

		private readonly IScreenShower _screenShower;

		private readonly MenuNodesFactory _nodesFactory;

		private readonly IUserInfoHolder _userInfoHolder;

		private readonly IAnalyticsService _analyticsService;

		private readonly IGenericEventsFactory _eventsFactory;

		private readonly IAuthorizationHolder _authorizationHolder;

		private readonly GameConfig _gameConfig;

		public BeSocialOperation(IOperationExecutor operationExecutor, IAuthorizationHolder authorizationHolder, IScreenShower screenShower, MenuNodesFactory nodesFactory, IUserInfoHolder userInfoHolder, ConfigProvider configProvider, IAnalyticsService analyticsService, IGenericEventsFactory eventsFactory)
		{
			this._operationExecutor = operationExecutor;
			this._screenShower = screenShower;
			this._nodesFactory = nodesFactory;
			this._userInfoHolder = userInfoHolder;
			this._analyticsService = analyticsService;
			this._eventsFactory = eventsFactory;
			this._authorizationHolder = authorizationHolder;
			// Resolved once here, so InternalExecute can read BeSocialMinLevel and hand the same
			// GameConfig instance to the popup.
			this._gameConfig = configProvider.Get<GameConfig>(KnownConfigs.Config.GetDescription());
		}

		/// <summary>
		/// Offers the Lanmeza link only when no Lanmeza session token is held and the profile level is
		/// at least BeSocialMinLevel. The popup is shown last, so it never appears when either
		/// check fails, and its result decides whether login starts.
		/// </summary>
		protected async override Task InternalExecute(CancellationToken token)
		{
			if (string.IsNullOrEmpty(this._authorizationHolder.LanmezaSessionToken) && this._userInfoHolder.Profile.Level >= this._gameConfig.BeSocialMinLevel && await new BeSocialPopup(this._screenShower, this._nodesFactory, this._gameConfig).Show())
			{
				try
				{
					await this._operationExecutor.StartOperation<LanmezaLoginOperation>();
					// The Ok event is tracked only after the awaited login operation completes
					// without throwing.
					this._analyticsService.TrackEvent(this._eventsFactory.CreatePredefined(GenericEvent.EventName.Invite).AddEventValue(GenericEvent.EventValue.Ok));
				}
				catch (Exception exception)
				{
					// This catch also covers an exception thrown by the Ok tracking call above, so
					// that case is reported as a Fail as well.
					this._analyticsService.TrackEvent(this._eventsFactory.CreatePredefined(GenericEvent.EventName.Invite).AddEventValue(GenericEvent.EventValue.Fail).AddAdditionalParams(exception.Message));
					// The bare throw rethrows the original exception, so InternalExecute still
					// faults for its caller after the Fail event is recorded.
					throw;
				}
			}
		}
	}
}
