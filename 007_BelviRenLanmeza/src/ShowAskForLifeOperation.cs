/*
 * Loads the player's Lanmeza friends, drops those who already hold valid invitations, and shows a
 * popup from which the player invites friends or asks them for lives. InternalExecute logs in
 * first when no usable session token exists, then fetches friends with auth retries and hands the
 * converted list to ShowFriends. ShowFriends returns a task that only Close completes, so the
 * operation stays pending until the player quits the popup. Meanwhile AskForLifeButtonClicked
 * reads the shared _friends and _popup state: it splits the selection by each contact's Has flag,
 * sends the messages and records whichever recipients come back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Network;
using BelviRen.Network.Utils;
using BelviRen.Common;
using BelviRen.Common.MVC;
using BelviRen.Common.Portable.Social.Services;
using BelviRen.Common.Social.Analytics;
using BelviRen.Common.Social.Analytics.Events;
using BelviRen.Common.Utils;
using BelviRen.Downloading.Icons;
using BelviRen.Lobby;
using BelviRen.Lobby.InviteFriends;
using BelviRen.Menu;
using BelviRen.Play;
using BelviRen.Play.Configs;
using BelviRen.Social;
using BelviRen.Social.Analytics;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;
using static BelviRen.Network.Utils.FuncEx;

namespace BelviRen.Lanmeza
{
    public class ShowAskForLifeOperation : BaseAsyncOperation
    {
        /// <summary>
        /// Retry count passed to RetryWhenAuthError when fetching friends.
        /// </summary>
        private const int RetryCounter = 2;
        
        private readonly IOperationExecutor _operationExecutor;
        private readonly ILoadingScreen _loadingScreen;
        private readonly IUserAvatarProvider _userAvatarProvider;
        private readonly IDownloadTaskCreator _downloadTaskCreator;
        private readonly ScrollIconDownloader _downloader;
        private readonly IScreenShower _screenShower;
        /// <summary>
        /// Used only for TooManyLifeRequestsPopup; _screenShower shows and hides the main popup.
        /// </summary>
        private readonly IScreenShower _popupShower;
        private readonly ILanmezaApiService _lanmezaApiService;
        private readonly MenuNodesFactory _menuFactory;
        private readonly ConfigProvider _configProvider;
        private readonly LanmezaAuthConfig _lanmezaAuthConfig;
        private readonly ISocialConnector _socailConnector;
        private readonly ISessionHolder _sessionHolder;
        private readonly IInvitationService _invitationService;
        private readonly IAnalyticsService _analyticsService;
        private readonly IGenericEventsFactory _eventsFactory;
        private readonly TopPanel _top;
        /// <summary>
        /// Assigned in ShowFriends; the click and close handlers dereference it, so they rely on
        /// the popup having been created.
        /// </summary>
        private AskForLifePopup _popup;
        private readonly int _maxInvitesCount;
        /// <summary>
        /// Completed only in Close; its task is what ShowFriends returns, so InternalExecute keeps
        /// awaiting until the popup is closed.
        /// </summary>
        private readonly TaskCompletionSource<VoidType> _taskCompletionSource;
        private readonly IExceptionHandlerFacade _exceptionHandlerFacade;
        private readonly IUIExceptionHandlerFacade _uiExceptionHandlerFacade;
        /// <summary>
        /// Set by InternalExecute and later read by AskForLifeButtonClicked to classify selected
        /// ids by each entry's Has flag.
        /// </summary>
        private LanmezaAddressBookWithStatus _friends;
        private readonly IGiftService _giftService;
        /// <summary>
        /// Chooses between the ToLifeBelviRenUsers and ToBelviRenUsers conversions of the address
        /// book.
        /// </summary>
        private readonly bool _showAllFriends;
        private readonly IScoreBoardSocialInfo _scoreBoardSocialInfo;
        private IScoreBoardHolder _scoreBoardHolder;

        public ShowAskForLifeOperation(bool showAllFriends,
            ILoadingScreen loadingScreen, TopPanel top, IScreenShower screenShower, IScreenShower popupShower,
            MenuNodesFactory menuFactory, IOperationExecutor operationExecutor, IUserAvatarProvider userAvatarProvider,
            IDownloadTaskCreator downloadTaskCreator, ScrollIconDownloader downloader, ConfigProvider configProvider,
            ISocialConnector socailConnector, ILanmezaApiService lanmezaApiService, LanmezaAuthConfig lanmezaAuthConfig,
            ISessionHolder sessionHolder, IInvitationService invitationService, IAnalyticsService analyticsService,
            IGenericEventsFactory eventsFactory, IExceptionHandlerFacade exceptionHandlerFacade,
            IUIExceptionHandlerFacade uiExceptionHandlerFacade, IGiftService giftService, IScoreBoardSocialInfo scoreBoardSocialInfo,
            IScoreBoardHolder scoreBoardHolder)
        {
            _showAllFriends = showAllFriends;
            _loadingScreen = loadingScreen;
            _menuFactory = menuFactory;
            _top = top;
            _screenShower = screenShower;
            _popupShower = popupShower;
            _operationExecutor = operationExecutor;
            _userAvatarProvider = userAvatarProvider;
            _downloadTaskCreator = downloadTaskCreator;
            _downloader = downloader;
            _configProvider = configProvider;
            _lanmezaApiService = lanmezaApiService;
            _lanmezaAuthConfig = lanmezaAuthConfig;
            _socailConnector = socailConnector;
            _sessionHolder = sessionHolder;
            _invitationService = invitationService;
            _analyticsService = analyticsService;
            _eventsFactory = eventsFactory;
            _exceptionHandlerFacade = exceptionHandlerFacade;
            _uiExceptionHandlerFacade = uiExceptionHandlerFacade;
            // Uses 10 when the game config sets no MaxLanmezaInvitesCount.
            _maxInvitesCount = configProvider.Get<GameConfig>(KnownConfigs.Config.GetDescription()).MaxLanmezaInvitesCount ?? 10;
            _taskCompletionSource = new TaskCompletionSource<VoidType>();
            _giftService = giftService;
            _scoreBoardSocialInfo = scoreBoardSocialInfo;
            _scoreBoardHolder = scoreBoardHolder;
        }

        /// <summary>
        /// Shows the loading screen, ensures a session, fetches and filters friends, then awaits
        /// the popup until it is closed.
        /// </summary>
        protected override async Task InternalExecute(CancellationToken token)
        {
            // Shown before the login step, so it also covers a possible login operation.
            _loadingScreen.ShowLoadingScreen();
         
            string sessionToken = _sessionHolder.LanmezaSessionToken;
            
            // Treats the token as missing when it is empty or holds the literal text "null" or
            // "(null)"; the login operation is then awaited before friends are requested.
            if(string.IsNullOrEmpty(sessionToken) || sessionToken == "null" || sessionToken == "(null)")
            {
                await _operationExecutor.StartOperation<LanmezaLoginOperation>();
            }
            
            // Auth errors are retried up to RetryCounter (2) times before giving up. The loading
            // screen is hidden once the request ends, whatever its result; a null result, or a
            // null AppAddressBook, shows no popup.
            try
            {
                _friends = await FuncEx.Do(Make(_lanmezaApiService.GetFriends).Wrap(f => _exceptionHandlerFacade.RetryWhenAuthError(f, RetryCounter)));
            }
            finally
            {
                _loadingScreen.HideLoadingScreen();
            }

            if (_friends != null)
            {
                if (_friends.AppAddressBook != null)
                {
                    // Friends who already hold a valid invitation are removed from the address
                    // book, so the popup does not offer them again and the click handler cannot
                    // select them.
                    var invitedFriendIds = _invitationService.GetFriendIdsWithValidInvitations();
                    foreach (var invitedFriendId in invitedFriendIds)
                    {
                        _friends.AppAddressBook.Remove(invitedFriendId);
                    }

                    if (_showAllFriends)
                    {
                        await ShowFriends(LanmezaContactEx.ToLifeBelviRenUsers(_friends.AppAddressBook, _lanmezaAuthConfig));
                    }
                    else
                    {
                        await ShowFriends(LanmezaContactEx.ToBelviRenUsers(_friends.AppAddressBook, _lanmezaAuthConfig));
                    }
                }
            }
        }

        /// <summary>
        /// Materializes the list, builds and wires the popup, shows it and tracks a SHOWED event.
        /// Any exception is tracked as an ERROR event carrying its message and then rethrown, so
        /// InternalExecute fails instead of waiting forever.
        /// </summary>
        private Task ShowFriends(IEnumerable<BelviRenUser> friends)
        {
            try
            {
                var usersFiltered = friends.ToList();

                _popup = new AskForLifePopup(usersFiltered, _userAvatarProvider, _downloadTaskCreator, _downloader,
                    false, _maxInvitesCount);
                _popup.Create(_menuFactory, _top);

                _popup.AskForLifeButtonClicked += AskForLifeButtonClicked;
                _popup.QuitButtonNodeClicked += QuitButtonNodeClicked;
                // The popup raises TooManyInvites; the handler opens a separate popup showing
                // _maxInvitesCount.
                _popup.TooManyInvites += ShowTooManyAskPopup;

                _screenShower.Show(_popup);
                
                _analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.POPUP_ASK_FOR_LIFE)
                    .AddEventValue(GenericEvent.EventValue.SHOWED));
                
                return _taskCompletionSource.Task;
            }
            catch (System.Exception e)
            {
                _analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.POPUP_ASK_FOR_LIFE)
                    .AddEventValue(GenericEvent.EventValue.ERROR)
                    .AddAdditionalParams(e.Message));
                throw;
            }
        }

        /// <summary>
        /// async void, so callers of the event do not wait for the warning popup to close.
        /// </summary>
        private async void ShowTooManyAskPopup()
        {
            await new TooManyLifeRequestsPopup(_popupShower, _menuFactory).Show(_maxInvitesCount);
        }

        protected async void AskForLifeButtonClicked()
        {
            _loadingScreen.ShowLoadingScreen();
            
            // Disabled while messages are in flight so the same selection is not sent twice;
            // re-enabled at the end.
            _popup.DisableInviteButton();

            var messageConfig = _configProvider.Get<MessageConfig>(KnownConfigs.Message.GetDescription());

            var users = _popup.SelectedItems;

            // For each selected id, looks up the address book: entries with Has false are invited,
            // entries with Has true are asked. For example, if A (Has true) and B (Has false) are
            // selected, usersToAsk is [A] and usersToInvite is [B]; a selected id absent from the
            // address book lands in neither list.
            var usersToInvite = users.Where(u => _friends.AppAddressBook.Where(v => !v.Value.Has).Select(x => x.Key).Contains(u)).ToList();

            var usersToAsk = users.Where(u => _friends.AppAddressBook.Where(v => v.Value.Has).Select(x => x.Key).Contains(u)).ToList();

            var invitesIds = new List<string>();

            if (usersToInvite.Count > 0)
            {
                // Errors go through MessagesHandler; a null result adds nothing, so those users
                // are not recorded as invited.
                var inviteResult = await FuncEx.Do(Make(() => _socailConnector.SendMessage((int)LanmezaMessageType.Invite, messageConfig.InviteMessage,
                    messageConfig.InviteLink, messageConfig.BragButtonText, usersToInvite.ToArray())).Wrap(_uiExceptionHandlerFacade.MessagesHandler));
                invitesIds.AddRange(inviteResult?.InvitedUsers ?? new List<string>());
            }

            if (usersToAsk.Count > 0)
            {
                // The gift request is registered before the ask message is sent.
                await _giftService.AskForGift(usersToAsk);
                var result = await FuncEx.Do(Make(() => _socailConnector.SendMessage(2, messageConfig.AskForLifeMessage,
                    messageConfig.AskLink, messageConfig.AskButtonText, usersToAsk.ToArray())).Wrap(_uiExceptionHandlerFacade.MessagesHandler));
                invitesIds.AddRange(result?.InvitedUsers ?? new List<string>());
            }
            
            // Only ids returned by SendMessage are recorded, tracked and removed from the popup;
            // users for whom sending failed stay selectable.
            if (invitesIds.Count > 0)
            {
                _invitationService.AddInvitationsForFriends(invitesIds);

                foreach (var invite in invitesIds)
                {
                    // Each returned recipient is tracked individually before the scoreboard models
                    // are refreshed once.
                    _scoreBoardSocialInfo.TrackSendLife(invite);
                }
                
                _scoreBoardHolder.UpdateModels();
                
                // Removes the recorded recipients from the popup's list.
                _popup.RemoveFriends(invitesIds);
            }

            _popup.EnableInviteButton();

            _loadingScreen.HideLoadingScreen();
        }

        /// <summary>
        /// Tracks a CLOSED event, then closes.
        /// </summary>
        protected void QuitButtonNodeClicked()
        {
            _analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.POPUP_ASK_FOR_LIFE)
                .AddEventValue(GenericEvent.EventValue.CLOSED));
            Close();
        }

        /// <summary>
        /// Unsubscribes the popup's click handlers, hides the screen and completes the pending
        /// task. TrySetResult makes a second call harmless instead of throwing.
        /// </summary>
        protected void Close()
        {
            _popup.AskForLifeButtonClicked -= AskForLifeButtonClicked;
            _popup.QuitButtonNodeClicked -= QuitButtonNodeClicked;
            _screenShower.Hide();
            _taskCompletionSource.TrySetResult(VoidType.Value);
        }

    }
}
