/*
 * Loads the player's Lanmeza friends, lets the player choose some in a popup and sends them a
 * lives message. The operation stays pending until the popup closes. InternalExecute goes on only
 * when the session holder has a usable Lanmeza token. It fetches the address book with auth-error
 * retries, turns it into request-gift users and then awaits ShowFriends. ShowFriends wires the
 * popup's send and quit events and returns a task that only Close completes. Each send removes the
 * invited users from the popup. Close runs from the quit button, or on its own once no items
 * remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Challenge;
using BelviRen.Common;
using BelviRen.Common.Portable.Social.Services;
using BelviRen.Common.Social.Analytics;
using BelviRen.Common.Social.Analytics.Events;
using BelviRen.Common.MVC;
using BelviRen.Common.Utils;
using BelviRen.Downloading.Icons;
using BelviRen.Lobby;
using BelviRen.Lobby.InviteFriends;
using BelviRen.Menu;
using BelviRen.Network;
using BelviRen.Network.Utils;
using BelviRen.Play;
using BelviRen.Play.Configs;
using BelviRen.Social;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.Network.Api.Common.Dto;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;

namespace BelviRen.Lanmeza
{
	public class SendLifesOperation : BaseAsyncOperation
	{
		/// <summary>
		/// Retry count for auth errors.
		/// </summary>
		private const int RetryCounter = 2;

		private readonly IOperationExecutor _operationExecutor;

		private readonly ILoadingScreen _loadingScreen;

		private readonly IUserAvatarProvider _userAvatarProvider;

		private readonly IDownloadTaskCreator _downloadTaskCreator;

		private readonly ScrollIconDownloader _downloader;

		private readonly IScreenShower _screenShower;

		private readonly IScreenShower _popupShower;

		private readonly ILanmezaApiService _lanmezaApiService;

		private readonly MenuNodesFactory _menuFactory;

		private readonly ConfigProvider _configProvider;

		private readonly ChallengeSystem _challengeSystem;

		private readonly LanmezaAuthConfig _lanmezaAuthConfig;

		private readonly ISocialConnector _socailConnector;

		private readonly ISessionHolder _sessionHolder;

		private readonly IInvitationService _invitationService;

		private readonly IAnalyticsService _analyticsService;

		private readonly IGenericEventsFactory _eventsFactory;

		private readonly TopPanel _top;

		/// <summary>
		/// Created in ShowFriends; the click handlers and Close dereference it, so they rely on the
		/// popup having been shown.
		/// </summary>
		private SendLifesPopup _popup;

		private readonly int _maxInvitesCount;

		/// <summary>
		/// Bridges the event-driven popup to the awaited operation: ShowFriends hands out its Task,
		/// and Close completes it.
		/// </summary>
		private readonly TaskCompletionSource<VoidType> _taskCompletionSource;

		private readonly IExceptionHandlerFacade _exceptionHandlerFacade;

		private readonly IUIExceptionHandlerFacade _uiExceptionHandlerFacade;

		/// <summary>
		/// Kept after InternalExecute so SendLifeButtonNodeClicked can check which selected keys
		/// are marked Has in the same address book.
		/// </summary>
		private LanmezaAddressBookWithStatus _friends;

		private IGiftService _giftService;

		private List<string> _requestList;

		public SendLifesOperation(ILoadingScreen loadingScreen, TopPanel top, IScreenShower screenShower, IScreenShower popupShower, List<string> requestList, MenuNodesFactory menuFactory, IOperationExecutor operationExecutor, IUserAvatarProvider userAvatarProvider, IDownloadTaskCreator downloadTaskCreator, ScrollIconDownloader downloader, ConfigProvider configProvider, ChallengeSystem challengeSystem, ISocialConnector socailConnector, ILanmezaApiService lanmezaApiService, LanmezaAuthConfig lanmezaAuthConfig, ISessionHolder sessionHolder, IInvitationService invitationService, IAnalyticsService analyticsService, IGenericEventsFactory eventsFactory, IExceptionHandlerFacade exceptionHandlerFacade, IUIExceptionHandlerFacade uiExceptionHandlerFacade, IGiftService giftService)
		{
			this._loadingScreen = loadingScreen;
			this._menuFactory = menuFactory;
			this._top = top;
			this._screenShower = screenShower;
			this._popupShower = popupShower;
			this._operationExecutor = operationExecutor;
			this._userAvatarProvider = userAvatarProvider;
			this._downloadTaskCreator = downloadTaskCreator;
			this._downloader = downloader;
			this._configProvider = configProvider;
			this._challengeSystem = challengeSystem;
			this._lanmezaApiService = lanmezaApiService;
			this._lanmezaAuthConfig = lanmezaAuthConfig;
			this._socailConnector = socailConnector;
			this._sessionHolder = sessionHolder;
			this._invitationService = invitationService;
			this._analyticsService = analyticsService;
			this._eventsFactory = eventsFactory;
			this._exceptionHandlerFacade = exceptionHandlerFacade;
			this._uiExceptionHandlerFacade = uiExceptionHandlerFacade;
			// Falls back to 10 selectable invites when the config leaves MaxLanmezaInvitesCount
			// unset.
			this._maxInvitesCount = configProvider.Get<GameConfig>(KnownConfigs.Config.GetDescription()).MaxLanmezaInvitesCount ?? 10;
			this._taskCompletionSource = new TaskCompletionSource<VoidType>();
			this._giftService = giftService;
			this._requestList = requestList;
		}

		protected async override Task InternalExecute(CancellationToken token)
		{
			this._loadingScreen.ShowLoadingScreen();
			string vSessionToken = this._sessionHolder.LanmezaSessionToken;
			// A token of "null" or "(null)" is treated like a missing one; then no request is made
			// and only the loading screen is hidden.
			if (!string.IsNullOrEmpty(vSessionToken) && vSessionToken != "null" && vSessionToken != "(null)")
			{
				try
				{
					// RetryCounter (2) is passed to RetryWhenAuthError, which wraps the GetFriends
					// call before FuncEx.Do runs it.
					this._friends = await FuncEx.Do(FuncEx.Wrap(FuncEx.Make(() => this._lanmezaApiService.GetFriends()), f => this._exceptionHandlerFacade.RetryWhenAuthError(f, RetryCounter)));
				}
				finally
				{
					// The finally hides the loading screen even when the fetch throws, and always
					// before the popup is shown.
					this._loadingScreen.HideLoadingScreen();
				}
				if (this._friends != null && this._friends.AppAddressBook != null)
				{
					List<BelviRenUser> friends = this._friends.AppAddressBook.ToRequestGiftUsers(this._lanmezaAuthConfig, this._requestList).ToList();
					// With no eligible friends the popup is skipped and the operation ends at
					// once.
					if (friends.Any())
					{
						await this.ShowFriends(friends);
					}
				}
			}
			else
			{
				this._loadingScreen.HideLoadingScreen();
			}
		}

		private Task ShowFriends(IEnumerable<BelviRenUser> friends)
		{
			try
			{
				List<BelviRenUser> friendList = friends.ToList();
				this._popup = new SendLifesPopup(this._giftService, friendList, this._userAvatarProvider, this._downloadTaskCreator, this._downloader, false, this._maxInvitesCount);
				this._popup.Create(this._menuFactory, this._top);
				this._popup.SendLifeButtonNodeClicked += this.SendLifeButtonNodeClicked;
				this._popup.QuitButtonNodeClicked += this.QuitButtonNodeClicked;
				this._screenShower.Show(this._popup);
				this._analyticsService.TrackEvent(this._eventsFactory.CreatePredefined(GenericEvent.EventName.InviteLanmezaButtonClick).AddEventValue(GenericEvent.EventValue.Event5));
				// The returned task completes only through Close; the catch covers failures while
				// building or showing the popup, not later button handling.
				return this._taskCompletionSource.Task;
			}
			catch (Exception exception)
			{
				this._analyticsService.TrackEvent(this._eventsFactory.CreatePredefined(GenericEvent.EventName.InviteLanmezaButtonClick).AddEventValue(GenericEvent.EventValue.Fail).AddAdditionalParams(exception.Message));
				throw;
			}
		}

		/// <summary>
		/// Runs as an event handler, hence async void; the invite button stays disabled and the
		/// loading screen stays up until the send call returns.
		/// </summary>
		protected async void SendLifeButtonNodeClicked()
		{
			this._loadingScreen.ShowLoadingScreen();
			this._popup.DisableInviteButton();
			// Keeps the selected keys whose address-book entry has Has set; if a, b and c are
			// selected and only a and c have Has, then a and c are asked.
			List<string> usersToAsk = this._popup.SelectedItems.Where(u => this._friends.AppAddressBook.Where(v => v.Value.Has).Select(x => x.Key).Contains(u)).ToList();
			List<string> usersToAskCopy = new List<string>();
			usersToAskCopy.AddRange(usersToAsk);
			// If no selected user qualifies, nothing is sent or tracked, but the button and
			// loading screen are still restored.
			if (usersToAskCopy.Count > 0)
			{
				this._analyticsService.TrackEvent(this._eventsFactory.CreatePredefined(GenericEvent.EventName.InviteLanmezaButtonClick).AddEventValue(GenericEvent.EventValue.Event6).AddAdditionalParams(usersToAskCopy.Count.ToString()));
				MessageConfig messageConfig = this._configProvider.Get<MessageConfig>(KnownConfigs.Message.GetDescription());
				// Message text, link and button text come from MessageConfig, and the call is
				// wrapped with the UI messages handler.
				MessageSentResult result = await FuncEx.Do(FuncEx.Wrap(FuncEx.Make(() => this._socailConnector.SendMessage(2, messageConfig.LivesMessage, messageConfig.LivesLink, messageConfig.LivesButtonText, usersToAsk.ToArray())), this._uiExceptionHandlerFacade.MessagesHandler));
				// A null result passes null to RemoveFriends instead of failing here.
				this._popup.RemoveFriends(result?.InvitedUsers);
			}
			this._popup.EnableInviteButton();
			this._loadingScreen.HideLoadingScreen();
			// Once the popup reports no items left, it closes on its own, which also completes the
			// operation.
			if (this._popup.ItemsCount <= 0)
			{
				this.Close();
			}
		}

		protected void QuitButtonNodeClicked()
		{
			this._analyticsService.TrackEvent(this._eventsFactory.CreatePredefined(GenericEvent.EventName.InviteLanmezaButtonClick).AddEventValue(GenericEvent.EventValue.Close));
			this.Close();
		}

		/// <summary>
		/// Detaches both handlers before hiding the screen; TrySetResult lets a repeated Close run
		/// without throwing on the completed source.
		/// </summary>
		protected void Close()
		{
			this._popup.SendLifeButtonNodeClicked -= this.SendLifeButtonNodeClicked;
			this._popup.QuitButtonNodeClicked -= this.QuitButtonNodeClicked;
			this._screenShower.Hide();
			this._taskCompletionSource.TrySetResult(VoidType.Value);
		}
	}
}
