#if LANMEZA
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BelviRen.Challenge;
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
using BelviRen.Network;
using BelviRen.Network.Utils;
using BelviRen.Play;
using BelviRen.Play.Configs;
using BelviRen.Social;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;

namespace BelviRen.Lanmeza
{
    public class ShowInviteFriendsOperation : BaseAsyncOperation
    {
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
        private InviteFriendsPopup _popup;

        private readonly int _maxInvitesCount;

        private readonly TaskCompletionSource<VoidType> _taskCompletionSource;

        private readonly IExceptionHandlerFacade _exceptionHandlerFacade;
        private readonly IUIExceptionHandlerFacade _uiExceptionHandlerFacade;

        public ShowInviteFriendsOperation(ILoadingScreen loadingScreen, TopPanel top,
            IScreenShower screenShower, IScreenShower popupShower, MenuNodesFactory menuFactory,
            IOperationExecutor operationExecutor, IUserAvatarProvider userAvatarProvider, IDownloadTaskCreator downloadTaskCreator,
            ScrollIconDownloader downloader,
            ConfigProvider configProvider, ChallengeSystem challengeSystem, ISocialConnector socailConnector,
            ILanmezaApiService lanmezaApiService, LanmezaAuthConfig lanmezaAuthConfig, ISessionHolder sessionHolder, IInvitationService invitationService,
            IAnalyticsService analyticsService, IGenericEventsFactory eventsFactory,
            IExceptionHandlerFacade exceptionHandlerFacade, IUIExceptionHandlerFacade uiExceptionHandlerFacade)
        {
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
            _challengeSystem = challengeSystem;
            _lanmezaApiService = lanmezaApiService;
            _lanmezaAuthConfig = lanmezaAuthConfig;
            _socailConnector = socailConnector;
            _sessionHolder = sessionHolder;
            _invitationService = invitationService;
            _analyticsService = analyticsService;
            _eventsFactory = eventsFactory;
            _exceptionHandlerFacade = exceptionHandlerFacade;
            _uiExceptionHandlerFacade = uiExceptionHandlerFacade;

            _maxInvitesCount = configProvider.Get<GameConfig>(KnownConfigs.Config.GetDescription()).MaxLanmezaInvitesCount.GetValueOrDefault(10);
            _taskCompletionSource = new TaskCompletionSource<VoidType>();
        }

        protected override async Task InternalExecute(CancellationToken token)
        {
            _loadingScreen.ShowLoadingScreen();

            var sessionToken = _sessionHolder.LanmezaSessionToken;
            if (string.IsNullOrEmpty(sessionToken) || sessionToken == "null" || sessionToken == "(null)")
            {
                await _operationExecutor.StartOperation<LanmezaLoginOperation>();
            }

            LanmezaAddressBookWithStatus response;
            try
            {
                response = await FuncEx.Make<LanmezaAddressBookWithStatus>(GetFriendsRequest).Wrap(Retry).Do();
            }
            finally
            {
                _loadingScreen.HideLoadingScreen();
            }

            if (response != null && response.AppAddressBook != null)
            {
                var invitedFriendIds = _invitationService.GetFriendIdsWithValidInvitations();
                foreach (var invitedFriendId in invitedFriendIds)
                {
                    response.AppAddressBook.Remove(invitedFriendId);
                }
                await ShowFriends(response.AppAddressBook.ToBelviRenUsers(_lanmezaAuthConfig));
            }
        }

        private Task ShowFriends(IEnumerable<BelviRenUser> friends)
        {
            try
            {
                var list = friends.ToList();
                _popup = new InviteFriendsPopup(list, _userAvatarProvider, _downloadTaskCreator, _downloader, false, _maxInvitesCount);
                _popup.Create(_menuFactory, _top);
                _popup.InviteButtonNodeClicked += InviteButtonNodeClicked;
                _popup.QuitButtonNodeClicked += QuitButtonNodeClicked;
                _popup.TooManyInvites += ShowTooManyInvitesPopup;
                _screenShower.Show(_popup);

                _analyticsService.TrackEvent(_eventsFactory
                    .CreatePredefined(GenericEvent.EventName.InviteFriendsScreen)
                    .AddEventValue(GenericEvent.EventValue.Show));

                return _taskCompletionSource.Task;
            }
            catch (Exception ex)
            {
                _analyticsService.TrackEvent(_eventsFactory
                    .CreatePredefined(GenericEvent.EventName.InviteFriendsScreen)
                    .AddEventValue(GenericEvent.EventValue.Error)
                    .AddAdditionalParams(ex.Message));
                throw;
            }
        }

        private async void ShowTooManyInvitesPopup()
        {
            await new TooManyInvitesPopup(_popupShower, _menuFactory).Show(_maxInvitesCount);
        }

        protected async void InviteButtonNodeClicked()
        {
            _popup.DisableInviteButton();

            var messageConfig = _configProvider.Get<MessageConfig>(KnownConfigs.Message.GetDescription());

            var results = await FuncEx.Make<MessageSentResult>(() =>
                _socailConnector.SendMessage((int)LanmezaMessageType.Invite, messageConfig.InviteMessage, messageConfig.InviteLink,
                messageConfig.BragButtonText, _popup.SelectedItems.ToArray()))
                .Wrap(_uiExceptionHandlerFacade.MessagesHandler).Do();

            var invitedUsers = results.InvitedUsers;

            if (invitedUsers.Count > 0)
            {
                _analyticsService.TrackEvent(_eventsFactory
                    .CreatePredefined(GenericEvent.EventName.InviteFriendsScreen)
                    .AddEventValue(GenericEvent.EventValue.SentInvitesCount)
                    .AddAdditionalParams(invitedUsers.Count.ToString()));

                _challengeSystem.FriendsInvited(invitedUsers.Count);
                _invitationService.AddInvitationsForFriends(invitedUsers);
                _popup.RemoveFriends(invitedUsers);
            }
            _popup.EnableInviteButton();
        }

        protected void QuitButtonNodeClicked()
        {
            _analyticsService.TrackEvent(_eventsFactory
                .CreatePredefined(GenericEvent.EventName.InviteFriendsScreen)
                .AddEventValue(GenericEvent.EventValue.CloseButtonClick));
            Close();
        }

        protected void Close()
        {
            _popup.InviteButtonNodeClicked -= InviteButtonNodeClicked;
            _popup.QuitButtonNodeClicked -= QuitButtonNodeClicked;
            _screenShower.Hide();
            _taskCompletionSource.TrySetResult(VoidType.Value);
        }

        private Task<LanmezaAddressBookWithStatus> GetFriendsRequest()
        {
            return _lanmezaApiService.GetFriends();
        }
        private Task<LanmezaAddressBookWithStatus> Retry(Func<Task<LanmezaAddressBookWithStatus>> req)
        {
            return _exceptionHandlerFacade.RetryWhenAuthError(req, RetryCounter);
        }
    }
}
#endif
