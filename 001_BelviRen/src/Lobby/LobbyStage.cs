/*
 * Controls the lobby screen. Create builds the lobby node tree from the menu factory, resolves
 * configs, and wires buttons to popups, operations and the outward Race, Settings and Exchange
 * events, so it must run before Init, Update, Draw or any click. Three layers decide what is
 * updated, drawn and touched: one full-screen panel slot (_panel) with a FIFO queue behind it, a
 * list of stacked popups, and an optional fog node. Touches go to the topmost popup first, then to
 * the panel, then to the lobby itself, where an active onboarding step can filter them. The class
 * also schedules local push reminders, limits rewarded videos per session, and turns a held
 * previous scoreboard into weekly rewards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pulse;
using Pulse.Events;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Advertising;
using BelviRen.Challenge;
using BelviRen.Common;
using BelviRen.Common.IOS;
using BelviRen.Common.MVC;
using BelviRen.Common.Portable.Social.Analytics;
using BelviRen.Common.Sounds;
using BelviRen.Downloading.Icons;
using BelviRen.Lobby.Challenge;
using BelviRen.Lobby.Exchange;
using BelviRen.Lobby.LeaderBoard;
using BelviRen.Lobby.Shop;
using BelviRen.Lobby.WeeklyReward;
using BelviRen.Menu;
using BelviRen.Notifications;
using BelviRen.Play;
using BelviRen.Play.Configs;
using BelviRen.Play.Hud.Popups;
using BelviRen.Play.Rivals;
using BelviRen.Scheduler;
using BelviRen.Social;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.Network.Api.Common.Dto;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;
using BelviRen.Utils;
using Bootstrapper = BelviRen.Social.Bootstrapper;

namespace BelviRen.Lobby
{
    /// <summary>
    /// Passed as `this` to popups, the scoreboard and operations, which use it to show screens and
    /// fog on this stage.
    /// </summary>
    public class LobbyStage : IScreenShower, IFoggingScreen
    {
        private Node _node;
        private ButtonNode _race;
        /// <summary>
        /// The single full-screen screen shown now. While it is non-null it replaces the lobby
        /// node, top panel and onboarding in Update, Draw and touch routing.
        /// </summary>
        private Screen _panel;
        /// <summary>
        /// Overlay screens drawn above everything else. Only the last one added receives touches
        /// and the back key, and each removes and destroys itself on Close.
        /// </summary>
        private readonly List<Screen> _popups = new List<Screen>();
        /// <summary>
        /// Dimming node set by ShowFogging and cleared by HideFogging. It is updated and drawn
        /// after the panel or lobby but before popups.
        /// </summary>
        private Node _fogging;
        private TopPanel _top;
        private readonly ILoadingScreen _loadingScreen;
        private readonly IOperationExecutor _operationExexcutor;
        private readonly IScoreBoardHolder _scoreBoardHolder;
        private readonly ISocialConnector _socialConnector;
        private readonly IRateUsHandler _rateUsHandler;
        private readonly IAuthorizationHolder _authorizationHolder;
        private readonly IUserInfoHolder _userInfoHolder;
        private readonly ISilentCrashTracker _silentCrashTracker;
        private ButtonNode _shop;
        private ButtonNode _gameCenterBtn;
        private MenuNodesFactory _menuFactory;
        private Profile _profile;
        private ButtonNode _livesButton;
        private Scoreboard _scoreboard;
        private readonly INotificationsService _notificationService;
        private GameConfig _gameConfig;
        private ButtonNode _settings;
        private ButtonNode _spinBtn;
        private ButtonNode _dailyBonus;
        private ButtonNode _freeCoinsBtn;
        private readonly ToastsSystem _toastSystem;
        private ShopConfig _shopConfig;
        /// <summary>
        /// The last onboarding step id chosen. ShowInitialOnboarding, UpdateView and SetId write
        /// it.
        /// </summary>
        private int _id;
        private OnBoarding _onBoarding;
        /// <summary>
        /// Vehicle index handed to the shop the next time it opens, where -1 means none. Onboarding
        /// step 6 sets it, and it is reset to -1 after each shop creation.
        /// </summary>
        private int _currentVehicle = -1;
        /// <summary>
        /// Seconds counted down each frame while an onboarding step exists. The step is drawn only
        /// once this reaches zero or below, and step 3 sets it to 3.
        /// </summary>
        private float _onBoardingDelay;
        private Node _inviteStates;
        private readonly IUserAvatarProvider _userAvatarProvider;
        private readonly IScoreBoardSocialInfo _scoreBoardSocialInfo;
        private readonly IDownloadTaskCreator _downloadTaskCreator;
        private readonly ScrollIconDownloader _downloader;
        /// <summary>
        /// Onboarding ids requested while another step is showing. DestroyOnBoarding shows them one
        /// at a time in request order.
        /// </summary>
        private readonly Queue<int> _onBoardingQueue = new Queue<int>();
        private ButtonNode _challengeBtn;
        private readonly ChallengeSystem _challengeSystem;
        private readonly ConfigProvider _configProvider;
        private bool _scoreboardUnlocked;
        private readonly IAnalyticsService _analyticsService;
        private readonly AdvertisingManager _advertisingManager;
        private readonly ScheduledJobManager _scheduledJobManager;
        private LivesReplenishTimer _livesReplenishTimer;
        private LevelsConfig _levelsConfig;
        private Bootstrapper _bootstrapper;
        private MessageConfig _messageConfig;
        private TextRendererNode _days;
        private readonly IGiftService _giftService;

        /// <summary>
        /// Lives while the pending rewarded video was started from the free-life popup, otherwise
        /// None. OnAdvertisingCompleted uses it to choose between clearing the flag and granting
        /// coins.
        /// </summary>
        private Currency _videoRewardType;
        
        public LobbyStage(
ConfigProvider configProvider,
IGiftService giftService,
ScrollIconDownloader downloader,
IDownloadTaskCreator downloadTaskCreator,
IOperationExecutor operationExecutor,
IScoreBoardHolder scoreBoardHolder,
IAuthorizationHolder authorizationHolder,
ILoadingScreen loadingScreen,
IUserAvatarProvider userAvatarProvider,
IScoreBoardSocialInfo scoreBoardSocialInfo,
ISocialConnector socialConnector,
IRateUsHandler rateUsHandler,
IAnalyticsService analyticsService,
INotificationsService notificationService,
IUserInfoHolder userInfoHolder,
AdvertisingManager advertisingManager,
ScheduledJobManager scheduledJobManager,
MenuNodesFactory menuFactory,
ToastsSystem toastSystem,
ChallengeSystem challengeSystem,
TopPanel topPanel,
ISilentCrashTracker silentCrashTracker
            )
        {
            _menuFactory = menuFactory;
            _configProvider = configProvider;
            _giftService = giftService;
            _downloader = downloader;
            _downloadTaskCreator = downloadTaskCreator;
            _operationExexcutor = operationExecutor;
            _scoreBoardHolder = scoreBoardHolder;
            _authorizationHolder = authorizationHolder;
            _loadingScreen = loadingScreen;
            _userAvatarProvider = userAvatarProvider;
            _scoreBoardSocialInfo = scoreBoardSocialInfo;
            _socialConnector = socialConnector;
            _rateUsHandler = rateUsHandler;
            _analyticsService = analyticsService;
            _notificationService = notificationService;
            _userInfoHolder = userInfoHolder;
            _advertisingManager = advertisingManager;
            _scheduledJobManager = scheduledJobManager;
            _toastSystem = toastSystem;
            _challengeSystem = challengeSystem;
            _top = topPanel;
            _silentCrashTracker = silentCrashTracker;

            // Captured once here. Some methods read _userInfoHolder.Profile instead, so a profile
            // swapped later is seen by those calls but not through this field.
            _profile = _userInfoHolder.Profile;
        }

        /// <summary>
        /// Raised by the race button, the settings button and the lives button respectively. Each
        /// is raised only when it has subscribers.
        /// </summary>
        public event Action Race;
        public event Action Settings;
        public event Action Exchange;

        /// <summary>
        /// Lets the outside code that grants ad rewards see whether the current video pays out
        /// lives.
        /// </summary>
        public Currency VideoRewardType 
        {
            get
            {
                return _videoRewardType;
            }
        }

        /// <summary>
        /// Stores the bootstrapper for resolving the brag popup later, subscribes to authorization
        /// and profile changes, and then looks up every node and config the other methods use.
        /// </summary>
        public void Create(Bootstrapper bootstrapper)
        {
            _bootstrapper = bootstrapper;

            _authorizationHolder.AuthorizationChanged += OnAuthorizationChanged;
            _userInfoHolder.ProfileChanged += (obj) => OnProfileChanged();

            _messageConfig = _configProvider.Get<MessageConfig>(KnownConfigs.Message.GetDescription());
            _gameConfig = _configProvider.Get<GameConfig>(KnownConfigs.Config.GetDescription());
            _levelsConfig = _configProvider.Get<LevelsConfig>(KnownConfigs.Levels.GetDescription());
            _shopConfig = _configProvider.Get<ShopConfig>(KnownConfigs.Shop.GetDescription());

            _node = _menuFactory.CreateLobbyNode();
            _race = _node.FindById<ButtonNode>("raceBtn");

            // The lives area is looked up under the race button, so the lives button and the
            // replenish timer's nodes live inside the race button's subtree.
            var elements = _race.FindById("lives_area");

            _inviteStates = _node.FindById<Node>("inviteStates");

            var inviteButtons = _inviteStates.FindByType<ButtonNode>();
            // Every button under the invite states node opens the invite flow, whichever invite
            // state is showing.
            foreach (var item in inviteButtons)
            {
                 item.Clicked += OnConnect;
            }

            _livesButton = elements.FindById<ButtonNode>("livesBtn");
            var currenciesConfig = _configProvider.Get<CurrenciesConfig>(KnownConfigs.Currencies.GetDescription());
            _livesReplenishTimer = new LivesReplenishTimer();
            _livesReplenishTimer.Create(elements, _userInfoHolder, currenciesConfig);

            _shop = _node.FindById<ButtonNode>("shopBtn");
            _settings = _node.FindById<ButtonNode>("settingsBtn");

            _dailyBonus = _node.FindById<ButtonNode>("dailyBtn");
            _dailyBonus.Clicked += OnDailyBonusClicked;

            _freeCoinsBtn = _node.FindById<ButtonNode>("freeCoinsBtn");
            // The free-coins button is optional, and UpdateFreeCoinsBtn skips all its work when it
            // is absent. It is visible only when at least one advertising provider is configured,
            // and it starts in "dis" until UpdateFreeCoinsBtn picks a state.
            if (_freeCoinsBtn != null)
            {
                _freeCoinsBtn.Visible = _gameConfig.AdvertisingProviders.Length > 0;
                _freeCoinsBtn.StateMachine.SendEvent(new ParamEvent<string>("dis"));
                _freeCoinsBtn.Clicked += async () => await OnFreeCoinsClicked();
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
            _shop.Clicked += OnShop;
            _settings.Clicked += OnSettings;

            // The scoreboard receives this stage so it can show its own screens and popups here.
            _scoreboard = new Scoreboard(_userAvatarProvider, _downloadTaskCreator, _downloader, _giftService,_rateUsHandler);
            _scoreboard.Create(_node, _menuFactory,_gameConfig, _profile, _scoreBoardHolder, _userInfoHolder, _scoreBoardSocialInfo, _toastSystem, _challengeSystem, this, _analyticsService, _socialConnector, _messageConfig);
        }

        public void Init()
        {
            // The scoreboard is initialized first because UpdateInviteButtonState and UpdateView
            // both call into it.
            _scoreboard.Init();
            UpdateInviteButtonState();
            UpdateView();
            
            // Shows the invite-friends screen only in social mode with no panel open, and reports
            // true only when it did so.
            Func<IScheduledJob, bool> showFriendInfo = (job) =>
            {
                if(_userInfoHolder.IsSocialMode && _panel == null)
                {
                    _socialConnector.ShowInviteFriends(_loadingScreen, _menuFactory, _top, new ScreenShower(ShowPanel, ClosePanel) );
                    return true;
                }
                return false;
            };

            // Refreshes scoreboard bots on the configured schedule and always reports true.
            var botsUpdateJob = new SimpleScheduledJob(_gameConfig.BotsUpdateSchedule, "BotsUpdateJob", (job) =>
            {
                _scoreboard.UpdateBots();
                return true;
            });

            _scheduledJobManager.Register(botsUpdateJob);

            var showInviteFriendsJob = new SimpleScheduledJob(_gameConfig.ShowInviteFriendsSchedule, "ShowInviteFriendsJob", showFriendInfo);
            _scheduledJobManager.Register(showInviteFriendsJob);

            _scheduledJobManager.Load();

            UpdateFreeCoinsBtn();

            // Passing false keeps an already scheduled future reminder at its original time
            // instead of pushing it out to 14 days.
            UpgradeYourCarNotification(false);
            AreYouReadyPush();

            UpdateResetScoreBoardNotification();
        }

        public void ShowInitialOnboarding()
        {
            // First-time players get onboarding step 0, and the lives button stays untouchable
            // until the tutorial is seen.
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
        /// Offers the free-coins popup at most once per 24 hours. delay.Days counts whole days, so
        /// a popup last shown 23 hours ago gives 0 and nothing appears. A video must also be
        /// playable this session.
        /// </summary>
        public async Task TryShowFreeCoinsPopup()
        {
            UpdateFreeCoinsBtn();

            DateTime now = DateTime.UtcNow;
            var delay = now - _profile.LastShowFreeCoinsPopupTime;
            var canShowRewardedVideo = _profile.RewardedVideoCounter < _gameConfig.MaxRewardedVideoPerSession 
                && _advertisingManager.IsAdAvailable();

            if (delay.Days >= 1 && canShowRewardedVideo)
            {
                FreeCoinsPopup popup = new FreeCoinsPopup(this, _menuFactory);
                var showPopup = await popup.Show();
                // The show time is saved whether or not the player accepts. When the player
                // accepts, the ad plays with the current reward type, so a None type completes as
                // a coin reward.
                _profile.LastShowFreeCoinsPopupTime = now;
                _userInfoHolder.SaveProfile();

                if (showPopup)
                {
                    await OnFreeCoinsClicked();
                }
            }
        }

        /// <summary>
        /// Returns whether the popup was eligible, not whether the player accepted. Eligibility
        /// needs a session video left, zero lives, the rewarded-video feature unlocked at this
        /// level, and an available ad.
        /// </summary>
        public async Task<bool> TryShowFreeLiveForVideoPopup()
        {
            UpdateFreeCoinsBtn();
            var canShowRewardedVideo = _userInfoHolder.Profile.RewardedVideoCounter < _gameConfig.MaxRewardedVideoPerSession
                && _userInfoHolder.Profile.Lives == 0
                && _levelsConfig.IsFeatureUnlocked(LevelsConfig.Feature.RewardedVideosAvailableFromLevel, _profile.Level)
                && _advertisingManager.IsAdAvailable();
            if (canShowRewardedVideo)
            {
                FreeLiveForVideo popup = new FreeLiveForVideo(this, _menuFactory);
                var showPopup = await popup.Show();
                if(showPopup)
                {
                    // Set before the ad starts so that OnAdvertisingCompleted skips the coin grant
                    // for this video.
                    _videoRewardType = Currency.Lives;
                    await OnFreeCoinsClicked();
                }
            }
            return canShowRewardedVideo;
        }

        /// <summary>
        /// Clears every scheduled "are you ready" push and then schedules six fresh ones. Each
        /// cancellation is logged only for a push still due in the future.
        /// </summary>
        private void AreYouReadyPush()
        {
            var title = _messageConfig.AreYouReadyPush.Title;
            var text = _messageConfig.AreYouReadyPush.Message;

            DateTime utcNow = DateTime.UtcNow;
            string timerPushTag = ClientEventsSender.GenerateEventToken();
            INotificationMessage push;
            // Keeps cancelling until CancelLocalPush returns null, so every matching push is
            // removed and not just the first one.
            do
            {
                push = _notificationService.CancelLocalPush(title, text, string.Empty);
                if (push != null && push.When > utcNow)
                {
                    _analyticsService.TrackEvent(new PushCancellationEvent(push.Id, text));
                }
            }
            while (push != null);

            // For i = 1..3, one push fires at 7, 14 and 21 days and another at i months plus 21
            // days. For i = 1 that is one month and 21 days from now.
            for (int i = 1; i <= 3; i++)
            {
                var nextPush = utcNow.AddDays(7 * i);
                var nextCampain = utcNow.AddMonths(i).AddDays(21);

                // Each push gets its own token, while all six analytics events share timerPushTag.
                // The tick difference equals the day offset added above.
                _notificationService.SendLocalPush(title, text, string.Empty, TimeSpan.FromTicks(nextPush.Ticks - utcNow.Ticks), ClientEventsSender.GenerateEventToken());
                _analyticsService.TrackEvent(new PushSentEvent(timerPushTag, TimeSpan.FromTicks(nextPush.Ticks - utcNow.Ticks).TotalSeconds, text));

                _notificationService.SendLocalPush(title, text, string.Empty, TimeSpan.FromTicks(nextCampain.Ticks - utcNow.Ticks), ClientEventsSender.GenerateEventToken());
                _analyticsService.TrackEvent(new PushSentEvent(timerPushTag, TimeSpan.FromTicks(nextCampain.Ticks - utcNow.Ticks).TotalSeconds, text));
            }
        }

        /// <summary>
        /// Cancels one matching reminder and reschedules it 14 days from now. When force is false
        /// and the cancelled reminder was still due, it is put back at its original time instead,
        /// so only OnShop (force true) restarts the countdown.
        /// </summary>
        private void UpgradeYourCarNotification(bool force)
        {
            var title = _messageConfig.UpgradeYourCarNotification.Title;
            var text = _messageConfig.UpgradeYourCarNotification.Message;

            var timerPushTag = ClientEventsSender.GenerateEventToken();

            var push = _notificationService.CancelLocalPush(title, text, string.Empty);

            DateTime now = DateTime.UtcNow;
            DateTime whenToSend = now.AddDays(14);

            if (push != null && push.When >= now && !force)
            {
                whenToSend = push.When;
            }

            _notificationService.SendLocalPush(title, text, string.Empty, TimeSpan.FromTicks(whenToSend.Ticks - now.Ticks), timerPushTag);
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
        /// Refreshes button states from level unlocks and profile data. "up2" marks something
        /// waiting (free spins, a completed challenge, an uncollected daily prize), "up" is plain,
        /// and "dis" is locked.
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
            
            var profile = _userInfoHolder.Profile;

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
                var completed = _challengeSystem.IsChallengeCompleted;
                // The first completed challenge triggers onboarding step 5 once. The seen flag is
                // set on the profile here but not saved by this method.
                if (completed && !_profile.ChallengeTutorialSeen)
                {
                    _id = 5;
                    ShowOnBoarding(_id);
                    _profile.ChallengeTutorialSeen = true;
                }

                _challengeBtn.StateMachine.SendEvent(new ParamEvent<string>(completed ?  "up2" : "up"));
            }
            else
            {
                _challengeBtn.StateMachine.SendEvent(new ParamEvent<string>("dis"));
            }

            if (_levelsConfig.IsFeatureUnlocked(LevelsConfig.Feature.Daily, profile.Level))
            {
                var needCollect = _userInfoHolder.Profile.DailyPrize.NeedCollect;
                _dailyBonus.StateMachine.SendEvent(new ParamEvent<string>(needCollect ? "up2" : "up"));
            }
            else
            {
                _dailyBonus.StateMachine.SendEvent(new ParamEvent<string>("dis"));
            }

            // Touchability is forced back on after the branches above. Buttons in "dis" still get
            // clicks, and their handlers show the unlock popup instead of the feature.
            _dailyBonus.IsTouchable = true;
            _challengeBtn.IsTouchable = true;
            _spinBtn.IsTouchable = true;

            _scoreboardUnlocked = _levelsConfig.IsFeatureUnlocked(LevelsConfig.Feature.Scoreboard, profile.Level);

            // The second argument is false here. ShowOnBoarding step 3 passes true.
            _scoreboard.SetUnlocked(_scoreboardUnlocked, false);
        }

        /// <summary>
        /// A lives video only clears its flag here, while any other video grants the configured
        /// coin reward with a toast. Either way it counts against the per-session limit.
        /// </summary>
        public void OnAdvertisingCompleted()
        {
            if (_videoRewardType == Currency.Lives)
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
        /// A closed ad always clears the reward type, so the next video defaults to coins.
        /// </summary>
        public void OnAdvertisingClosed()
        {
            _videoRewardType = Currency.None;
            UpdateFreeCoinsBtn();
        }

        /// <summary>
        /// Runs only when the button exists and rewarded videos are unlocked at the player's level.
        /// The profile is saved on every such call.
        /// </summary>
        private void UpdateFreeCoinsBtn()
        {
            if (_freeCoinsBtn != null && _levelsConfig.IsFeatureUnlocked(LevelsConfig.Feature.RewardedVideosAvailableFromLevel, _profile.Level))
            {
                DateTime now = DateTime.UtcNow;
                var delay = now - _profile.LastRewardedVideoShown;

                // A session ends at MaxRewardedVideoPerSession videos, and a new one opens once
                // RewardedVideoSessionDelay minutes have passed since LastRewardedVideoShown. For
                // example, with a max of 3, a delay of 60 and a counter of 3, the button stays
                // "dis" 45 minutes after the mark. At 61 minutes the counter resets to 0 and the
                // mark moves to now.
                if (_profile.RewardedVideoCounter >= _gameConfig.MaxRewardedVideoPerSession)
                {
                    if (delay.TotalMinutes >= _gameConfig.RewardedVideoSessionDelay)
                    {
                        var state = (_advertisingManager.IsAdAvailable()) ? "up2" : "dis";
                        _freeCoinsBtn.StateMachine.SendEvent(new ParamEvent<string>(state));
                        _profile.RewardedVideoCounter = 0;
                        // This is the only place the timestamp is set in this code, so it marks
                        // the start of a session rather than the last video shown.
                        _profile.LastRewardedVideoShown = now;
                    }
                    else
                    {
                        _freeCoinsBtn.StateMachine.SendEvent(new ParamEvent<string>("dis"));
                    }
                }
                else
                {
                    var state = (_advertisingManager.IsAdAvailable()) ? "up2" : "dis";
                    _freeCoinsBtn.StateMachine.SendEvent(new ParamEvent<string>(state));
                }
                _userInfoHolder.SaveProfile();
            }
        }

        /// <summary>
        /// When no ad can play, the counter is forced to the session maximum so the button stays
        /// disabled until the session delay passes. The pending reward type is cleared and an
        /// explanatory popup is awaited.
        /// </summary>
        private async Task OnFreeCoinsClicked()
        {
            SoundsCommon.PlayButtonClick();

            if (!_advertisingManager.PlayAd())
            {
                _profile.RewardedVideoCounter = _gameConfig.MaxRewardedVideoPerSession;
                _videoRewardType = Currency.None;
                
                var popup = new NoRewardVideosPopup(this, _menuFactory);

                await popup.Show();
            }

            UpdateFreeCoinsBtn();
        }

        private async void OnChallengeClicked()
        {
            SoundsCommon.PlayButtonClick();
            // A locked button shows the unlock popup with the level that unlocks the challenge
            // feature. Otherwise a challenge screen is built and shown as a panel, or queued if a
            // panel is already open.
            if (_challengeBtn.GetActiveState() == "dis")
            {
                var level = _levelsConfig.GetUnlockLevel(LevelsConfig.Feature.Challenge);
                UnlockPopup popup = new UnlockPopup(this, _menuFactory);
                await popup.Show(LevelsConfig.Feature.Challenge, level);
                return;
            }

            ChallengeScreen popupStage = new ChallengeScreen();
            popupStage.Create(_menuFactory, _userInfoHolder, _top, _challengeSystem, _toastSystem, _analyticsService);
            popupStage.Close += OnChallengeScreenClose;
            ShowPanel(popupStage);
        }

        /// <summary>
        /// The view is refreshed before closing so the challenge button reflects any completion.
        /// The challenge data and profile are then saved.
        /// </summary>
        private void OnChallengeScreenClose()
        {
            UpdateView();
            ClosePanel();
            _challengeSystem.Save();
            _userInfoHolder.SaveProfile();
        }

        private void DropSettings()
        {
        }

        private async void GameCenterClicked()
        {
                SoundsCommon.PlayButtonClick();
                await _operationExexcutor.StartOperation<ShowGameCenterOperation>();
        }

        /// <summary>
        /// A locked button shows the unlock popup for the daily feature. Nothing follows the final
        /// await, so ConfigureAwait(false) cannot move later code off the game thread.
        /// </summary>
        private async void OnDailyBonusClicked()
        {
            SoundsCommon.PlayButtonClick();

            if (_dailyBonus.GetActiveState() == "dis")
            {
                var level = _levelsConfig.GetUnlockLevel(LevelsConfig.Feature.Daily);
                UnlockPopup popup = new UnlockPopup(this, _menuFactory);
                await popup.Show(LevelsConfig.Feature.Daily, level);
                return;
            }

            await _operationExexcutor.StartOperation<ShowDailyPrizeOperation>(this, _top).ConfigureAwait(false);
        }

        /// <summary>
        /// A locked button shows the unlock popup for Spin2Win. Otherwise this stage is passed
        /// twice to the spin operation, together with the top panel.
        /// </summary>
        private async void OnSpinBtnClicked()
        {
            SoundsCommon.PlayButtonClick();
            if (_spinBtn.GetActiveState() == "dis")
            {
                var level = _levelsConfig.GetUnlockLevel(LevelsConfig.Feature.Spin2Win);
                UnlockPopup popup = new UnlockPopup(this, _menuFactory);
                await popup.Show(LevelsConfig.Feature.Spin2Win, level);
                return;
            }

            await _operationExexcutor.StartOperation<ShownSpinToWinOperation>(this, this, _top).ConfigureAwait(false);
        }

        private void OnAuthorizationChanged()
        {
            UpdateInviteButtonState();
        }

        /// <summary>
        /// A guest with no SocialId sees the "inviteFB" state with the configured reward text.
        /// Everyone else sees "invite". The scoreboard's mode follows the same test.
        /// </summary>
        private void UpdateInviteButtonState()
        {
            if(!_userInfoHolder.IsSocialMode && _userInfoHolder.SocialId == null)
			{
                _inviteStates.StateMachine.SendEvent(new ParamEvent<string>("inviteFB"));
                var reward = _inviteStates.FindById<TextRendererNode>("diamonds_fb");
                reward.EditedLine.Text = _gameConfig.FacebookReward.ToCommaSeparatedString();
                _scoreboard.SetFbMode(false);
            }
            else
            {
                _inviteStates.StateMachine.SendEvent(new ParamEvent<string>("invite"));
                _scoreboard.SetFbMode(true);
            }
        }

        private async void OnProfileChanged()
        {
            // Switches to the game thread before touching nodes, because the handler itself runs
            // on whatever thread raised ProfileChanged.
            await _node.Game.Platform.GameThreadEnvironment;
            UpdateInviteButtonState();
        }

        /// <summary>
        /// The view is refreshed after the invite flow finishes, since connecting can change the
        /// profile.
        /// </summary>
        private async void OnConnect()
        {
            SoundsCommon.PlayButtonClick();
            await _socialConnector.ShowInviteFriends(_loadingScreen, _menuFactory, _top, new ScreenShower(ShowPanel, ClosePanel) );
            UpdateView();
        }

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
        /// Shows the loading screen and restarts the upgrade reminder, then builds the shop off the
        /// game thread with Task.Run. The shop receives the pending vehicle index, which is reset
        /// to -1 once used.
        /// </summary>
        public void OnShop()
        {
            SoundsCommon.PlayButtonClick();

            _shop.StateMachine.SendEvent(new ParamEvent<string>("up"));
            _loadingScreen.ShowLoadingScreen();

            UpgradeYourCarNotification(true);

            Task.Run(() =>
            {
                ShopScreen popup = new ShopScreen();
                popup.Create(_menuFactory, _userInfoHolder, _shopConfig, _top, _analyticsService, _currentVehicle);
                popup.Close += OnCloseShop;
                popup.UpdateProfile += OnUpdateShop;
                _currentVehicle = -1;
                return popup;
            }
            ).ContinueWith(async task =>
            {
                // Returns to the game thread before showing the panel. The panel is shown only if
                // creation succeeded, and the loading screen is hidden in every case.
                await _node.Game.Platform.GameThreadEnvironment;
                if (task.Status == TaskStatus.RanToCompletion)
                {
                    ShowPanel(task.Result);
                }
                _loadingScreen.HideLoadingScreen();
            });
        }

        /// <summary>
        /// The scoreboard model is refreshed after the shop closes, since purchases may have
        /// changed the profile.
        /// </summary>
        private void OnCloseShop()
        {
            ClosePanel();            
            _scoreboard.UpdateModel();
        }

        private void OnUpdateShop()
        {
            _userInfoHolder.SaveProfile();
        }

        private void OnRace()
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
        /// Rounds the remaining time up to whole days, computed from the model's own clock values.
        /// For example, 2 days 3 hours gives 3, and any time already past the reset gives 0 or
        /// less.
        /// </summary>
        private int GetDaysLeft(ScoreBoardModel previousScoreboard)
        {
            var nowTiks = previousScoreboard.CurrentTime.Ticks;
            var resetTimeTiks = previousScoreboard.NextResetTime.Ticks;

            return (int)Math.Ceiling((TimeSpan.FromTicks(resetTimeTiks) - TimeSpan.FromTicks(nowTiks)).TotalDays);
        }

        /// <summary>
        /// Runs every frame. The fog, popups, authorization holder and lives timer always update,
        /// while the lobby, top panel and onboarding update only when no panel is open.
        /// </summary>
        public void Update(GameTime time)
        {
            int daysLeft = 0;
            ScoreBoardModel previousScoreboard = _scoreBoardHolder.GetPreviousScoreBoard();
            if (previousScoreboard != null)
            {
                daysLeft = GetDaysLeft(previousScoreboard);
            }

            if (_days != null)
            {
                // The days label appears only while a previous scoreboard is held. It shows 0
                // otherwise.
                _days.Visible = previousScoreboard != null;
                
                _days.EditedLine.Text = daysLeft.ToString();
            }

            // A queued panel is shown only once the slot is empty, so it appears on the frame
            // after the previous panel closes.
            if (_panelQueue.Count > 0 && _panel == null)
            {
                ShowPanel(_panelQueue.Dequeue());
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

            for (int i = 0; i < _popups.Count; i++)
            {
                var popup = _popups[i];
                popup.Update(time);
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
                    // The delay is counted down only while no panel is open, so a panel pauses the
                    // wait before onboarding is drawn.
                    _onBoardingDelay -= (float)time.ElapsedTime.TotalSeconds;
                    _onBoarding.Update(time);
                }

                // The weekly reward runs once, because ShowWeeklyRewarPopup clears the previous
                // scoreboard before its first await. On success it also fills the panel slot.
                if (previousScoreboard != null && previousScoreboard.ScoreBoard != null)
                {
                    ShowWeeklyRewarPopup(previousScoreboard.ScoreBoard.Friends ?? new List<BasicUser>());
                }
            }
        }

        /// <summary>
        /// Draws back to front: the panel or else the lobby, top panel and delayed onboarding, then
        /// the fog, then every popup on top.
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

            for (int i = 0; i < _popups.Count; i++)
            {
                var popup = _popups[i];
                popup.Draw(time, batcher);
            }
        }

        /// <summary>
        /// Routes a touch to exactly one layer. That is the topmost popup, else the panel, else the
        /// lobby with onboarding filtering.
        /// </summary>
        public void SendEvent(AbstractTouchEvent e)
        {
            if (_popups.Count > 0)
            {
                var popup = _popups[_popups.Count - 1];
                popup.SendEvent(e);
            }
            else if (_panel != null)
            {
                _panel.SendEvent(e);
            }
            else
            {
                var longTouch = e as LongTouchEvent;
                if (longTouch != null)
                {
                    var point = new Point(longTouch.Touch.Location.X, longTouch.Touch.Location.Y);
                    var targetArea = new Rectangle((int)_days.TransformModel.WorldPosition.X, (int)_days.TransformModel.WorldPosition.Y, 300, 50);
                    if (targetArea.Contains(point))
                    {
                        DropSettings();
                    }
                }

                if (_onBoarding != null)
                {
                    // FilterEvent returning true blocks the touch from the lobby. For an UpEvent,
                    // the decision is remade from its UpTouch.
                    var propagate = !_onBoarding.FilterEvent(e.Touch);
                    var upEvent = e as UpEvent;
                    if (upEvent != null)
                    {
                        propagate = !_onBoarding.FilterEvent(upEvent.UpTouch);

                        ButtonNode button = null;
                        // Maps each onboarding step to the button it points at. Steps without a
                        // case have no target and never end here.
                        switch (_onBoarding.Id)
                        {
                            case 0:
                                button = _race;
                                break;
                            case 1:
                                button = _shop;
                                break;
                            case 3:
                                button = _race;
                                break;
                            case 4:
                                button = _dailyBonus;
                                break;
                            case 5:
                                button = _challengeBtn;
                                break;
                            case 6:
                                button = _shop;
                                break;
                            case 7:
                                button = _scoreboard.ReturnTargetButton();
                                break;
                        }

                        if (button != null)
                        {
                            // Both the UpTouch and Touch locations are converted to button-local
                            // coordinates. The step ends only when both fall inside the button's
                            // touchable area, and the event still reaches the lobby if it is not
                            // filtered.
                            var downpoint = new Vector2D(upEvent.UpTouch.Location.X, upEvent.UpTouch.Location.Y) - button.TransformModel.WorldPosition;
                            var uppoint = new Vector2D(upEvent.Touch.Location.X, upEvent.Touch.Location.Y) - button.TransformModel.WorldPosition;
                            var isdowninToucharea = button.TouchableArea.Contains(new Point((int)downpoint.X, (int)downpoint.Y));
                            var isupinToucharea = button.TouchableArea.Contains(new Point((int)uppoint.X, (int)uppoint.Y));
                            if (isdowninToucharea && isupinToucharea)
                            {
                                DestroyOnBoarding();
                            }
                        }
                    }

                    if (propagate)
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
        }

        public OnBoarding Onboarding {
            get
            {
                return _onBoarding;
            }
        }

        /// <summary>
        /// Ends the current step, immediately starts the next queued one, and unblocks the
        /// scoreboard that step 7 blocks.
        /// </summary>
        public void DestroyOnBoarding()
        {
            if (_onBoarding != null)
            {
                _onBoarding.Destroy();
                _onBoarding = null;

                if (_onBoardingQueue.Count > 0)
                {
                    var id = _onBoardingQueue.Dequeue();
                    ShowOnBoarding(id);
                }
                
                _scoreboard.UnblockScoreboard();
            }
        }

        /// <summary>
        /// Panels requested while another panel is open wait here in FIFO order until Update finds
        /// the slot empty.
        /// </summary>
        readonly Queue<Screen> _panelQueue = new Queue<Screen>();

        private void ShowPanel(Screen panel)
        {
            if (_panel != null)
            {
                _panelQueue.Enqueue(panel);
                return;
            }
            _panel = panel;
        }

        public void SetId(int id)
        {
            _id = id;
        }

        /// <summary>
        /// Expects an open panel. With _panel null, the Destroy call throws NullReferenceException.
        /// </summary>
        private void ClosePanel()
        {
            _panel.Destroy();
            _panel = null;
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
        /// Builds the weekly reward table from the scoreboard's reward models. When there are none,
        /// it just clears the held scoreboard and starts collection without awaiting it.
        /// </summary>
        private async void ShowWeeklyRewarPopup(List<BasicUser> friends)
        {           
            IList<LeaderBoardModel> rewards = _scoreboard.GetRewards();
            
            var bragModels = new List<LeaderBoardModel>();
            if (rewards.Count == 0)
			{
                _scoreBoardHolder.SetPreviousScoreBoard(null);
                _operationExexcutor.StartOperation<CollectScoreBoardOperation>();
                return;
            }

            // The table length N sets how many places are paid. The default table pays 10, 5 and 1
            // for places one to three.
            int[] rewardsSettings = _gameConfig.ScoreboardRewards ?? new[] { 10, 5, 1 };
            var hasRewardsCount = rewardsSettings.Length;

            var bots = rewards.Where(b => b.IsBot).ToList();

            // Friends found in the reward list take their score from the friend data and join the
            // bots. Friends the player's high score beats are queued for bragging.
            for (int i = 0; i < friends.Count; i++)
            {
                var friend = friends[i];
                var model = rewards.FirstOrDefault(m => m.UserId == friend.UserId);
                if (model != null)
                {
                    model.Score = (int)friend.Score.Value;
                    bots.Add(model);

                    if(_profile.HighScore > model.Score)
                    {
                        bragModels.Add(model);
                    }
                }

            }

            // The board is cut to the top N, and the player is added if missing. After re-sorting,
            // the last entry is dropped when the board exceeds N and that entry is not the player.
            // Example with N = 3: scores 900, 700, 600 (friend) and 500 become 900, 700, 600.
            // Adding the player at 650 gives 900, 700, 650, 600, and the 600 is dropped. The
            // player then takes place three and a reward of 1.
            bots = bots.OrderByDescending(t => t.Score).ToList();
            if (bots.Count > hasRewardsCount)
            {
                bots = bots.GetRange(0, hasRewardsCount);
            }

            var playerInBotsBoard = bots.FirstOrDefault(m => m.IsPlayer);

            var player = playerInBotsBoard ?? rewards.FirstOrDefault(m => m.IsPlayer);
            if (playerInBotsBoard == null)
            {
                bots.Add(player);
            }

            bots = bots.OrderByDescending(t => t.Score).ToList();
            if (bots.Count > hasRewardsCount && bots.Last().SocialId != player.SocialId)
            {
                bots.RemoveAt(bots.Count - 1);
            }

            // Places are paid by index. A player kept at index N or beyond, which happens when the
            // player is the lowest, gets no assignment here.
            for (int i = 0; i < bots.Count; i++)
            {
                if (i < hasRewardsCount)
                {
                    bots[i].Reward = rewardsSettings[i];
                }
            }

            if (player.Reward > 0)
            {
                var eventToken = ClientEventsSender.GenerateEventToken();

                _analyticsService.TrackEvent(new BonusEvent(_userInfoHolder, eventToken, BonusEvent.Category.Leaderboard, BonusEvent.Type.Gems.ToString(), player.Reward, 0, label: bots.IndexOf(player).ToString() /* index is rating place*/));
            }

            // Repeats the same reward assignment and adds any beaten non-bot, non-player entry not
            // already in the brag list.
            for (int i = 0; i < bots.Count; i++)
            {
                if (i < rewardsSettings.Length)
                {
                    bots[i].Reward = rewardsSettings[i];
                }

                if (_profile.HighScore > bots[i].Score && !bots[i].IsBot && !bots[i].IsPlayer && !bragModels.Contains(bots[i]))
                {
                    bragModels.Add(bots[i]);
                }
            }

            var popup = new WeeklyRewardPopup(_userAvatarProvider, _downloadTaskCreator, _downloader);
            popup.Create(_menuFactory, _top, bots);
            popup.Close += () => { OnCloseWeeklyReward(bragModels); };
            ShowPanel(popup);

            _scoreboard.Reset();

            // Gems are added even when the reward is 0. The toast appears only for a positive
            // reward.
            _profile.AddGems(player.Reward, true);

            if(player.Reward > 0)
            {
                _toastSystem.ShowWeeklyReward(player.Reward);
            }

            // A rival tutorial (step 7) is ended because the scoreboard is reset, and it is marked
            // unshown again.
            if (_onBoarding != null && _onBoarding.Id == 7)
            {
                DestroyOnBoarding();
                _userInfoHolder.Profile.RivalTutorialShown = false;
            }
            // Must run before the previous scoreboard is cleared, since it reads that scoreboard's
            // reset time.
            UpdateResetScoreBoardNotification();

            _scoreBoardHolder.SetPreviousScoreBoard(null);

            _userInfoHolder.SaveProfile();

            // The server operations run in sequence: collect, then a profile sync that pushes
            // empty rewards, then a scoreboard refresh.
            await _operationExexcutor.StartOperation<CollectScoreBoardOperation>();
            await _operationExexcutor.InitOperation<SyncUserProfileOperation>().SetPushEmptyRewards().Execute();
            await _operationExexcutor.StartOperation<UpdateScoreBoardOperation>();

        }

        /// <summary>
        /// Schedules the scoreboard-reset push for the held previous scoreboard, timed by that
        /// model's NextResetTime minus its CurrentTime rather than the device clock.
        /// </summary>
        private void UpdateResetScoreBoardNotification()
        {
            var previousScoreboard = _scoreBoardHolder.GetPreviousScoreBoard();
            if (previousScoreboard != null)
            {
                var resetTime = previousScoreboard.NextResetTime;
                DateTime currentTime = previousScoreboard.CurrentTime;
                var timeToNextReward = TimeSpan.FromTicks(resetTime.Ticks) - TimeSpan.FromTicks(currentTime.Ticks);

                var messageConfig = _configProvider.Get<MessageConfig>(KnownConfigs.Message.GetDescription());

                var title = messageConfig.ScoreboardPush.Title;
                var text = messageConfig.ScoreboardPush.Message;

                var push = _notificationService.CancelLocalPush(title, text, string.Empty);

                if (push != null && push.When > currentTime)
                {
                    _analyticsService.TrackEvent(new PushCancellationEvent(push.Id, text));
                }

                // Parsed as (push && still due) || no push. The reminder is rescheduled when none
                // existed or the cancelled one was still pending, and nothing is sent when the
                // cancelled one had already passed.
                if (push != null && push.When > currentTime || push == null)
                {
                    string timerPushTag = ClientEventsSender.GenerateEventToken();

                    _notificationService.SendLocalPush(title, text, string.Empty, timeToNextReward, timerPushTag);
                    _analyticsService.TrackEvent(new PushSentEvent(timerPushTag, timeToNextReward.TotalSeconds, text));
                }
            }
        }

        /// <summary>
        /// Closes the reward panel and then offers a brag popup for the beaten rivals. Any
        /// exception while resolving or building it is discarded, and no brag panel appears.
        /// </summary>
        private void OnCloseWeeklyReward(List<LeaderBoardModel> bragModels)
        {
            ClosePanel();
            if (bragModels != null && bragModels.Count > 0)
            {
                try
                {
                    BragPopup popup = _bootstrapper.Resolve<BragPopup>();
                    var rivalsToBrag = new GameRival[bragModels.Count];
                    for (int i = 0; i < bragModels.Count; i++)
                    {
                        rivalsToBrag[i] = new GameRival(bragModels[i]);
                    }

                    popup.Create(_menuFactory, _top, rivalsToBrag, _messageConfig);
                    popup.Close += ClosePanel;
                    ShowPanel(popup);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Returns an empty list when Create has not built the scoreboard yet.
        /// </summary>
        public IList<LeaderBoardModel> GetRewards()
        {
            if (_scoreboard == null)
            {
                return new List<LeaderBoardModel>();
            }
            return _scoreboard.GetRewards();
        }

        /// <summary>
        /// Only one step shows at a time, and later requests wait in the queue. Step 7 blocks and
        /// scrolls the scoreboard, and step 3 animates the race button, unlocks the scoreboard and
        /// waits 3 seconds before drawing. Step 6 animates the shop and picks the first vehicle
        /// whose level equals the player's, and steps 0 and 1 animate race and shop.
        /// </summary>
        public void ShowOnBoarding(int id)
        {
            if (_onBoarding != null)
            {
                _onBoardingQueue.Enqueue(id);
                return;
            }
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
                _onBoardingDelay = 3;
            }
            else if (id == 6)
            {
                _shop.StateMachine.SendEvent(new ParamEvent<string>("anim"));
                for (int i = 0; i < _shopConfig.Vehicles.Length; i++)
                {
                    var vehicle = _shopConfig.Vehicles[i];
                    if (vehicle.Level == _userInfoHolder.Profile.Level)
                    {
                        _currentVehicle = i;
                        return;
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

        /// <summary>
        /// The popup's own Close handler destroys it and removes it from the stack, so a caller
        /// never removes it.
        /// </summary>
        private void ShowPopup(Screen popup)
        {
            _popups.Add(popup);
            popup.Close += () =>
                {
                    popup.Destroy();
                    _popups.Remove(popup);
                };
        }

        public void Show(Screen screen)
        {
            ShowPopup(screen);
        }

        /// <summary>
        /// Refreshes the lobby view.
        /// </summary>
        public void Hilde()
        {
            UpdateView();
        }

        public void ShowFogging()
        {
            // Fetches a fog node from the factory on every call. HideFogging only drops the
            // reference.
            _fogging = _menuFactory.GetFoggingNode();
        }

        public void HideFogging()
        {
            _fogging = null;
        }

        /// <summary>
        /// The open panel gets the back key first, then the topmost popup. Fog is cleared only when
        /// a popup consumed the key, and false lets the caller handle it.
        /// </summary>
        public bool HandleBackKey()
        {
            if (_panel != null)
            {
                if (_panel.HandleBackKey())
                {
                    return true;
                }
            }

            if (_popups.Count > 0)
            {
                var popup = _popups[_popups.Count - 1];
                if (popup.HandleBackKey())
                {
                    HideFogging();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// These three delegate to the lives replenish timer, which Create builds, so they need
        /// Create to have run first.
        /// </summary>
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
    }
}
