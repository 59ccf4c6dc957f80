/*
 * Registers handlers for in-app message actions, so that each action can open the shop, the
 * exchange screen, a race, a store page or spin-to-win, or can show invites, connect to the social
 * network or share a video. InternalExecute only registers the handlers; they run later, when the
 * registrator dispatches a message. The UI handlers run their work through the game's MarshalAsync
 * and return a TaskCompletionSource task that completes with Next when the screen signals it is
 * done. Handlers driven by parameters read keys from the message's extracted parameters and return
 * Next at once when a required key is missing.
 */
using System;
using System.Threading.Tasks;
using BelviRen.Network.Api.InApp.Dto;
using BelviRen.Network.Utils;
using BelviRen.Social.Operations;
using System.Collections.Generic;
using BelviRen.Lobby;
using System.Threading;
using BelviRen.Lobby.Exchange;
using BelviRen.Social;
using BelviRen.Social.Services;
using BelviRen.Common.InApp;
using BelviRen.Common.Social.Analytics.Events;
using BelviRen.Common.Utils;
using Pulse;

namespace BelviRen.Common.Social.Operations.InApps
{
	public class RegisterInAppActionsOperation : BaseAsyncOperation
	{
		/// <summary>
		/// These are the parameter names read by GetCar, OpenStoreApp and ShareVideoUrl from
		/// ExtractParameters.
		/// </summary>
		private const string UrlKey = "url";
		private const string MessageKey = "inAppMessage";
		private const string AppIdKey = "appId";
		private const string CarNumberKey = "carNumber";

		private readonly IInAppActionRegistrator _inAppActionRegistrator;
		private readonly BelviRenGame _game;
		private readonly LobbyStage _lobbyStage;
		private readonly IOperationExecutor _operationExecutor;
		private readonly ISocialConnector _socialConnector;
		private readonly IAuthorizationHolder _authorizationHolder;
		private readonly IUserInfoHolder _userInfoHolder;
		private readonly TopPanel _topPanel;
		private readonly LevelsConfig _levelsConfig;
		private readonly IUIExceptionHandlerFacade _uiExceptionHandlerFacade;

		public RegisterInAppActionsOperation (IInAppActionRegistrator inAppActionRegistrator, 
			BelviRenGame game, 
			LobbyStage lobbyStage, 
			IOperationExecutor operationExecutor,
			ISocialConnector socialConnector,
			IAuthorizationHolder authorizationHolder,
			IUserInfoHolder userInfoHolder,
			ConfigProvider config,
			TopPanel topPanel,
			IUIExceptionHandlerFacade uiExceptionHandlerFacade)
		{
			_uiExceptionHandlerFacade = uiExceptionHandlerFacade;
			_inAppActionRegistrator = inAppActionRegistrator;
			_game = game;
			_lobbyStage = lobbyStage;
			_operationExecutor = operationExecutor;
			_socialConnector = socialConnector;
			_authorizationHolder = authorizationHolder;
			_userInfoHolder = userInfoHolder;
			_topPanel = topPanel;
			// The levels config is fetched once here; the Spin2Win condition later checks it
			// against the profile's level at the time of the call.
			_levelsConfig = config.Get<LevelsConfig>(KnownConfigs.Levels.GetDescription());
		}

		protected override Task InternalExecute (CancellationToken token)
		{
			// The third arguments are lambdas, so they read the profile and authorization state
			// when the registrator evaluates them, not at registration.
			_inAppActionRegistrator.Register (InAppAction.OpenShop, message => OpenShop());
			_inAppActionRegistrator.Register (InAppAction.OpenCoins, message => OpenExchange (ExchangeScreen.State.Coins));
			_inAppActionRegistrator.Register (InAppAction.OpenLives, message => OpenExchange (ExchangeScreen.State.Lives));
			_inAppActionRegistrator.Register (InAppAction.OpenPaymentPage, message => OpenExchange (ExchangeScreen.State.Gems));
			_inAppActionRegistrator.Register (InAppAction.OpenStore, async message => await OpenStoreApp(message));
			_inAppActionRegistrator.Register (InAppAction.RateUs, async message => await RateUs());
			// The condition is true while Spin2Win is still locked for the player's current level.
			_inAppActionRegistrator.Register (InAppAction.OpenSpin2Win, message => OpenSpinToWin(), () => !_levelsConfig.IsFeatureUnlocked(LevelsConfig.Feature.Spin2Win, _userInfoHolder.Profile.Level));
			_inAppActionRegistrator.Register (InAppAction.OpenShopCar, message => OpenShop(GetCar(message)), () => _userInfoHolder.Profile.Level == 2);
			_inAppActionRegistrator.Register (InAppAction.OpenShopBoosters, message => OpenShop(null, true), () => _userInfoHolder.Profile.Level == 2);
			_inAppActionRegistrator.Register (InAppAction.OpenRace, message => OpenRace(), () => _userInfoHolder.Profile.Lives < 1);
			_inAppActionRegistrator.Register (InAppAction.InviteFriends, async message => await ShowInviteFriends(), () => _authorizationHolder.IsStandAlone);
			_inAppActionRegistrator.Register(InAppAction.Connect, async message => await Connect(), ()=> !_authorizationHolder.IsStandAlone);
			// The condition is true when IsShowVideoAvailable returns false or the session is
			// standalone; with the base implementation only the standalone check can make it true.
			_inAppActionRegistrator.Register(InAppAction.ShowVideo, async message => await ShareVideoUrl(message), () => !IsShowVideoAvailable() || _authorizationHolder.IsStandAlone);
			// Registration is synchronous, so an already completed task is returned.
			return Task.FromResult(VoidType.Value);
		}

