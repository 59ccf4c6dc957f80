/*
 * Builds and runs the game's main lobby screen. It builds the lobby's node tree from the menu
 * factory, wires each lobby button to a handler and draws everything through Update, Draw and
 * SendEvent each frame. One slot each holds the active panel, popup, low-priority popup, in-app
 * screen and onboarding overlay. A screen that arrives while its slot is busy is queued and shown
 * on a later frame. The constructor runs Create, which loads configs and finds nodes. Init must
 * run next: it starts the scoreboard, scheduled jobs and local pushes and resolves the in-app flow
 * runner, without which low-priority popups never become ready.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pulse;
using Pulse.Components;
using Pulse.Events;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using Pulse.Utils;
using BelviRen.Advertising;
using BelviRen.Challenge;
using BelviRen.Common;
using BelviRen.Common.Contests;
using BelviRen.Common.InApp;
using BelviRen.Common.IOS;
using BelviRen.Common.Lobby;
using BelviRen.Common.Lobby.Shop.Enums;
using BelviRen.Common.MVC;
using BelviRen.Common.Social.Analytics;
using static BelviRen.Common.Social.Analytics.Events.GenericEvent;
using BelviRen.Common.Social.Operations;
using BelviRen.Common.Social.Operations.Contests;
using BelviRen.Common.Social.Operations.InApps;
using BelviRen.Common.Utils;
using BelviRen.Downloading.Icons;
using BelviRen.Lobby.Exchange;
using BelviRen.Lobby.LeaderBoard;
using BelviRen.Lobby.Shop;
using BelviRen.Menu;
using BelviRen.Network.Api.Contests.Dto;
using BelviRen.Network.Utils;
using BelviRen.Notifications;
using BelviRen.Play;
using BelviRen.Play.Configs;
using BelviRen.Play.Hud.Popups;
using BelviRen.Play.Rivals;
using BelviRen.Scheduler;
using BelviRen.Social;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;
using BelviRen.Utils;
using BelviRen.Common.PersonalOffers;
using BelviRen.Lobby.WeeklyReward;

namespace BelviRen.Lobby
{
    /// <summary>
    /// Implements IScreenShower by routing Show into the popup slot and Hide into a view refresh,
    /// and IFoggingScreen by swapping a fogging overlay node that is drawn above the lobby or panel
    /// but below in-app screens and popups.
    /// </summary>
    public class LobbyStage : IScreenShower, IFoggingScreen
    {
        /// <summary>
        /// Root of the lobby layout from CreateLobbyNode; it is updated, drawn and given touches
        /// only while no panel is open.
        /// </summary>
        private Node _node;
        private ButtonNode _race;
        /// <summary>
        /// Full-screen screen currently replacing the lobby; while set, Update and Draw skip the
        /// lobby node, top panel and onboarding, and touches reach it only if no in-app screen or
        /// popup takes them first.
        /// </summary>
        private Screen _panel;
        /// <summary>
        /// Popup slot; while set it takes Update, Draw and touch priority over the low-priority
        /// popup, which stays frozen underneath.
        /// </summary>
        private Screen _popup;
        /// <summary>
        /// Low-priority popup slot; it is updated, drawn and given touches only when no regular
        /// popup is set and IsLowPriorityPopupReady holds.
        /// </summary>
        private Screen _lowPriorityPopup;
        /// <summary>
        /// Overlay node set by ShowFogging and cleared by HideFogging or by a back key handled in
        /// an in-app screen or popup.
        /// </summary>
        private Node _fogging;
        /// <summary>
        /// Screens that arrived while their slot was busy; Update dequeues at most one per queue
        /// per frame, and only once the matching slot is empty.
        /// </summary>
        private readonly Queue<Screen> _popupQueue = new Queue<Screen>();
        private readonly Queue<Screen> _lowPriorityPopupQueue = new Queue<Screen>();
        /// <summary>
        /// Onboarding ids requested while an overlay was already showing; DestroyOnBoarding shows
        /// the next one in arrival order.
        /// </summary>
        private readonly Queue<int> _onBoardingQueue = new Queue<int>();
        /// <summary>
        /// Index into _shopConfig.Vehicles chosen by onboarding id 6, or -1 for none; OnShop uses
        /// it as the default car and then resets it to -1.
        /// </summary>
        private int _currentVehicle = -1;

        private TopPanel _top;
        private readonly IGenericEventsFactory _eventsFactory;

        private ButtonNode _shop;
        private ButtonNode _gameCenterBtn;
        private readonly MenuNodesFactory _menuFactory;

        private readonly Profile _profile;
        private ButtonNode _livesButton;
        private ButtonNode _settings;
        private readonly Queue<Screen> _panelQueue = new Queue<Screen>();
        private ButtonNode _spinBtn;
        private ButtonNode _dailyBonus;
        private ButtonNode _freeCoinsBtn;
        /// <summary>
        /// Last onboarding id requested through ShowInitialOnboarding, UpdateView or SetId; this
        /// class only writes it.
        /// </summary>
        private int _id;
        private OnBoarding _onBoarding;
        /// <summary>
        /// Seconds left before the onboarding overlay is drawn; Update counts it down and Draw
        /// waits for it to reach zero. Only id 3 sets it (to 3), so other ids draw at once because
        /// the value is already at or below zero.
        /// </summary>
        private float _onBoardingDelay;

        private Node _inviteStates;
        private Node _sceneStates;
        private ButtonNode _personalOfferButton;

        /// <summary>
        /// Starts with an empty handler so it can be invoked without a null check.
        /// </summary>
        public event Action PersonalOfferClicked = () => { };

        private TextRendererNode _contestsGemsPool;
        private TextRendererNode _contestRacers;
        /// <summary>
        /// Each of these arrays holds three text nodes; SetTimerValue spreads one time value's
        /// digits evenly across them.
        /// </summary>
        private TextRendererNode[] _contestTimers;
        private TextRendererNode[] _nextContestTimers;
        private TextRendererNode[] _personalOfferTimerTexts;
        private readonly ILoadingScreen _loadingScreen;
        private readonly IOperationExecutor _operationExexcutor;
        private readonly IScoreBoardHolder _scoreBoardHolder;
        private readonly ISocialConnector _socialConnector;
        private readonly IAuthorizationHolder _authorizationHolder;
        private readonly IUserInfoHolder _userInfoHolder;
        private readonly INotificationsService _notificationService;
        private readonly IUIExceptionHandlerFacade _uiExceptionHandlerFacade;
        private readonly ToastsSystem _toastSystem;

        private Scoreboard _scoreboard;


        //CONFIGS:
        private GameConfig _gameConfig;
        private ShopConfig _shopConfig;
        private readonly IUserAvatarProvider _userAvatarProvider;
        private readonly IDownloadTaskCreator _downloadTaskCreator;
        private readonly ScrollIconDownloader _downloader;
        private readonly IContestsInfoHolder _contestsInfoHolder;
        private ButtonNode _challengeBtn;
        private readonly ChallengeSystem _challengeSystem;
        private readonly ConfigProvider _configProvider;
        private bool _scoreboardUnlocked;
        private readonly IAnalyticsService _analyticsService;
        private readonly AdvertisingManager _advertisingManager;

        private readonly ScheduledJobManager _scheduledJobManager;
        private LivesReplenishTimer _livesReplenishTimer;
        private LevelsConfig _levelsConfig;

        private readonly Bootstrapper _bootstrapper;
        private MessageConfig _messageConfig;
        private TextRendererNode _days;

        private readonly OperationsQueue _applicationOperationsQueue;
        /// <summary>
        /// Ticks while a personal offer is active; its Elapsed event recomputes the countdown text.
        /// </summary>
        private GameTimer _personalOfferTimer;
        private Offer _currentOffer;
        /// <summary>
        /// Set to Lives when the rewarded video was offered for a free life; OnAdvertisingCompleted
        /// then skips the coin reward, and both advert callbacks put it back to None.
        /// </summary>
        private Currency _videoRewardType = Currency.None; 

        public Currency VideoRewardType { get { return _videoRewardType; } }

        /// <summary>
        /// Only stores dependencies, keeps the profile object taken from the user info holder and
        /// builds the UI through Create. Init must still be called before the stage is updated.
        /// </summary>
        public LobbyStage(ConfigProvider configProvider, ScrollIconDownloader downloader,
            IDownloadTaskCreator downloadTaskCreator, IOperationExecutor operationExecutor, IScoreBoardHolder scoreBoardHolder,
            IAuthorizationHolder authorizationHolder, ILoadingScreen loadingScreen,
                IUserAvatarProvider userAvatarProvider, ISocialConnector socialConnector,
            IAnalyticsService analyticsService, INotificationsService notificationService,
            IUserInfoHolder userInfoHolder, AdvertisingManager advertisingManager,
                ScheduledJobManager scheduledJobManager, MenuNodesFactory menuFactory,
            ToastsSystem toastSystem, ChallengeSystem challengeSystem, TopPanel topPanel,
            IGenericEventsFactory eventsFactory, Bootstrapper bootstrapper, IContestsInfoHolder contestsInfoHolder,
            OperationsQueue applicationOperationsQueue, IUIExceptionHandlerFacade uiExceptionHandlerFacade)
        {
            _menuFactory = menuFactory;
            _configProvider = configProvider;
            _downloader = downloader;
            _downloadTaskCreator = downloadTaskCreator;
            _operationExexcutor = operationExecutor;
            _scoreBoardHolder = scoreBoardHolder;
            _authorizationHolder = authorizationHolder;
            _loadingScreen = loadingScreen;
            _userAvatarProvider = userAvatarProvider;
            _socialConnector = socialConnector;
            _analyticsService = analyticsService;
            _notificationService = notificationService;
            _userInfoHolder = userInfoHolder;
            _advertisingManager = advertisingManager;
            _scheduledJobManager = scheduledJobManager;
            _toastSystem = toastSystem;
            _challengeSystem = challengeSystem;
            _contestsInfoHolder = contestsInfoHolder;
            _top = topPanel;
            _eventsFactory = eventsFactory;
            _applicationOperationsQueue = applicationOperationsQueue;
            _profile = _userInfoHolder.Profile;
            _uiExceptionHandlerFacade = uiExceptionHandlerFacade;
            _bootstrapper = bootstrapper;

            Create();
        }

        private void OnPersonalOfferButtonClicked()
        {
            PersonalOfferClicked();
        }

        /// <summary>
        /// Stops any previous timer first, so only one timer ever feeds the offer texts. It then
        /// refreshes the text right away, so the button shows the current countdown before the
        /// first tick, and switches the button to its "up" state.
        /// </summary>
        public void StartOfferTimer(Offer offer)
        {
            StopOfferTimer();
            _currentOffer = offer;
            _personalOfferTimer = new GameTimer(0f, 1000f);
            _personalOfferTimer.Elapsed += UpdateOfferTimer;
            UpdateOfferTimer();
            if (_personalOfferButton != null)
            {
                _personalOfferButton.StateMachine.SendEvent(new ParamEvent<string>("up"));
            }
            _personalOfferTimer.Start();
        }

        /// <summary>
        /// Remaining time is StartTime plus DurationInSeconds minus the local DateTime.Now. For
        /// example, with a 10:00 start and 3600 seconds, the end is 11:00, so at 10:15 the texts
        /// receive 45 minutes. After expiry a negative span is passed on unchanged.
        /// </summary>
        private void UpdateOfferTimer()
        {
            if (_currentOffer!=null && _personalOfferTimerTexts != null)
            {
                var end = _currentOffer.StartTime.AddSeconds(_currentOffer.PersonalOffer.DurationInSeconds);
                TimeSpan time = end - DateTime.Now;
                SetTimerValue(TimeSpan.FromTicks(time.Ticks), _personalOfferTimerTexts);
            }
        }


        /// <summary>
        /// The offer is cleared only when a timer existed, but the button is reset to "default" on
        /// every call, including before any offer was started.
        /// </summary>
        public void StopOfferTimer()
        {
            if (_personalOfferTimer != null)
            {
                _personalOfferTimer.Stop();
                _personalOfferTimer = null;
                _currentOffer = null;
            }
            if (_personalOfferButton != null)
            {
                _personalOfferButton.StateMachine.SendEvent(new ParamEvent<string>("default"));
            }
        }

        /// <summary>
        /// Receives the _currentVehicle value captured before OnShop resets it, so -1 means no
        /// onboarding car was preselected.
        /// </summary>
        public event Action<int> ShopOpened = a => { };

        private void OnContestStarted()
        {
        }

        /// <summary>
        /// Queues the results request only while a contest is running and its winners are not
        /// loaded yet, so repeated stopping signals do not queue a second fetch. Update shows the
        /// result popup once ContestWinners becomes non-null.
        /// </summary>
        public void OnContestStopping()
        {
            RunningContestInfo info = _contestsInfoHolder.LobbyRunningContestInfo;
            if (info != null && _contestsInfoHolder.ContestWinners == null)
            {
                long contestId = info.Id;
                _applicationOperationsQueue.Enqueue<GetContestResultAndWinnersOperation>(contestId);
            }
        }

        private void OnContestFinished()
        {
        }

        /// <summary>
        /// Must run after construction. The order is: start the scoreboard, refresh the invite and
        /// lobby buttons, register both scheduled jobs before Load, then reschedule the local
        /// pushes and start the contests holder.
        /// </summary>
        public void Init()
        {
            _scoreboard.Init();
            UpdateInviteButtonState();
            UpdateView();
            // Returns true only when it actually started the invite flow. It returns false,
            // skipping this run, outside social mode or while a panel is open, so the invite never
            // stacks on another panel.
            Func<IScheduledJob, bool> showInviteFriends = job =>
            {
                if (_userInfoHolder.IsSocialMode && _panel == null)
                {
                    Func<Task> showInvite = () => _socialConnector.ShowInviteFriends(_top, new ScreenShower(ShowPanel, ClosePanel));
                    // Started without being awaited, so the job returns at once; a connection
                    // failure is routed to the connection-lost popup by the wrapper.
                    showInvite.Make().Wrap(_uiExceptionHandlerFacade.ConnectionLostPopup).Do();
                    return true;
                }
                return false;
            };

            var scoreboardUpdateJob = new SimpleScheduledJob(_gameConfig.BotsUpdateSchedule, "BotsUpdateJob",
                                                             job =>
                                                             {
                                                                 _scoreboard.UpdateBots();
                                                                 return true;
                                                             });
            _scheduledJobManager.Register(scoreboardUpdateJob);

            var inviteFriendsJob = new SimpleScheduledJob(_gameConfig.ShowInviteFriendsSchedule, "ShowInviteFriendsJob",
                                                          showInviteFriends);
            _scheduledJobManager.Register(inviteFriendsJob);
            // Load runs after both Register calls, so both jobs are known before the manager
            // loads.
            _scheduledJobManager.Load();
            UpdateFreeCoinsBtn();

            // Passing false keeps an existing future upgrade reminder at its current time instead
            // of pushing it back.
            UpgradeYourCarNotification(false);
            AreYouReadyPush();
            UpdateResetScoreBoardNotification();
            _contestsInfoHolder.Init();
            // Until this resolves, IsLowPriorityPopupReady is false, so queued low-priority popups
            // stay hidden, frozen and untouchable.
            _inAppFlowRunner = _bootstrapper.Resolve<IFlowRunner>();
        }

        /// <summary>
        /// A player who has not seen the tutorial gets onboarding id 0 and a disabled lives button;
        /// everyone else gets the lives button enabled.
        /// </summary>
        public void ShowInitialOnboarding()
        {
            if (!_profile.TutorialSeen)
            {
                _id = 0;
                ShowOnBoarding(_id);
                UnactivateLives();
            }
            else
            {
                ActivateLives();
            }
        }

        /// <summary>
        /// Shows at most once per 24 hours of UTC time. diff.Days counts whole days, so with the
        /// last show 23 hours ago it is 0 and nothing happens. The session video cap and advert
        /// availability must also allow it. The show time is saved even when the player declines,
        /// and only acceptance plays the video.
        /// </summary>
        public async Task TryShowFreeCoinsPopup()
        {
            UpdateFreeCoinsBtn();
            DateTime timeNow = DateTime.UtcNow;
            TimeSpan diff = timeNow - _profile.LastShowFreeCoinsPopupTime;
            bool popupAvailable = (_profile.RewardedVideoCounter < _gameConfig.MaxRewardedVideoPerSession &&
                _advertisingManager.IsAdAvailable());
            if (diff.Days >= 1 && popupAvailable)
            {
                bool show =
                    await new FreeCoinsPopup(new ScreenShower(ShowLowPriorityPopup, Hide), _menuFactory).Show();
                _profile.LastShowFreeCoinsPopupTime = timeNow;
                _userInfoHolder.SaveProfile();
                if (show)
                {
                    await OnFreeCoinsClicked();
                }
            }
        }

        /// <summary>
        /// All four conditions must hold: videos left this session, zero lives, the rewarded-video
        /// feature unlocked at the player's level, and an advert available. The return value
        /// reports that eligibility, not whether the player accepted.
        /// </summary>
        public async Task<bool> TryShowFreeLiveForVideoPopup()
        {
            UpdateFreeCoinsBtn();
            bool popupAvailable = (_userInfoHolder.Profile.RewardedVideoCounter < _gameConfig.MaxRewardedVideoPerSession
                 && _userInfoHolder.Profile.Lives == 0 && _levelsConfig.IsFeatureUnlocked(LevelsConfig.Feature.RewardedVideosAvailableFromLevel, _profile.Level)
                 && _advertisingManager.IsAdAvailable());
            if (popupAvailable)
            {
                bool show = await new FreeLiveForVideo(this, _menuFactory).Show();
                if(show)
                {
                    // Set before the advert plays so OnAdvertisingCompleted knows not to add coins
                    // for this video.
                    _videoRewardType = Currency.Lives;
                    await OnFreeCoinsClicked();
                }
            }
            return popupAvailable;
        }

        /// <summary>
        /// Replaces the whole reminder series. Every matching pending push is cancelled first, then
        /// six new pushes are scheduled from now: at 7, 14 and 21 days, and at one, two and three
        /// calendar months plus 21 days.
        /// </summary>
        private void AreYouReadyPush()
        {
            string title = _messageConfig.AreYouReadyPush.Title;
            string message = _messageConfig.AreYouReadyPush.Message;
            DateTime now = DateTime.UtcNow;

            string eventToken = EventTokenGenerator.GenerateEventToken();

            INotificationMessage notification = null;
            // Repeats until CancelLocalPush returns null, so every matching push is removed. Only
            // cancellations whose time was still in the future are reported to analytics.
            do
            {
                notification = _notificationService.CancelLocalPush(title, message, string.Empty);
                if (notification != null && notification.When > now)
                {
                    _analyticsService.TrackEvent(new PushCancellationEvent(notification.Id, message));
                }
            } while (notification != null);

            for (int i = 1; i <= 3; i++)
            {
                DateTime dt = now.AddDays(7 * i);
                // Calendar arithmetic: AddMonths(i) first and then 21 days, so the gap depends on
                // month lengths rather than being a fixed number of days.
                DateTime second = now.AddMonths(i).AddDays(21);


                // The delay is the exact tick difference between the target and now, e.g. 7 days
                // for i = 1.
                _notificationService.SendLocalPush(title, message, string.Empty,
                                                   TimeSpan.FromTicks(dt.Ticks - now.Ticks),
                                                   EventTokenGenerator.GenerateEventToken());
                _analyticsService.TrackEvent(new PushSentEvent(eventToken, TimeSpan.FromTicks(dt.Ticks - now.Ticks).TotalSeconds, message));


                _notificationService.SendLocalPush(title, message, string.Empty,
                                                   TimeSpan.FromTicks(second.Ticks - now.Ticks),
                                                   EventTokenGenerator.GenerateEventToken());
                _analyticsService.TrackEvent(new PushSentEvent(eventToken, TimeSpan.FromTicks(second.Ticks - now.Ticks).TotalSeconds, message));

            }
        }

        /// <summary>
        /// Keeps a single upgrade reminder 14 days out. When force is false and the cancelled
        /// reminder was still due at or after now, the new push reuses that time; e.g. one due in 5
        /// days stays in 5 days. OnShop forces it, so opening the shop pushes it back to 14 days.
        /// </summary>
        private void UpgradeYourCarNotification(bool force)
        {
            string title = _messageConfig.UpgradeYourCarNotification.Title;
            string message = _messageConfig.UpgradeYourCarNotification.Message;
            string eventToken = EventTokenGenerator.GenerateEventToken();
            INotificationMessage prevNotification = _notificationService.CancelLocalPush(title, message, string.Empty);
            DateTime now = DateTime.UtcNow;

            DateTime when = now.AddDays(14);
            if (prevNotification != null && prevNotification.When >= now && !force)
            {
                when = prevNotification.When;
            }

            _notificationService.SendLocalPush(title, message, string.Empty,
                                               TimeSpan.FromTicks(when.Ticks - now.Ticks), eventToken);
        }

        public void UnactivateLives()
        {
            _livesButton.IsTouchable = false;
        }

        public void ActivateLives()
        {
            _livesButton.IsTouchable = true;
        }

        /// <summary>
        /// Recomputes every lobby button from the profile and level unlocks. A button that is
        /// unlocked shows "up", or "up2" when it has something pending (free spins, a completed
        /// challenge, a prize to collect); a locked one shows "dis".
        /// </summary>
        public void UpdateView()
        {
            if (!_profile.TutorialSeen)
            {
                UnactivateLives();
            }
            else
            {
                ActivateLives();
            }

            Profile profile = _userInfoHolder.Profile;
            if (_levelsConfig.IsFeatureUnlocked(LevelsConfig.Feature.Spin2Win, profile.Level))
            {
                _spinBtn.StateMachine.SendEvent(new ParamEvent<string>(_profile.FreeSpins > 0 ? "up2" : "up"));
                _spinBtn.IsTouchable = true;
            }
            else
            {
                _spinBtn.StateMachine.SendEvent(new ParamEvent<string>("dis"));
                _spinBtn.IsTouchable = false;
            }

            if (_challengeSystem.HasChallenge)
            {
                bool isChallengeComplete = _challengeSystem.IsChallengeCompleted;
                // The first time a completed challenge is seen, onboarding id 5 is shown once and
                // the flag is set so later refreshes skip it.
                if (isChallengeComplete && !_profile.ChallengeTutorialSeen)
                {
                    _id = 5;
                    ShowOnBoarding(_id);
                    _profile.ChallengeTutorialSeen = true;
                }
                _challengeBtn.StateMachine.SendEvent(new ParamEvent<string>(isChallengeComplete ? "up2" : "up"));
            }
            else
            {
                _challengeBtn.StateMachine.SendEvent(new ParamEvent<string>("dis"));
            }

            if (_levelsConfig.IsFeatureUnlocked(LevelsConfig.Feature.Daily, profile.Level))
            {
                bool isReady = _userInfoHolder.Profile.DailyPrize.NeedCollect;
                _dailyBonus.StateMachine.SendEvent(new ParamEvent<string>(isReady ? "up2" : "up"));
            }
            else
            {
                _dailyBonus.StateMachine.SendEvent(new ParamEvent<string>("dis"));
            }

            UpdateFreeCoinsBtn();
            // These override the false set above for a locked spin button. Taps on locked buttons
            // must still reach their handlers, which check for the "dis" state and open the unlock
            // popup instead.
            _dailyBonus.IsTouchable = true;
            _challengeBtn.IsTouchable = true;
            _spinBtn.IsTouchable = true;

            // The second argument to SetUnlocked is false here; ShowOnBoarding for id 3 passes
            // true instead.
            _scoreboardUnlocked = _levelsConfig.IsFeatureUnlocked(LevelsConfig.Feature.Scoreboard, profile.Level);
            _scoreboard.SetUnlocked(_scoreboardUnlocked, false);
        }

        /// <summary>
        /// Splits the digit sequence from GetDigits evenly across the text nodes in order. If it
        /// yields six digits for three nodes, each node gets two: node 0 gets digits 0–1, node 1
        /// gets 2–3, node 2 gets 4–5. Integer division drops a remainder, so with seven digits the
        /// last one is not shown.
        /// </summary>
        private void SetTimerValue(TimeSpan time, TextRendererNode[] timers)
        {
            List<string> digits = time.GetDigits().ToList();
            int digitsCountInTimer = digits.Count / timers.Length;
            for (int i = 0; i < timers.Length; i++)
            {
                string line = string.Empty;
                for (int j = 0; j < digitsCountInTimer; j++)
                {
                    int digitIndex = digitsCountInTimer * i + j;
                    line += digits[digitIndex];
                }
                timers[i].EditedLine.Text = line;
            }
        }

        /// <summary>
        /// For a life video only the reward type is cleared; any other completed video grants
        /// VideoReward coins with a toast. Either way the session counter goes up and the button is
        /// refreshed.
        /// </summary>
        public void OnAdvertisingCompleted()
        {
            if(_videoRewardType == Currency.Lives)
            {
                _videoRewardType = Currency.None;
            }
            else
            {
                _profile.AddCoins(_gameConfig.VideoReward);
                _toastSystem.ShowVideoReward(_gameConfig.VideoReward);
            }
            _profile.RewardedVideoCounter++;
            UpdateFreeCoinsBtn();
        }

        /// <summary>
        /// A closed or skipped video clears the pending reward type so the next completion pays
        /// coins again.
        /// </summary>
        public void OnAdvertisingClosed()
        {
            _videoRewardType = Currency.None;
            UpdateFreeCoinsBtn();
        }

        /// <summary>
        /// Sets the free-coins button state and saves the profile. Nothing happens if the button
        /// was not found, and it shows "dis" while the feature is locked. Under the session cap it
        /// shows "up2" only while an advert is available.
        /// </summary>
        private void UpdateFreeCoinsBtn()
        {
            if (_freeCoinsBtn == null)
            {
                return;
            }

            if (!_levelsConfig.IsFeatureUnlocked(LevelsConfig.Feature.RewardedVideosAvailableFromLevel, _profile.Level))
            {
                _freeCoinsBtn.StateMachine.SendEvent(new ParamEvent<string>("dis"));
                return;
            }

            DateTime now = DateTime.UtcNow;
            TimeSpan diff = now - _profile.LastRewardedVideoShown;
            // At the cap, a new session starts once RewardedVideoSessionDelay minutes have passed
            // since LastRewardedVideoShown: the counter is reset and the timestamp set to now.
            // With max 3 and delay 60, a counter of 3 after 70 minutes resets; after 30 minutes
            // the button stays "dis".
            if (_profile.RewardedVideoCounter >= _gameConfig.MaxRewardedVideoPerSession)
            {
                if (diff.TotalMinutes >= _gameConfig.RewardedVideoSessionDelay)
                {
                    string state = _advertisingManager.IsAdAvailable() ? "up2" : "dis";
                    _freeCoinsBtn.StateMachine.SendEvent(new ParamEvent<string>(state));
                    _profile.RewardedVideoCounter = 0;
                    _profile.LastRewardedVideoShown = now;
                }
                else
                {
                    _freeCoinsBtn.StateMachine.SendEvent(new ParamEvent<string>("dis"));
                }
            }
            else
            {
                string state = _advertisingManager.IsAdAvailable() ? "up2" : "dis";
                _freeCoinsBtn.StateMachine.SendEvent(new ParamEvent<string>(state));
            }
            _userInfoHolder.SaveProfile();
        }

        /// <summary>
        /// Shared by the button, the daily free-coins popup and the free-life popup.
        /// </summary>
        private async Task OnFreeCoinsClicked()
        {
            SoundsCommon.PlayButtonClick();
            var wasPlayed = _advertisingManager.PlayAd();
            // If no advert could play, the counter is forced to the session maximum so
            // UpdateFreeCoinsBtn treats the session as used up. The reward type is cleared and the
            // no-video popup is shown.
            if (!wasPlayed)
            {
                _profile.RewardedVideoCounter = _gameConfig.MaxRewardedVideoPerSession;
                _videoRewardType = Currency.None;
                await new NoRewardVideosPopup(this, _menuFactory).Show();
            }
            UpdateFreeCoinsBtn();
        }

        private void DropSettings()
        {
        }

        /// <summary>
        /// A "dis" challenge button opens the unlock popup with the feature's unlock level.
        /// Otherwise the challenge screen opens as a panel, and close and skip analytics are
        /// reported with the initiator stored here.
        /// </summary>
        private async void OnChallengeClicked()
        {
            SoundsCommon.PlayButtonClick();
            if (_challengeBtn.GetActiveState() == "dis")
            {
                int unlockLevel = _levelsConfig.GetUnlockLevel(LevelsConfig.Feature.Challenge);
                await new UnlockPopup(this, _menuFactory).Show(LevelsConfig.Feature.Challenge, unlockLevel);
                return;
            }
            try
            {
                // Stored in a field so the later Skip and Close analytics report the same
                // initiator as the Opened event.
                _challengeActionInitiator = _challengeSystem.IsChallengeCompleted ? EventInitiator.ClaimChallengeButton : EventInitiator.DetailsButton;

                var screen = _bootstrapper.Resolve<Challenge.ChallengeScreen>();
                screen.Close += OnChallengeScreenClose;
                screen.Skip += OnChallengeSkip;
                ShowPanel(screen);

                _analyticsService.TrackEvent(_eventsFactory.CreatePredefined(EventName.ChallengeAction).AddEventValue(EventValue.Opened).AddEventInitiator(_challengeActionInitiator));
            }
            catch (Exception e)
            {
                // A failure is tracked with the same initiator and then rethrown.
                _analyticsService.TrackEvent(_eventsFactory.CreatePredefined(EventName.ChallengeAction).AddEventValue(EventValue.Failed).AddEventInitiator(_challengeActionInitiator).AddAdditionalParams(e.Message));
                throw;
            }
        }

        private void OnChallengeSkip()
        {
            _analyticsService.TrackEvent(_eventsFactory.CreatePredefined(EventName.ChallengeAction)
                .AddEventValue(EventValue.Skip)
                .AddEventInitiator(_challengeActionInitiator));
        }

        /// <summary>
        /// Refreshes the buttons before closing so the lobby reflects the challenge result, then
        /// saves both challenge and profile state.
        /// </summary>
        private void OnChallengeScreenClose()
        {
            UpdateView();
            ClosePanel();
            _analyticsService.TrackEvent(_eventsFactory.CreatePredefined(EventName.ChallengeAction).AddEventValue(EventValue.Closed).AddEventInitiator(_challengeActionInitiator));
            _challengeSystem.Save();
            _userInfoHolder.SaveProfile();
        }

        private async void GameCenterClicked()
        {
            SoundsCommon.PlayButtonClick();
            await _operationExexcutor.StartOperation<ShowGameCenterOperation>();
        }

        /// <summary>
        /// Locked daily bonuses open the unlock popup instead of the prize operation.
        /// </summary>
        private async void OnDailyBonusClicked()
        {
            SoundsCommon.PlayButtonClick();
            if (_dailyBonus.GetActiveState() == "dis")
            {
                int unlockLevel = _levelsConfig.GetUnlockLevel(LevelsConfig.Feature.Daily);
                await new UnlockPopup(this, _menuFactory).Show(LevelsConfig.Feature.Daily, unlockLevel);
                return;
            }

            try
            {
                // ConfigureAwait(false) means the rest of this method may run off the game thread.
                await _operationExexcutor.StartOperation<ShowDailyPrizeOperation>(new ScreenShower(ShowPanel, ClosePanel), _top).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // The initiator is recomputed from NeedCollect at failure time rather than stored
                // when the operation started.
                _analyticsService.TrackEvent(_eventsFactory.CreatePredefined(EventName.DailyPrizeAction).AddEventValue(EventValue.Failed).AddEventInitiator(_userInfoHolder.Profile.DailyPrize.NeedCollect ? EventInitiator.ClaimDailyPrizeButton : EventInitiator.DetailsButton).AddAdditionalParams(e.Message));
                throw;
            }
        }

        /// <summary>
        /// The close callback first closes the panel and then runs onClose, so the caller's
        /// callback sees the lobby with no panel. Locked spin returns after the unlock popup
        /// without calling onClose.
        /// </summary>
        public async Task TryShowSpinToWin(Action onClose = null)
        {
            if (_spinBtn.GetActiveState() == "dis")
            {
                int unlockLevel = _levelsConfig.GetUnlockLevel(LevelsConfig.Feature.Spin2Win);
                await new UnlockPopup(this, _menuFactory).Show(LevelsConfig.Feature.Spin2Win, unlockLevel);
                return;
            }

            var screenShower = new ScreenShower(ShowPanel, () =>
            {
                ClosePanel();
                if (onClose != null)
                {
                    onClose();
                }
            });
            await _operationExexcutor.StartOperation<ShownSpinToWinOperation>(screenShower, this).ConfigureAwait(false);
        }

        private async void OnSpinBtnClicked()
        {
            SoundsCommon.PlayButtonClick();
            await TryShowSpinToWin();
        }


        private void OnAuthorizationChanged()
        {
            UpdateInviteButtonState();
        }

        /// <summary>
        /// With no social mode and no social id, the invite block shows "connect", displays
        /// FacebookReward in its "diamonds_fb" text and turns the scoreboard's fb mode off. Any
        /// other case shows "ask" and turns it on.
        /// </summary>
        private void UpdateInviteButtonState()
        {
            if (!_userInfoHolder.IsSocialMode && _userInfoHolder.SocialId == null)
            {
                _inviteStates.StateMachine.SendEvent(new ParamEvent<string>("connect"));
                var textNode = _inviteStates.FindById<TextRendererNode>("diamonds_fb");
                textNode.EditedLine.Text = _gameConfig.FacebookReward.ToCommaSeparatedString();
                _scoreboard.SetFbMode(false);
            }
            else
            {
                _inviteStates.StateMachine.SendEvent(new ParamEvent<string>("ask"));
                _scoreboard.SetFbMode(true);
            }
        }

        /// <summary>
        /// Shared by the invite and connect buttons; the lobby is refreshed after the invite flow
        /// ends or fails.
        /// </summary>
        private async void OnConnect()
        {
            SoundsCommon.PlayButtonClick();

            Func<Task> showInviteFriends = () => _socialConnector.ShowInviteFriends(_top, new ScreenShower(ShowPanel, ClosePanel));

            await showInviteFriends.Make().Wrap(_uiExceptionHandlerFacade.ConnectionLostPopup).Do();

            UpdateView();
        }

        /// <summary>
        /// Opens the ask-for-life flow with connection errors routed to the lost-connection popup,
        /// then refreshes the lobby.
        /// </summary>
        private async void OnAskLife()
        {
            SoundsCommon.PlayButtonClick();

            Func<Task> showAskForLife = ShowAskForLife;

            await showAskForLife.Make().Wrap(_uiExceptionHandlerFacade.ConnectionLostPopup).Do();

            UpdateView();
        }

        private Task ShowAskForLife()
        {
            return _socialConnector.ShowAskForLife(_top, new ScreenShower(ShowPanel, ClosePanel), false);
        }

        /// <summary>
        /// Exchange, Settings and Race have no default handler, so each is null-checked before it
        /// is invoked.
        /// </summary>
        private void OnExchangeLives()
        {
            SoundsCommon.PlayButtonClick();
            if (Exchange != null)
            {
                Exchange();
            }
        }

        private void OnSettings()
        {
            SoundsCommon.PlayButtonClick();
            if (Settings != null)
            {
                Settings();
            }
        }

        /// <summary>
        /// Outside social mode this completes without showing anything.
        /// </summary>
        public async Task ShowInviteFriends()
        {
            if (_userInfoHolder.IsSocialMode)
            {
                Func<Task> showInviteFriends = () => _socialConnector.ShowInviteFriends(_top, new ScreenShower(ShowPanel, ClosePanel));

                await showInviteFriends.Make().Wrap(_uiExceptionHandlerFacade.ConnectionLostPopup).Do();
            }
        }

        public event Action Race;
        public event Action Settings;
        public event Action Exchange;

        /// <summary>
        /// Opens the shop panel and completes only when that panel closes. It resets the upgrade
        /// push to 14 days and captures the onboarding car before the build resets it. The panel is
        /// then created on a thread-pool task behind the loading screen and shown once it returns.
        /// </summary>
        public async Task OnShop(EventInitiator initiator, int? carToShow = null, bool scrollToBoosters=false)
        {
            _shopInitiator = initiator;
            SoundsCommon.PlayButtonClick();

            _shop.StateMachine.SendEvent(new ParamEvent<string>("up"));
            _loadingScreen.ShowLoadingScreen();

            UpgradeYourCarNotification(true);

            int carLevel = _currentVehicle;

            // Completed by the panel's Close event, which is how the awaiting caller learns the
            // shop has been closed.
            var tcs = new TaskCompletionSource<VoidType>();
            ShopScreenBase shopPanel = await Task.Run(() =>
                                                      {
                                                          var panel = _bootstrapper.Resolve<ShopScreenBase>();
                                                          var playerConfig = _configProvider.Get<PlayerConfig>(KnownConfigs.Player.GetDescription());
                                                          var carPowersConfig = _configProvider.Get<CarPowersConfig>(Network.Utils.EnumEx.GetDescription(KnownConfigs.CarPowers));
                                                          // An explicit car wins; otherwise the index
                                                          // preselected by onboarding id 6 is used, or -1.
                                                          panel.Create(_shopConfig, carToShow ?? _currentVehicle, playerConfig, carPowersConfig);
                                                          panel.Close += OnCloseShop;
                                                          // Added after OnCloseShop, so the panel is closed
                                                          // and the scoreboard refreshed before the caller
                                                          // resumes.
                                                          panel.Close += () => tcs.TrySetResult(VoidType.Value);
                                                          panel.UpdateProfile += OnUpdateShop;
                                                          // The preselection is consumed once, so a later shop
                                                          // visit without onboarding does not reuse it.
                                                          _currentVehicle = -1;
                                                          if(scrollToBoosters)
                                                          {
                                                              panel.GoToBoosters();
                                                          }
                                                          return panel;
                                                      });
            try
            {
                // A failure showing the panel is tracked with the initiator and rethrown, and then
                // tcs is never awaited.
                ShowPanel(shopPanel);
                _loadingScreen.HideLoadingScreen();
                _analyticsService.TrackEvent(_eventsFactory.CreatePredefined(EventName.ShowCar).AddEventValue(EventValue.Displayed)
                    .AddAdditionalParams(_userInfoHolder.Profile.SelectedVehicle.ToString())
                    .AddEventInitiator(_shopInitiator));

                ShopOpened(carLevel);
            }
            catch (Exception e)
            {
                _analyticsService.TrackEvent(_eventsFactory.CreatePredefined(EventName.ShowCar).AddEventValue(EventValue.Failed).AddAdditionalParams(e.Message)
                    .AddEventInitiator(_shopInitiator));
                throw;
            }
            await tcs.Task;
        }

        /// <summary>
        /// Reports the close with the currently selected vehicle, frees the panel slot and then
        /// refreshes the scoreboard model.
        /// </summary>
        private void OnCloseShop()
        {
            _analyticsService.TrackEvent(_eventsFactory.CreatePredefined(EventName.ShowCar).AddEventValue(EventValue.Closed).AddEventInitiator(_shopInitiator)
                    .AddAdditionalParams(_userInfoHolder.Profile.SelectedVehicle.ToString()));
            ClosePanel();
            _scoreboard.UpdateModel();
        }

        private void OnUpdateShop()
        {
            _userInfoHolder.SaveProfile();
        }

        private async void OnRace()
        {
            SoundsCommon.PlayButtonClick();
            _race.StateMachine.SendEvent(new ParamEvent<string>("up"));

            if (Race != null)
            {
                Race();
            }
        }

        private void Destroy()
        {
            _node.Dispose();
        }

        /// <summary>
        /// Waits for the game-thread environment before touching nodes, because ProfileChanged
        /// subscribers run on whatever thread raises it.
        /// </summary>
        private async void OnProfileChanged()
        {
            await _node.Game.Platform.GameThreadEnvironment;

            UpdateInviteButtonState();
        }

        /// <summary>
        /// Rounds up the days between the model's own current time and its next reset. 2.1 days
        /// shows 3, exactly 2.0 shows 2, and -0.5 rounds to 0.
        /// </summary>
        private int GetDaysLeft(ScoreBoardModel previousScoreboard)
        {
            var now = previousScoreboard.CurrentTime;
            DateTime nextResetTime = previousScoreboard.NextResetTime;
            return (int)Math.Ceiling((TimeSpan.FromTicks(nextResetTime.Ticks) - TimeSpan.FromTicks(now.Ticks)).TotalDays);
        }

        /// <summary>
        /// Per-frame driver. It refreshes the days label, fills empty slots from the queues and
        /// ticks the authorization holder, lives timer, fogging and in-app screen. It then updates
        /// whichever popup and panel are active, or the lobby when no panel is open, and triggers
        /// the weekly reward and contest result popups.
        /// </summary>
        public void Update(GameTime time)
        {
            int days = 0;
            var model = _scoreBoardHolder.GetPreviousScoreBoard();
            if (_scoreBoardHolder != null)
            {
                _scoreBoardHolder.Update();
            }
            if (model != null)
            {
                days = GetDaysLeft(model);
            }

            if (_days != null)
            {
                _days.Visible = model != null;
                _days.EditedLine.Text = days.ToString();
            }

            // A screen dequeued here goes through the same Show method, so a slot refilled earlier
            // in this frame would just queue it again.
            if (_panelQueue.Count > 0 && _panel == null)
            {
                ShowPanel(_panelQueue.Dequeue());
            }

            if (_popupQueue.Count > 0 && _popup == null)
            {
                ShowPopup(_popupQueue.Dequeue());
            }

            if (_lowPriorityPopupQueue.Count > 0 && _lowPriorityPopup == null)
            {
                ShowLowPriorityPopup(_lowPriorityPopupQueue.Dequeue());
            }

            if (_authorizationHolder != null)
            {
                _authorizationHolder.Update();
            }
            if (_livesReplenishTimer != null)
            {
                _livesReplenishTimer.Update(time);
            }


            if (_fogging != null)
            {
                _fogging.Update(time);
            }

            if (_inApp != null)
            {
                _inApp.Update(time);
            }

            // Only one popup layer is updated per frame; a low-priority popup waits while a
            // regular popup is open or the in-app flow is running.
            if(_popup != null)
            {
                _popup.Update(time);
            }
            else if (IsLowPriorityPopupReady)
            {
                _lowPriorityPopup.Update(time);
            }

            if (_panel != null)
            {
                _panel.Update(time);
            }
            else
            {
                _top.Update(time);
                _node.Update(time);
                if (_onBoarding != null)
                {
                    _onBoardingDelay -= (float)time.ElapsedTime.TotalSeconds;
                    _onBoarding.Update(time);
                }

                // Runs on each panel-free frame while a previous scoreboard is held;
                // ShowWeeklyRewarPopup clears that model, so it fires once per model. A null
                // friends list becomes empty.
                if (model != null)
                {
                    if (model.ScoreBoard != null)
                    {
                        ShowWeeklyRewarPopup(model.ScoreBoard.Friends ?? new List<Social.Network.Api.Common.Dto.BasicUser>());
                    }
                }
            }

            // Winners are cleared right after the popup is queued so the popup is built once; it
            // waits for any open panel to close first.
            if (_contestsInfoHolder != null && _contestsInfoHolder.ContestWinners != null && _panel == null)
            {
                ShowContestsResultPopup();
                _contestsInfoHolder.ContestWinners = null;
                _contestsInfoHolder.OpponentsAndPrize = null;
            }

            // While onboarding is active, the contest block keeps the default state that
            // ShowOnBoarding set.
            if (_onBoarding == null)
            {
                UpdateContestsView();
                _scoreboard.ResizeTable();
            }
        }

        /// <summary>
        /// If the slot is busy the popup is queued. Otherwise it takes the slot, and its Close
        /// handler destroys it and frees the slot, so Update shows the next queued one on a later
        /// frame.
        /// </summary>
        private void ShowLowPriorityPopup(Screen popup)
        {
            if (_lowPriorityPopup != null)
            {
                _lowPriorityPopupQueue.Enqueue(popup);
            }
            else
            {
                _lowPriorityPopup = popup;
                popup.Close += () =>
                {
                    popup.Destroy();
                    _lowPriorityPopup = null;
                };
            }
        }
        
        /// <summary>
        /// Builds result rows for each winner except the player, taking the prize at the same index
        /// as the winner, so AllPrizes must be at least as long as Winners. Ranks are zero-based
        /// (Place 3 gives Rank 2). The player's row uses BalancePrize or 0 and a null name. Rows
        /// are sorted by rank, and the popup goes to the low-priority slot.
        /// </summary>
        private void ShowContestsResultPopup()
        {
            List<LeaderBoardModel> models = new List<LeaderBoardModel>();
                        
            UserContestHistory contestHistory = _contestsInfoHolder.ContestWinners.UserContestHistory;
            List<ContestUser> contestWinners = _contestsInfoHolder.ContestWinners.ContestWinners.Winners;
            List<ContestPrize> prizes = _contestsInfoHolder.ContestWinners.ContestWinners.AllPrizes;
            int place = contestHistory.Place;
            double gamesPrize = contestHistory.BalancePrize ?? 0.0;

            for (int i = 0; i < contestWinners.Count; i++)
            {
                ContestUser cUser = contestWinners[i];
                if (cUser.UserId != UserInfoHolder.UserId)
                {
                    LeaderBoardModel model = 
                        new LeaderBoardModel
                        {
                            Name = cUser.Name.GetShortUserName(),
                            UserId = cUser.UserId,
                            Rank = cUser.Place - 1,
                            SocialId = cUser.SocialId,
                            AvatarId = cUser.AvatarId,
                            Reward = (int)prizes[i].BalanceBonus
                        };
                    models.Add(model);
                }
            }
            LeaderBoardModel self =
                new LeaderBoardModel
                {
                    Name = null,
                    UserId = UserInfoHolder.UserId,
                    Rank = place - 1,
                    SocialId = _userInfoHolder.SocialId,
                    Reward = (int)gamesPrize,
                    AvatarId = _userInfoHolder.Profile.AvatarId,
                    IsPlayer = true
                };
            models.Add(self);
            models = models.OrderBy(t => t.Rank).ToList();
            var popup = new Common.Contests.ContestsRewardPopup(_userAvatarProvider,
                                                          _downloadTaskCreator,
                                                          _downloader, _userInfoHolder);
            popup.Create(_menuFactory, _top, models);
            popup.Close += () => OnCloseContestRewardPopup(contestHistory);
            ShowLowPriorityPopup(popup);
        }

        /// <summary>
        /// Profile and scoreboard are synced only when the player won a balance prize; the loading
        /// screen is shown and hidden either way.
        /// </summary>
        private async void OnCloseContestRewardPopup(UserContestHistory userContestHistory)
        {
            _loadingScreen.ShowLoadingScreen();
            if (userContestHistory.BalancePrize != null)
            {
                _applicationOperationsQueue.Enqueue<SyncUserProfileOperation>();
                _applicationOperationsQueue.Enqueue<UpdateScoreBoardOperation>();
                await _applicationOperationsQueue.WaitQueueAsync();
            }
            _loadingScreen.HideLoadingScreen();
        }

        /// <summary>
        /// Fills racer and pool texts, preferring OpponentsAndPrize over the running contest info
        /// and leaving the texts untouched when both are null. It then picks "contest" for a
        /// running contest, "nextContest" when one is scheduled, or "default" otherwise and during
        /// onboarding.
        /// </summary>
        private void UpdateContestsView()
        {
            NextContestInfo nextContestInfo = _contestsInfoHolder.GetNextContestInfo();
            RunningContestInfo runningContestInfo = _contestsInfoHolder.LobbyRunningContestInfo;
            OpponentsAndPrize opponentsAndPrize = _contestsInfoHolder.OpponentsAndPrize;
            if (opponentsAndPrize != null)
            {
                _contestRacers.Text = opponentsAndPrize.TotalUsersCount.ToCommaSeparatedString();
                _contestsGemsPool.Text = opponentsAndPrize.TotalWin.ToCommaSeparatedString();
            }
            else if (runningContestInfo != null)
            {
                _contestRacers.Text = runningContestInfo.Info.UsersCount.ToCommaSeparatedString();
                _contestsGemsPool.Text = runningContestInfo.Info.TotalWin.ToCommaSeparatedString();
            }
            
            string state = "default";
            if (_onBoarding == null)
            {
                if (runningContestInfo != null)
                {
                    state = "contest";
                }
                else if (nextContestInfo != null)
                {
                    state = "nextContest";
                }
            }
            if (_sceneStates == null)
            {
                return;
            }
            _sceneStates.StateMachine.SendEvent(new ParamEvent<string>(state));
        }

        /// <summary>
        /// Draws back to front. First comes either the panel or the lobby node, top panel and
        /// onboarding once its delay ends. Then fogging, then the in-app screen, then one popup
        /// layer. Fogging therefore covers the base but not the screens above it.
        /// </summary>
        public void Draw(GameTime time, Batcher batcher)
        {
            if (_panel != null)
            {
                _panel.Draw(time, batcher);
            }
            else
            {
                _node.Draw(time, batcher);
                _top.Draw(time, batcher);
                if (_onBoarding != null && _onBoardingDelay <= 0)
                {
                    _onBoarding.Draw(time, batcher);
                }
            }

            if (_fogging != null)
            {
                _fogging.Draw(time, batcher);
            }

            if (_inApp != null)
            {
                _inApp.Draw(time, batcher);
            }

            if(_popup != null)
            {
                _popup.Draw(time, batcher);
            }
            else if(IsLowPriorityPopupReady)
            {
                _lowPriorityPopup.Draw(time, batcher);
            }
        }

        /// <summary>
        /// Touch routing follows the reverse of the draw order: in-app screen, popup, ready
        /// low-priority popup, panel, then lobby. The first consumer returns. A low-priority popup
        /// that is not ready lets touches pass through to the panel or lobby.
        /// </summary>
        public void SendEvent(AbstractTouchEvent e)
        {
            if (_inApp != null)
            {
                _inApp.SendEvent(e);
                return;
            }

            if (_popup != null)
            {
                _popup.SendEvent(e);
                return;
            }
            if (IsLowPriorityPopupReady)
            {
                _lowPriorityPopup.SendEvent(e);
                return;
            }

            if (_panel != null)
            {
                _panel.SendEvent(e);
                return;
            }
            // A long touch inside a 300×50 area starting at the days label's world position calls
            // DropSettings; the event still continues to the lobby.
            var time = e as LongTouchEvent;
            if (time != null)
            {
                var daysCenter = new Point((int)e.Touch.Location.X, (int)e.Touch.Location.Y);
                if (new Rectangle((int)_days.TransformModel.WorldPosition.X, (int)_days.TransformModel.WorldPosition.Y, 300, 50).Contains(daysCenter))
                {
                    DropSettings();
                }
            }
            if (_onBoarding != null)
            {
                // Touches are forwarded to the lobby only when FilterEvent returns false. For an
                // up event the check is repeated with the release position, and that second result
                // decides.
                bool sendToLobby = !_onBoarding.FilterEvent(e.Touch);
                var upEvent = e as UpEvent;
                if (upEvent != null)
                {
                    sendToLobby = !_onBoarding.FilterEvent(upEvent.UpTouch);
                    ButtonNode highlighted = null;
                    // Picks the button each onboarding id points at; ids without a case (such as
                    // 2) are never dismissed by a tap here.
                    switch (_onBoarding.Id)
                    {
                        case 0:
                            {
                                highlighted = _race;
                                break;
                            }

                        case 1:
                            {
                                highlighted = _shop;
                                break;
                            }

                        case 3:
                            {
                                highlighted = _race;
                                break;
                            }
                        case 4:
                            {
                                highlighted = _dailyBonus;
                                break;
                            }
                        case 5:
                            {
                                highlighted = _challengeBtn;
                                break;
                            }
                        case 6:
                            {
                                highlighted = _shop;
                                break;
                            }
                        case 7:
                            {
                                highlighted = _scoreboard.ReturnTargetButton();
                                break;
                            }
                        default:
                            break;
                    }

                    if (highlighted != null)
                    {
                        // Both positions are converted to button-local coordinates by subtracting
                        // the button's world position. A button at (100,200) touched at (130,215)
                        // gives (30,15). Only a press and release that both fall inside
                        // TouchableArea dismiss the overlay.
                        var up = new Vector2D(upEvent.UpTouch.Location.X, upEvent.UpTouch.Location.Y) - highlighted.TransformModel.WorldPosition;
                        var down = new Vector2D(e.Touch.Location.X, e.Touch.Location.Y) -
                                   highlighted.TransformModel.WorldPosition;
                        if (highlighted.TouchableArea.Contains(new Point((int)up.X, (int)up.Y)) &&
                            highlighted.TouchableArea.Contains(new Point((int)down.X, (int)down.Y)))
                        {
                            DestroyOnBoarding();
                        }
                    }
                }

                // Runs after a possible dismissal, using the filter result computed before it, so
                // a permitted tap also reaches the highlighted button.
                if (sendToLobby)
                {
                    _top.SendEvent(e);
                    _node.SendEvent(e);
                }
            }
            else
            {
                _top.SendEvent(e);
                _node.SendEvent(e);
            }
        }

        public OnBoarding Onboarding
        {
            get { return _onBoarding; }
        }

        /// <summary>
        /// Closing an overlay immediately shows the next queued id and unblocks the scoreboard,
        /// which onboarding id 7 blocks.
        /// </summary>
        public void DestroyOnBoarding()
        {
            if (_onBoarding != null)
            {
                _onBoarding.Destroy();
                _onBoarding = null;
                if (_onBoardingQueue.Count > 0)
                {
                    int id = _onBoardingQueue.Dequeue();
                    ShowOnBoarding(id);
                }
                _scoreboard.UnblockScoreboard();
                
            }
        }


        /// <summary>
        /// Subscribes to authorization and profile changes, loads the configs and then looks up
        /// nodes. The configs must come first because the free-coins setup reads _gameConfig. The
        /// free-coins and offer buttons may be absent and are null-checked; the other lookups are
        /// used directly. The scoreboard is resolved last, once the lobby node exists.
        /// </summary>
        private void Create()
        {
            _authorizationHolder.AuthorizationChanged += OnAuthorizationChanged;
            // The two animation flags from the event are ignored; only the invite button is
            // refreshed.
            _userInfoHolder.ProfileChanged += (animateGems, animateLives) => OnProfileChanged();


            _messageConfig = _configProvider.Get<MessageConfig>(Network.Utils.EnumEx.GetDescription(KnownConfigs.Message));
            _gameConfig = _configProvider.Get<GameConfig>(Network.Utils.EnumEx.GetDescription(KnownConfigs.Config));
            _levelsConfig = _configProvider.Get<LevelsConfig>(Network.Utils.EnumEx.GetDescription(KnownConfigs.Levels));
            _shopConfig = _configProvider.Get<ShopConfig>(Network.Utils.EnumEx.GetDescription(KnownConfigs.Shop));

            _node = _menuFactory.CreateLobbyNode();
            _race = _node.FindById<ButtonNode>("raceBtn");
            Node livesButton = _race.FindById("lives_area");

            _inviteStates = _node.FindById<Node>("inviteStates");
            _inviteBtn = _inviteStates.FindById<ButtonNode>("inviteBtn");
            _connectBtn = _inviteStates.FindById<ButtonNode>("connectBtn");
            _askBtn = _inviteStates.FindById<ButtonNode>("askBtn");
            _inviteBtn.Clicked += OnConnect;
            _connectBtn.Clicked += OnConnect;
            _askBtn.Clicked += OnAskLife;

            _livesButton = livesButton.FindById<ButtonNode>("livesBtn");
            var config = _configProvider.Get<CurrenciesConfig>(Network.Utils.EnumEx.GetDescription(KnownConfigs.Currencies));
            _livesReplenishTimer = new LivesReplenishTimer();
            _livesReplenishTimer.Create(livesButton, _userInfoHolder, config);

            _shop = _node.FindById<ButtonNode>("shopBtn");
            _settings = _node.FindById<ButtonNode>("settingsBtn");
            _dailyBonus = _node.FindById<ButtonNode>("dailyBtn");
            _dailyBonus.Clicked += OnDailyBonusClicked;

            _freeCoinsBtn = _node.FindById<ButtonNode>("freeCoinsBtn");
            if (_freeCoinsBtn != null)
            {
                // Shown only when at least one advertising provider is configured, and disabled
                // until UpdateFreeCoinsBtn sets the real state.
                _freeCoinsBtn.Visible = _gameConfig.AdvertisingProviders.Length > 0;
                _freeCoinsBtn.StateMachine.SendEvent(new ParamEvent<string>("dis"));
                _freeCoinsBtn.Clicked += async () =>
                {
                    await OnFreeCoinsClicked();
                };
            }

            _sceneStates = _node.FindById<Node>("contestStates");
            _contestsGemsPool = _node.FindById<TextRendererNode>("gems");
            _contestRacers = _node.FindById<TextRendererNode>("racers");
            // Three text nodes each, named from the pattern, as SetTimerValue expects for
            // splitting the digits.
            _contestTimers = _sceneStates.FindByPattern<TextRendererNode>("timer{0}", 3);
            _nextContestTimers = _sceneStates.FindByPattern<TextRendererNode>("timerNext{0}", 3);

            _personalOfferButton = _node.FindById<ButtonNode>("specialOffer");
            if(_personalOfferButton != null)
            {
                _personalOfferTimerTexts = _personalOfferButton.FindByPattern<TextRendererNode>("timer{0}", 3);
                _personalOfferButton.Clicked += OnPersonalOfferButtonClicked;
            }
            _challengeBtn = _node.FindById<ButtonNode>("challengeBtn");
            _challengeBtn.Clicked += OnChallengeClicked;

            _spinBtn = _node.FindById<ButtonNode>("spinBtn");
            _spinBtn.Clicked += OnSpinBtnClicked;

            _days = _node.FindById<TextRendererNode>("days");

            _gameCenterBtn = _node.FindById<ButtonNode>("cup_btn");
            _gameCenterBtn.Clicked += GameCenterClicked;
            _livesButton.Clicked += OnExchangeLives;
            _race.Clicked += OnRace;
            _shop.Clicked += async () =>
            {
                await OnShop(EventInitiator.ShopTabPowerUps);
            };
            _settings.Clicked += OnSettings;

            // Contest timer ticks write straight into the matching timer texts.
            _contestsInfoHolder.OnContestTimerTick += time => SetTimerValue(time, _contestTimers);
            _contestsInfoHolder.OnNextContestTimerTick += time => SetTimerValue(time, _nextContestTimers);
            _contestsInfoHolder.ContestFinished += OnContestFinished;
            _contestsInfoHolder.ContestStopping += OnContestStopping;
            _contestsInfoHolder.ContestStarted += OnContestStarted;
            _scoreboard = _bootstrapper.Resolve<Scoreboard>();
            _scoreboard.Create(_node, _gameConfig, _profile, this, _socialConnector, _messageConfig);
        }



        /// <summary>
        /// Forces the contest block to "default" and re-fits the scoreboard table.
        /// </summary>
        public void SetDefaultContestView()
        {
            if (_sceneStates != null)
            {
                _sceneStates.StateMachine.SendEvent(new ParamEvent<string>("default"));
            }
            _scoreboard.ResizeTable();
        }

        /// <summary>
        /// Always resets the contest view, even when the id is only queued behind an active
        /// overlay. A new overlay may start per-id effects: id 7 blocks the scoreboard and scrolls
        /// to the rival, id 3 animates race, unlocks the scoreboard and sets a 3-second delay, and
        /// ids 6, 0 and 1 animate a button.
        /// </summary>
        public void ShowOnBoarding(int id)
        {
            SetDefaultContestView();
            if (_onBoarding != null)
            {
                _onBoardingQueue.Enqueue(id);
            }
            else
            {
                _onBoarding = new OnBoarding();
                _onBoarding.Create(_menuFactory, id);
                if (id == 7)
                {
                    _scoreboard.BlockScoreboard();
                    _scoreboard.ScrollToRival();
                }
                else if (id == 3)
                {
                    _race.StateMachine.SendEvent(new ParamEvent<string>("anim"));
                    _scoreboard.SetUnlocked(true, true);
                    _onBoardingDelay = 3f;
                }
                else if (id == 6)
                {
                    _shop.StateMachine.SendEvent(new ParamEvent<string>("anim"));
                    // Preselects the first shop vehicle whose Level equals the player's level;
                    // with no match _currentVehicle keeps its previous value.
                    for (int i = 0; i < _shopConfig.Vehicles.Length; i++)
                    {
                        ShopConfig.Vehicle vehicle = _shopConfig.Vehicles[i];
                        if (vehicle.Level == _userInfoHolder.Profile.Level)
                        {
                            _currentVehicle = i;
                            break;
                        }
                    }
                }
                else if (id == 0)
                {
                    _race.StateMachine.SendEvent(new ParamEvent<string>("anim"));
                }
                else if (id == 1)
                {
                    _shop.StateMachine.SendEvent(new ParamEvent<string>("anim"));
                }
            }
        }

        /// <summary>
        /// Same slot-or-queue rule as the low-priority slot; Close destroys the popup and frees the
        /// slot.
        /// </summary>
        private void ShowPopup(Screen popup)
        {
            if (_popup != null)
            {
                _popupQueue.Enqueue(popup);
            }
            else
            {
                _popup = popup;
                popup.Close += () =>
                {
                    popup.Destroy();
                    _popup = null;
                };
            }
        }

        /// <summary>
        /// Panels get no Close hook here; callers free the slot through ClosePanel, passed via
        /// ScreenShower or a Close subscription.
        /// </summary>
        private void ShowPanel(Screen panel)
        {
            if (_panel != null)
            {
                _panelQueue.Enqueue(panel);
            }
            else
            {
                _panel = panel;
            }
        }

        public void SetId(int id)
        {
            _id = id;
        }

        /// <summary>
        /// Destroys and clears the panel, then starts ShowInAppsOperation without awaiting it, so
        /// each panel close gives in-app screens a chance to appear. A queued panel follows on a
        /// later frame.
        /// </summary>
        private void ClosePanel()
        {
            if (_panel != null)
            {
                _panel.Destroy();
            }
            _panel = null;
            _operationExexcutor.StartOperation<ShowInAppsOperation>(
                _operationExexcutor.InitOperation<DoNothingOperation>());
        }

        public List<string> UpdateScoreBoard(List<string> rivals, List<GameRival> rivalsToBrag)
        {
            return _scoreboard.UpdatePlayerAndRivals(rivals, rivalsToBrag);
        }

        public void UpdateScoreBoardModels()
        {
            _scoreboard.UpdateModel();
        }

        /// <summary>
        /// Builds the weekly reward popup from the scoreboard's rewards. With none, it drops the
        /// previous scoreboard and only queues a collect. Otherwise it ranks bots and matching
        /// friends by score and keeps the player in the list. The table's rewards go out by
        /// position, then gems are granted, pushes rescheduled and sync operations queued.
        /// </summary>
        private void ShowWeeklyRewarPopup(List<Social.Network.Api.Common.Dto.BasicUser> friends)
        {
            IList<LeaderBoardModel> models = _scoreboard.GetRewards();

            if (models.Count == 0)
            {
                _scoreBoardHolder.SetPreviousScoreBoard(null);
                _applicationOperationsQueue.Enqueue<CollectScoreBoardOperation>();
                return;
            }

            List<LeaderBoardModel> bragModels = new List<LeaderBoardModel>();

            // With no configured table the top three positions earn 10, 5 and 1.
            var rewards = _gameConfig.ScoreboardRewards ?? new[]{10, 5, 1};
            var rewardCandidates = models.Where(b => b.IsBot).ToList();
            for (int i = 0; i < friends.Count; i++)
            {
                var friend = friends[i];
                // A friend counts only when a reward model has the same UserId; that model's score
                // is overwritten with the friend's value.
                var model = models.FirstOrDefault(m => m.UserId == friend.UserId);

                if (model != null)
                {
                    model.Score = (int)friend.Score.Value;
                    rewardCandidates.Add(model);
                }
            }

            // Worked case, rewards {10,5,1}: bots 900 and 500, friend 700, player 600. Sorting and
            // trimming gives [900,700,500]. The player is appended and the list re-sorted to
            // [900,700,600,500]. That is four rows and the last is not the player, so 500 is
            // dropped. The player ends third with 1.
            rewardCandidates = rewardCandidates.OrderByDescending(t => t.Score).ToList();
            if (rewardCandidates.Count > rewards.Length)
            {
                rewardCandidates = rewardCandidates.GetRange(0, rewards.Length);
            }
            var player = rewardCandidates.FirstOrDefault(m => m.IsPlayer);
            LeaderBoardModel self = player ?? models.FirstOrDefault(m => m.IsPlayer);
            if (player == null)
            {
                rewardCandidates.Add(self);
            }
            rewardCandidates = rewardCandidates.OrderByDescending(t => t.Score).ToList();
            // When the player is last, nothing is removed; e.g. a score of 400 stays at index 3,
            // and the loops below give that row no table reward.
            if (rewardCandidates.Count > rewards.Length && rewardCandidates.Last().SocialId != self.SocialId)
            {
                rewardCandidates.RemoveAt(rewardCandidates.Count - 1);
            }

            for (int i = 0; i < rewardCandidates.Count; i++)
            {
                if (i < rewards.Length)
                {
                    rewardCandidates[i].Reward = rewards[i];
                    rewardCandidates[i].Rank = i;
                }
            }

            for (int i = 0; i < rewardCandidates.Count; i++)
            {
                if (i < rewards.Length)
                {
                    rewardCandidates[i].Reward = rewards[i];
                }
                // Friends whose score is below the player's high score are collected for the brag
                // popup shown after this one closes.
                if (_profile.HighScore > rewardCandidates[i].Score && !rewardCandidates[i].IsBot && !rewardCandidates[i].IsPlayer)
                {
                    bragModels.Add(rewardCandidates[i]);
                }
            }


            // The bonus event reports the player's reward and zero-based position in the final
            // list.
            if (self.Reward > 0)
            {
                string eventToken = EventTokenGenerator.GenerateEventToken();
                _analyticsService.TrackEvent(new BonusEvent(_userInfoHolder, eventToken, BonusEvent.Category.WeeklyChallenge, BonusEvent.Type.Gems.ToString(), self.Reward, 0, null, rewardCandidates.IndexOf(self).ToString()));
            }

            var popup = new RewardPopup(_userAvatarProvider,
                                                          _downloadTaskCreator,
                                                          _downloader);
            popup.Create(_menuFactory, _top, rewardCandidates);
            popup.Close += () => OnCloseWeeklyReward(bragModels);
            ShowLowPriorityPopup(popup);
            _scoreboard.Reset();
            _profile.AddGems(self.Reward, true);
            if (self.Reward > 0)
            {
                _toastSystem.ShowWeeklyReward(self.Reward);
            }


            // A rival onboarding (id 7) still showing is closed, and RivalTutorialShown is set
            // back to false.
            if (_onBoarding != null && _onBoarding.Id == 7)
            {
                DestroyOnBoarding();
                _userInfoHolder.Profile.RivalTutorialShown = false;
            }
            // Runs before the previous scoreboard is cleared on the next line, so it still reads
            // that model's reset time.
            UpdateResetScoreBoardNotification();
            _scoreBoardHolder.SetPreviousScoreBoard(null);
            _userInfoHolder.SaveProfile();
            // Queued in order: collect, profile sync flagged to push empty rewards, then a
            // scoreboard update. OnCloseWeeklyReward waits for all three.
            var syncUserOperation =
                _operationExexcutor.InitOperation<SyncUserProfileOperation>().SetPushEmptyRewards();
            _applicationOperationsQueue.Enqueue<CollectScoreBoardOperation>();
            _applicationOperationsQueue.Enqueue(syncUserOperation);
            _applicationOperationsQueue.Enqueue<UpdateScoreBoardOperation>();
        }

        /// <summary>
        /// Uses the previous scoreboard's own clock: the delay is NextResetTime minus CurrentTime.
        /// A matching push is cancelled and a new one scheduled unless the cancelled one was
        /// already due (When at or before now). Nothing happens without a previous scoreboard.
        /// </summary>
        private void UpdateResetScoreBoardNotification()
        {
            ScoreBoardModel scoreboard = _scoreBoardHolder.GetPreviousScoreBoard();
            if (scoreboard != null)
            {
                DateTime nextResetTime = scoreboard.NextResetTime;

                DateTime now = scoreboard.CurrentTime;
                MessageConfig messageConfig = _configProvider.Get<MessageConfig>(Network.Utils.EnumEx.GetDescription(KnownConfigs.Message));
                string title = messageConfig.ScoreboardPush.Title;
                string message = messageConfig.ScoreboardPush.Message;
                TimeSpan rest = TimeSpan.FromTicks(nextResetTime.Ticks) - TimeSpan.FromTicks(now.Ticks);

                INotificationMessage notification =
                    _notificationService.CancelLocalPush(title, message, string.Empty);
                if (notification != null && notification.When > now)
                {
                    _analyticsService.TrackEvent(new PushCancellationEvent(notification.Id, message));
                }

                if ((notification != null && notification.When > now) || notification == null)
                {
                    string eventToken = EventTokenGenerator.GenerateEventToken();
                    _notificationService.SendLocalPush(title, message, string.Empty,
                                                       rest, eventToken);
                    _analyticsService.TrackEvent(new PushSentEvent(eventToken, rest.TotalSeconds, message));
                }
            }
        }

        /// <summary>
        /// Keeps the loading screen up until the queued collect and sync operations finish, then
        /// shows the brag panel for the collected friends. Any exception while building it is
        /// caught and ignored, so the lobby continues without it.
        /// </summary>
        private async void OnCloseWeeklyReward(List<LeaderBoardModel> bragModels)
        {
            _loadingScreen.ShowLoadingScreen();
            await _applicationOperationsQueue.WaitQueueAsync();
            _loadingScreen.HideLoadingScreen();
            if (bragModels != null && bragModels.Count > 0)
            {
                try
                {
                    var popup = _bootstrapper.Resolve<BragPopup>();
                    GameRival[] rivals = new GameRival[bragModels.Count];
                    for(int i = 0; i < bragModels.Count; i++)
                    {
                        rivals[i] = new GameRival(bragModels[i]);
                    }
                    popup.Create(_menuFactory, _top, rivals, _messageConfig);
                    popup.Close += ClosePanel;
                    ShowPanel(popup);
                }
                catch (Exception)
                {
                }
            }
        }

        public IList<LeaderBoardModel> GetRewards()
        {
            return _scoreboard != null ? _scoreboard.GetRewards() : new List<LeaderBoardModel>();
        }

        /// <summary>
        /// IScreenShower entry point: every screen shown through the interface goes to the popup
        /// slot.
        /// </summary>
        public void Show(Screen screen)
        {
            ShowPopup(screen);
        }

        /// <summary>
        /// Does not close anything; the popup frees its own slot through Close, and this only
        /// refreshes the lobby buttons.
        /// </summary>
        public void Hide()
        {
            UpdateView();
        }

        /// <summary>
        /// A fogging node is fetched from the factory on each call and replaces the current one.
        /// </summary>
        public void ShowFogging()
        {
            _fogging = _menuFactory.GetFoggingNode();
        }

        public void HideFogging()
        {
            _fogging = null;
        }

        /// <summary>
        /// Priority order: panel, in-app screen, then one popup layer. A panel that handles the key
        /// is closed here. For in-app screens and popups only the fogging is hidden. Returns false
        /// when nothing handled the key.
        /// </summary>
        public bool HandleBackKey()
        {
            if (_panel != null && _panel.HandleBackKey())
            {
                ClosePanel();
                return true;
            }

            if(_inApp != null && _inApp.HandleBackKey())
            {
                HideFogging();
                return true;
            }

            if (_popup != null)
            {
                if (_popup.HandleBackKey())
                {
                    HideFogging();
                    return true;
                }
            }
            else if(IsLowPriorityPopupReady)
            {
                if (_lowPriorityPopup.HandleBackKey())
                {
                    HideFogging();
                    return true;
                }
            }
            return false;
        }

        public void StartReplenishTimer()
        {
            _livesReplenishTimer.Start();
        }

        public void UpdateReplenishTimer()
        {
            _livesReplenishTimer.UpdateTimerValue();
        }

        public void StopReplenishTimer()
        {
            _livesReplenishTimer.Stop();
        }

        private ButtonNode _inviteBtn;
        private ButtonNode _askBtn;
        private ButtonNode _connectBtn;
        /// <summary>
        /// When set, it receives every touch first and is drawn above the panel and fogging.
        /// </summary>
        private Screen _inApp;
        private IFlowRunner _inAppFlowRunner;
        /// <summary>
        /// Stored when the challenge screen or shop opens so later close and skip analytics report
        /// the same initiator.
        /// </summary>
        private EventInitiator _challengeActionInitiator;
        private EventInitiator _shopInitiator;

        /// <summary>
        /// A low-priority popup counts as ready only after Init resolved the flow runner and while
        /// no in-app flow is running.
        /// </summary>
        private bool IsLowPriorityPopupReady
        {
            get
            {
                return _lowPriorityPopup != null && _inAppFlowRunner != null && !_inAppFlowRunner.IsFlowRunning;
            }
        }

        public void ShowInApp(Screen screen)
        {
            _inApp = screen;
        }

        /// <summary>
        /// Must only be called while an in-app screen is set; it destroys that screen and frees the
        /// slot.
        /// </summary>
        public void HideInApp()
        {
            _inApp.Destroy();
            _inApp = null;
        }
    }
}