		/// <summary>
		/// This is a virtual hook for the ShowVideo condition; the base implementation always
		/// reports that video is available.
		/// </summary>
		protected virtual bool IsShowVideoAvailable()
		{
			return true;
		}

		private async Task<InAppResult.Action> Connect()
		{
			// Errors from Connect go through the connection-lost popup wrapper, and Next is
			// returned after the wrapped call finishes.
			await FuncEx.Make(() => _socialConnector.Connect()).Wrap(_uiExceptionHandlerFacade.ConnectionLostPopup).Do();
			return InAppResult.Action.Next;
		}

		private Task<InAppResult.Action> OpenSpinToWin()
		{
			var taskCompletionSource = new TaskCompletionSource<InAppResult.Action>();
			_game.MarshalAsync (
				async () => {
					_game.HideLoadingScreen ();
					// The returned task completes only when the lobby invokes this callback, not
					// when the awaited call returns.
					await _lobbyStage.TryShowSpinToWin (() => taskCompletionSource.TrySetResult (InAppResult.Action.Next));
				}
			);

			return taskCompletionSource.Task;
		}

		private Task<InAppResult.Action> OpenShop(int? car = null, bool scrollToBoosters = false)
		{
			var taskCompletionSource = new TaskCompletionSource<InAppResult.Action>();
			_game.MarshalAsync (
				async () => {
					await _lobbyStage.OnShop(GenericEvent.EventInitiator.InApp, car, scrollToBoosters);
					// Unlike the event-driven handlers, completion here follows the awaited OnShop
					// call itself.
					taskCompletionSource.TrySetResult (InAppResult.Action.Next);
				}
			);

			return taskCompletionSource.Task;
		}

		private static int? GetCar(InAppMessage inAppMessage)
		{
			IDictionary<string, string> parameters = inAppMessage.ExtractParameters();
			if(!parameters.ContainsKey(CarNumberKey)) return null;
			try
			{
				// The message carries a 1-based car number that is turned into a 0-based index, so
				// "3" gives 2. Text that is not a number, or that falls outside the int range,
				// gives null through the catches below.
				return Convert.ToInt32(parameters[CarNumberKey]) - 1;
			}
			catch(FormatException)
			{
				return null;
			}
			catch(OverflowException)
			{
				return null;
			}
		}

		private Task<InAppResult.Action> OpenExchange(ExchangeScreen.State state)
		{
			var taskCompletionSource = new TaskCompletionSource<InAppResult.Action>();
			// The action is declared as null first so the lambda can refer to itself and
			// unsubscribe. It acts once: on the first ExchangeClosed it removes itself, clears the
			// top panel initiator and completes the task.
			Action action = null;
			action = () => {
				_game.ExchangeClosed -= action;
				_topPanel.ClearInitiator();
				taskCompletionSource.TrySetResult (InAppResult.Action.Next);
			};
			_game.MarshalAsync (
				async () => {
					// The subscription is made before OpenExchange, inside the marshalled block,
					// so a close that happens while the screen opens is still seen. The initiator
					// set below is cleared by the handler above.
					_game.ExchangeClosed += action;
					_topPanel.SetInitiator(GenericEvent.EventInitiator.InApp);
					_game.HideLoadingScreen ();
					await _game.OpenExchange (state);
				}
			);

			return taskCompletionSource.Task;
		}

		private Task<InAppResult.Action> OpenRace()
		{
			var taskCompletionSource = new TaskCompletionSource<InAppResult.Action>();
			// This uses the same one-shot self-removing pattern, keyed to PlayStageExit; the task
			// completes when the play stage exits.
			Action action = null;
			action = () => {
				_game.PlayStageExit -= action;
				taskCompletionSource.TrySetResult (InAppResult.Action.Next);
			};
			_game.MarshalAsync (
				async () => {
					_game.PlayStageExit += action;
					await _game.OpenRace();
				}
			);

			return taskCompletionSource.Task;
		}

		private async Task<InAppResult.Action> ShowInviteFriends()
		{
			await _lobbyStage.ShowInviteFriends();
			return InAppResult.Action.Next;
		}

		private async Task<InAppResult.Action> RateUs()
		{
			await _operationExecutor.StartOperation<OpenStoreOperation> ();
			return InAppResult.Action.Next;
		}

		private async Task<InAppResult.Action> OpenStoreApp (InAppMessage inAppMessage)
		{
			IDictionary<string, string> parameters = inAppMessage.ExtractParameters();
			// Without an appId nothing is opened, but the result is still Next.
			if(!parameters.ContainsKey(AppIdKey)) return InAppResult.Action.Next;

			string appId = parameters[AppIdKey];
			await _operationExecutor.StartOperation<OpenStoreAppOperation> (appId);
			return InAppResult.Action.Next;
		}

		private async Task<InAppResult.Action> ShareVideoUrl(InAppMessage inAppMessage)
		{
			IDictionary<string, string> parameters = inAppMessage.ExtractParameters();
			if(!parameters.ContainsKey(UrlKey)) return InAppResult.Action.Next;

			string url = parameters[UrlKey];
			// A missing message text becomes an empty string, while a missing url skips the share
			// entirely.
			string message = parameters.ContainsKey(MessageKey) ? parameters[MessageKey] : string.Empty;
			await FuncEx.Make(() => _socialConnector.ShareUrl(url, message)).Wrap(_uiExceptionHandlerFacade.ConnectionLostPopup).Do();
			return InAppResult.Action.Next;
		}
	}
}
