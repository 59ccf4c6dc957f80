/*
 * Runs the whole game loop. The constructor fixes a 2D logical coordinate space and sets up touch
 * translation. Run shows the login screen while Load resolves services from the bootstrapper on a
 * worker thread, subscribes to profile, advertising and notification events, and builds the lobby.
 * After that, each update, render and touch event is routed to one base layer chosen by priority
 * among popups, exchange, generic screen, intro video, play stage and lobby, with toast, fogging
 * and loading overlays handled alongside. The nullable screen fields are the shared state: a
 * non-null field means that layer is active, and clearing it hands control to the next one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Content;
using MetroLog;
using Pulse;
using Pulse.Components;
using Pulse.Content;
using Pulse.Events;
using Pulse.Graphics;
using Pulse.Graphics.Batching;
using Pulse.Graphics.Effects;
using Pulse.Graphics.States;
using Pulse.Input;
using Pulse.Particles;
using Pulse.Physics;
using Pulse.Platform;
using Pulse.Scene;
using Pulse.Scene.Input;
using BelviRen.Common;
using BelviRen.ContentProvider;
using BelviRen.Lobby;
using BelviRen.Lobby.Exchange;
using BelviRen.Lobby.Shop;
using BelviRen.Menu;
using BelviRen.Network;
using BelviRen.Payments;
using BelviRen.Play;
using BelviRen.Play.Controller;
using BelviRen.Play.Configs;
using BelviRen.Play.Obstacles;
using BelviRen.Play.Rewards;
using BelviRen.Play.Rivals;
using BelviRen.Settings;
using BelviRen.Social;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;
using BelviRen.Tutorial;
using BelviRen.Tutorial.Steps;
using BelviRen.Utils;
using BelviRen.Common.Portable.Social.Analytics;
using BelviRen.Advertising;
using BelviRen.Notifications;
using System.IO;
using BelviRen.Scheduler;
using BelviRen.Common.Portable;
using BelviRen.Challenge;

namespace BelviRen
{
    /// <summary>
    /// Besides driving frames, the class acts as the controller handed to PlayStage.Create (passed
    /// twice as this). Through its interfaces, a race can restart or quit, toggle loading and
    /// fogging overlays, and show screens with Show and Hilde.
    /// </summary>
    public class BelviRenGame : Game, IStageController, ILoadingScreen, IScreenShower, IFoggingScreen
    {
        private static readonly ILogger Log = LogManagerFactory.DefaultLogManager.GetLogger("BelviRenGame");

        /// <summary>
        /// CreateGameContent draws the level with Random.Next(0, LevelsCount), so levels run from 0
        /// to 4.
        /// </summary>
        public static readonly int LevelsCount = 5;

        private readonly Bootstrapper _bootstrapper;

        /// <summary>
        /// Popups act as a stack. Only the last one added receives touch and back-key input, but
        /// all of them are updated and drawn in insertion order while any exist.
        /// </summary>
        private readonly ThreadSafeList<Screen> _popups = new ThreadSafeList<Screen>();

        /// <summary>
        /// Parks the loading overlay and its message state while Show displays a screen over it, so
        /// Hilde can restore both.
        /// </summary>
        private readonly LoadingContext _loadingContext = new LoadingContext();
        private FpsMeterComponent _fps;
        private PlayStage _playStage;
        private MenuNodesFactory _menuNodesFactory;
        private ResourceProvider _resourceProvider;
        private LobbyStage _lobby;
        private IIntroVideoScreen _introVideoScreen;
        /// <summary>
        /// Non-null while the loading overlay is visible. During that time touch input is dropped
        /// and the back key is reported as handled.
        /// </summary>
        private Node _loading;
        private NodesFactory _nodesFactory;
        private Node _fogging;
        /// <summary>
        /// The single full screen set by ShowScreen. Its Close event sets this back to null.
        /// </summary>
        private Screen _screen;
        private CurrenciesConfig _currenciesConfig;
        private TopPanel _top;
        /// <summary>
        /// At most one exchange screen exists. OpenExchange always replaces it with a fresh
        /// instance.
        /// </summary>
        private ExchangeScreen _exhange;
        private SettingsScreen _settings;
        private ToastsSystem _toastsSystem;
        private GameConfig _gameConfig;
        private readonly IPlatform _platform;
        private IOperationExecutor _operationExecutor;
        private IUserInfoHolder _userInfoHolder;
        private IAuthorizationHolder _authorizationHolder;
        private IRateUsHandler _rateusHandler;
        private IAppSettings _appSettings;
        private IApplicationInfo _applicationInfo;
        private IPaymentPageHolder _paymentPage;
        private IPaymentService _paymentService;
        private INotificationsService _notificationService;
        private IDeviceInfoProvider _deviceInfoProvider;
        private ILoginScreen _loginScreen;
        private ChallengeSystem _challengeSystem;
        private AdvertisingManager _advertisingManager;
        private MessageConfig _messageConfig;
        private IUserSettings _userSettings;
        private readonly Dictionary<string, string> _serverParameters;
        /// <summary>
        /// Backing field for IsMessageEnabled, kept even while no loading overlay exists.
        /// </summary>
        private bool _isMessageEnabled;
        private ShopConfig _shopConfig;
        private SoundsCommon _soundsCommon;
        private IAnalyticsService _analyticsService;
        private ISocialConnector _socialConnector;
        private IEmailSender _emailSender;
        private RivalsHolder _rivalsHolder;
        private StageSelectPopup _selectPopup;
        private ScheduledJobManager _scheduledJobManager;

        public BelviRenGame(IPlatform platform, Bootstrapper bootstrapper, Dictionary<string, string> serverParameters)
            : base(platform)
        {
            _serverParameters = serverParameters;
            _bootstrapper = bootstrapper;

            Platform.GameView.Fullscreen = true;
            Platform.GameView.KeepScreenOn = true;

            // The same coordinate system feeds the projection, the viewport and the gesture
            // translator, so drawing and touch share one logical space.
            var coordinateSystem = CalculateCoordinateSystem();

            RenderSupport.DefaultProjectionState = GraphicsDevice
                .CreateState<ProjectionState>(ProjectionDescription.TwoDimensional(coordinateSystem));

            var gdi = GraphicsDevice.Info;
            Log.Info(
                string.Format("texture units {0} texture size {1}", gdi.MaxTextureUnit, gdi.MaxTextureSize));

            // The rasterizer state and the gesture translator get this one viewport, so touch
            // positions map back into the area that is actually drawn.
            var viewPort = ViewPort.CreateViewPort(GameView.CurrentDisplayMode.Size, coordinateSystem,
                AspectMode.AutoScale);
            var rsd = new RasterizerDescription
            {
                ScissocTestEnable = false,
                ViewPortEnable = true,
                ViewPort = viewPort
            };
            RenderSupport.DefaultRasterizerState = GraphicsDevice.CreateState<RasterizerState>(rsd);

            var gesturesTranslator = new GesturesTranslator(Platform.TouchPanel,
                Platform.GameThreadEnvironment.SynchronizationContext);
            gesturesTranslator.ViewPort = viewPort;
            gesturesTranslator.GesturesGroup.LongTap.Retain();
            gesturesTranslator.CoordinateSystem = coordinateSystem;
            // Every translated touch event enters the game through OnTranslated.
            gesturesTranslator.Translated += OnTranslated;

            GameTimer.SetDefaultPulser(this);

            _platform = platform;
        }

        /// <summary>
        /// base.Run comes first. Next come the services the login screen needs, then Load is
        /// started on the thread pool so the login animation can play while everything else loads.
        /// </summary>
        public override async void Run()
        {
            base.Run();

            _operationExecutor = _bootstrapper.Resolve<IOperationExecutor>();

            _userSettings = _bootstrapper.Resolve<IUserSettings>();

            _resourceProvider = _bootstrapper.Resolve<ResourceProvider>();

            _loginScreen = _bootstrapper.Resolve<ILoginScreen>();
            // The login screen's content comes from its own zip through the resource provider,
            // separate from the main content loaded later.
            var loginScreenContent = _resourceProvider.BuildContentManager(this,
                "animlogo", "/lobby/", "animlogo.zip");
            // Load completes this source with true on success or faults it with the exception. The
            // login screen receives its task to know when loading has ended.
            var tcs = new TaskCompletionSource<bool>();
            // Load is async void, so this catch only sees exceptions that escape it synchronously.
            // Load's own catch faults the source for everything else.
            Task.Run(() =>
            {
                try
                {
                    Load(tcs);
                }
                catch (Exception exc)
                {
                    tcs.TrySetException(exc);
                    throw;
                }
            });

            _loginScreen.Create(this, loginScreenContent, tcs.Task);
            _loginScreen.Start();

            // Finishes once Load completes the source. If loading failed, the await rethrows the
            // stored exception.
            await tcs.Task;
        }

        /// <summary>
        /// Uses height divided by width. Below 1.775 (1136/640), the height is fixed at 1136 and
        /// the width grows: for a 768x1024 display the ratio is 1.333, giving about 852x1136. At or
        /// above it, the width is fixed at 640: for 1080x1920 the ratio is 1.778, giving
        /// 640x1137.8. Either way the logical space is at least 640 wide and 1136 tall.
        /// </summary>
        private RectangleF CalculateCoordinateSystem()
        {
            var normalisedAspectRatio = (float) GameView.CurrentDisplayMode.Height/
                GameView.CurrentDisplayMode.Width;

            RectangleF coordinateSystem = 1.775f > normalisedAspectRatio
                ? new RectangleF(0.0f, 0.0f, 1136.0f/normalisedAspectRatio, 1136.0f)
                : new RectangleF(0.0f, 0.0f, 640.0f, 640.0f*normalisedAspectRatio);
            return coordinateSystem;
        }

        /// <summary>
        /// The login screen always sees events first. Until it finishes, and while the loading
        /// overlay shows, nothing else does. Otherwise toasts get every event, plus exactly one
        /// layer in this order: top popup, exchange, screen, playing intro video, play stage,
        /// lobby.
        /// </summary>
        private void OnTranslated(AbstractTouchEvent e)
        {
            _loginScreen.SendEvent(e);
            if (!_loginScreen.IsFinished())
                return;

            if (_loading != null)
                return;

            _toastsSystem.SendEvent(e);

            // Only the most recently added popup gets input, so popups underneath cannot be
            // tapped.
            var pp = _popups.TryGetList(x => x != null);
            if (pp.Count > 0)
            {
                var popup = pp[pp.Count - 1];
                popup.SendEvent(e);
            }
            else if (_exhange != null)
            {
                _exhange.SendEvent(e);
            }
            else if (_screen != null)
            {
                _screen.SendEvent(e);
            }
            else if (_introVideoScreen != null && _introVideoScreen.IsPlaying)
            {
                _introVideoScreen.SendEvent(e);
            }
            else if (_playStage != null)
            {
                _playStage.SendEvent(e);
            }
            else
            {
                // The lobby is the fallback when no other layer is active.
                _lobby.SendEvent(e);
            }
        }

        protected override void OnInitialize()
        {
        }

        /// <summary>
        /// Runs on the thread pool, started from Run. Every step sits inside the try, so any
        /// failure faults taskSource rather than leaving the login screen waiting forever.
        /// </summary>
        public async void Load(TaskCompletionSource<bool> taskSource)
        {
            try
            {
            // Awaited before anything else is resolved, so all later steps run after locale
            // detection has finished.
            await _operationExecutor.StartOperation<DetectLocaleOperation>();

            _menuNodesFactory = _bootstrapper.Resolve<MenuNodesFactory>();
            _analyticsService = _bootstrapper.Resolve<IAnalyticsService>();
            _socialConnector = _bootstrapper.Resolve<ISocialConnector>();
            _emailSender = _bootstrapper.Resolve<IEmailSender>();
            _rivalsHolder = _bootstrapper.Resolve<RivalsHolder>();
            _userInfoHolder = _bootstrapper.Resolve<IUserInfoHolder>();
            _challengeSystem = _bootstrapper.Resolve<ChallengeSystem>();

            var configProvider = _bootstrapper.Resolve<ConfigProvider>();
            // Each config is looked up by the description string of its KnownConfigs value.
            _messageConfig = configProvider.Get<MessageConfig>(KnownConfigs.Message.GetDescription());
            _currenciesConfig = configProvider.Get<CurrenciesConfig>(KnownConfigs.Currencies.GetDescription());
            _gameConfig = configProvider.Get<GameConfig>(KnownConfigs.Config.GetDescription());
            _shopConfig = configProvider.Get<ShopConfig>(KnownConfigs.Shop.GetDescription());

            // Profile events drive popups, the lives replenish timer and daily-key toasts. They
            // only fire once these handlers are attached here.
            _userInfoHolder.Profile.OutOfCoins += OnOutOfCoins;
            _userInfoHolder.Profile.OutOfGems += OnOutOfGems;
            _userInfoHolder.Profile.OutOfLives += OnOutOfLives;
            _userInfoHolder.Profile.LivesChanged += OnLivesChanged;
            _userInfoHolder.Profile.KeysChanged += OnKeysCountChanged;

            // The boolean argument of ProfileChanged is ignored here.
            _userInfoHolder.ProfileChanged += b => OnProfileChanged();

            // Debug parameters are read from the content stream named by the Debug key, and the
            // stream is disposed right after.
            using (var content = ContentManager.OpenStream(KnownConfigs.Debug.GetDescription()))
            {
                DebugParams.Load(content);
            }

            _toastsSystem = _bootstrapper.Resolve<ToastsSystem>();

            // The top panel's exchange buttons open the exchange screen preset to coins, gems or
            // lives.
            _top = _bootstrapper.Resolve<TopPanel>();
            _top.ExchangeCoins += OnExchangeCoins;
            _top.ExchangeDiamonds += OnExchangeDiamonds;
            _top.ExchangeLives += OnExchangeLives;
            _authorizationHolder = _bootstrapper.Resolve<IAuthorizationHolder>();
            _rateusHandler = _bootstrapper.Resolve<IRateUsHandler>();
            _appSettings = _bootstrapper.Resolve<IAppSettings>();
            _applicationInfo = _bootstrapper.Resolve<IApplicationInfo>();
            _paymentPage = _bootstrapper.Resolve<IPaymentPageHolder>();
            _paymentService = _bootstrapper.Resolve<IPaymentService>();
            _scheduledJobManager = _bootstrapper.Resolve<ScheduledJobManager>();
            _notificationService = _bootstrapper.Resolve<INotificationsService>();
            _notificationService.ReceiveMessage += ReceivePushMessage;
            _deviceInfoProvider = _bootstrapper.Resolve<IDeviceInfoProvider>();

            _advertisingManager = _bootstrapper.Resolve<AdvertisingManager>();
            // Provider settings from the game config are applied before the ad lifecycle handlers
            // are attached.
            _advertisingManager.ApplyConfig(_gameConfig.AdvertisingProviders);
            _advertisingManager.AdvertisingClosed += OnAdvertisingClosed;
            _advertisingManager.AdvertisingCompleted += OnAdvertisingCompleted;
            _advertisingManager.AdvertisingStarted += OnAdvertisingStarted;

            var giftReceiver = _bootstrapper.Resolve<IGiftReceiver>();
            giftReceiver.GiftReceived += OnGiftReceived;

            _soundsCommon = new SoundsCommon();
            _soundsCommon.Create(_menuNodesFactory, _appSettings);

            _userInfoHolder.ProfileChanged += b => _lobby.UpdateView();


            _introVideoScreen = _bootstrapper.Resolve<IIntroVideoScreen>();

            // The startup operation starts here but is not awaited yet, so the lobby is created
            // while it runs.
            var startupTask = _operationExecutor.StartOperation<IStartUpOperation>();

            _lobby = _bootstrapper.Resolve<LobbyStage>();
            _lobby.Create(_bootstrapper);

            _lobby.Race += OnRace;
            _lobby.Settings += OnSettings;
            _lobby.Exchange += OnExchangeLives;

            // When the login screen exits, it shows the lobby's initial onboarding and an
            // interstitial ad.
            _loginScreen.Exit += _lobby.ShowInitialOnboarding;
            _loginScreen.Exit += _advertisingManager.ShowInterstitial;

            // Waits for startup at most 10 seconds. WhenAny neither throws when startupTask fails
            // nor waits past the delay, so the lobby initialises either way.
            await Task.WhenAny(startupTask, Task.Delay(10*1000));

            _lobby.Init();
            // Syncs the replenish timer, lives push and challenge system with the lives count that
            // exists now, before the login screen is released.
            OnProfileChanged();
            // Completing this source lets the login screen finish and unblocks Run; if anything
            // above throws, the source is faulted below so the login screen sees the failure.
            taskSource.SetResult(true);
            }
            catch (Exception exc)
            {
                taskSource.TrySetException(exc);
            }
        }

        /// <summary>
        /// The advertising handlers tell lobby from race by whether _playStage is set. Only the
        /// matching music is resumed or stopped.
        /// </summary>
        private void OnAdvertisingClosed()
        {
            if (_playStage == null)
            {
                _lobby.OnAdvertisingClosed();
                SoundsCommon.PlayLobbyMusic();
            }
            else
            {
                GameSounds.PlayMusic();
            }
        }

        private void OnAdvertisingStarted()
        {
            if (_playStage == null)
                SoundsCommon.StopLobbyMusic();
            else
                GameSounds.StopMusic();
        }

        private void OnAdvertisingCompleted()
        {
            if (_playStage == null)
            {
                // The reward type is captured before the lobby handles completion, so the choice
                // below uses the value as it stood when the ad ended.
                var reward = _lobby.VideoRewardType;
                _lobby.OnAdvertisingCompleted();
                if (reward == Currency.Lives)
                {
                    // A lives reward starts a race straight away. StartRace stops the lobby music
                    // itself, so no music is resumed here.
                    StartRace();
                }
                else
                {
                    SoundsCommon.PlayLobbyMusic();
                }
            }
            else
            {
                GameSounds.PlayMusic();
            }
        }

        /// <summary>
        /// The replenish timer is only refreshed when the player has no lives left.
        /// </summary>
        private void OnLivesChanged()
        {
            if (_userInfoHolder.Profile.Lives == 0)
            {
                _lobby.UpdateReplenishTimer();
            }
        }

        /// <summary>
        /// The replenish timer runs only while lives are zero. The lives push notification and
        /// challenge system are re-synced on every profile change.
        /// </summary>
        private void OnProfileChanged()
        {
            if (_userInfoHolder.Profile.Lives == 0)
            {
                _lobby.StartReplenishTimer();
            }
            else
            {
                _lobby.StopReplenishTimer();
            }
            UpdatePushNotification();
            _challengeSystem.LivesChanged(_userInfoHolder.Profile.Lives);
        }

        /// <summary>
        /// Cancels the existing lives push (matched by title, message and type), then schedules a
        /// new one if lives are still zero and the next replenish time has not passed. Example:
        /// with LiveReplenishTime 30 and the last replenish 10 minutes ago, then is 20 minutes
        /// ahead and the new push fires in 30 − 10 = 20 minutes.
        /// </summary>
        private void UpdatePushNotification()
        {
            var title = _messageConfig.LivesPush.Title;
            var message = _messageConfig.LivesPush.Message;
            var type = _messageConfig.LivesPush.Type;

            var profile = _userInfoHolder.Profile;
            var now = DateTime.UtcNow;
            var then = profile.LastLiveReplenishTime +
                       TimeSpan.FromMinutes(_currenciesConfig.LiveReplenishTime);

            // A non-null result describes the cancelled push. A cancellation is only tracked if
            // that push was still due in the future.
            var cancelled = _notificationService.CancelLocalPush(title, message, type);
            if (cancelled != null && cancelled.When > now)
            {
                _analyticsService.TrackEvent(new PushCancellationEvent(cancelled.Id, message));
            }

            if (profile.Lives == 0 && then >= now)
            {
                var deltaTime = now - _userInfoHolder.Profile.LastLiveReplenishTime;
                var timeSpan = TimeSpan.FromMinutes(_currenciesConfig.LiveReplenishTime) - deltaTime;
                // A new push is sent when nothing was cancelled or the cancelled one was still
                // pending. If the cancelled push's time had already passed, none is sent.
                if (cancelled != null && cancelled.When > now || cancelled == null)
                {
                    // The same token goes to the platform push and to the analytics event, so the
                    // two can be matched.
                    var token = ClientEventsSender.GenerateEventToken();
                    _notificationService.SendLocalPush(title, message, type, timeSpan, token);
                    _analyticsService.TrackEvent(new PushSentEvent(token, timeSpan.TotalSeconds, message));
                }
            }
        }

        /// <summary>
        /// A push of type "SCORE" refreshes the scoreboard first. Every push, whatever its type,
        /// then requests gifts.
        /// </summary>
        private async void ReceivePushMessage(INotificationMessage obj)
        {
            if (obj.Type == "SCORE")
            {
                await _operationExecutor.StartOperation<UpdateScoreBoardOperation>();
            }

            await _operationExecutor.StartOperation<GetGiftOperation>();
        }

        private void OnGiftReceived(double? gifts)
        {
            _toastsSystem.ShowGotLife(gifts);
        }

        private void OnSettings()
        {
            OpenSettings();
        }

        private async void OnRace()
        {
            // One life is paid only if the player did not cancel the free-life video popup.
            // PayLives returns false when it cannot pay, and then no race starts.
            var isCanceled = await _lobby.TryShowFreeLiveForVideoPopup();
            if (!isCanceled && _userInfoHolder.Profile.PayLives(1, _currenciesConfig.MaxLives))
                StartRace();
        }

        /// <summary>
        /// Shows the loading overlay while the level content is built on the thread pool.
        /// _playStage is only assigned in the finally block, so the lobby stays active during
        /// loading and the intro video. If building throws, _playStage becomes null and the lobby
        /// remains.
        /// </summary>
        private async void StartRace()
        {
            Func<PlayStage> func = null;
            SoundsCommon.StopLobbyMusic();
            PlayStage ps = null;
            ShowLoadingScreen();
            try
            {
                if (func == null)
                {
                    func = CreateGameContent;
                }

                ps = await Task.Run(func);
                if (!_userInfoHolder.Profile.TutorialSeen)
                {
                    // The loading overlay is drawn above every other layer, so it is hidden before
                    // the first-time intro video plays, or the video would stay covered.
                    HideLoadingScreen();
                    await _introVideoScreen.Play();
                }
            }
            finally
            {
                _playStage = ps;
                HideLoadingScreen();
            }
        }

        /// <summary>
        /// Until login finishes, only the login screen ticks. Afterwards the profile holder and
        /// challenge system tick every frame. One base layer is updated by the same priority as
        /// input, except that a playing intro video comes before the generic screen. All popups
        /// update together and suppress the layers below them.
        /// </summary>
        protected override void OnUpdateFrame(GameTime time)
        {
            _loginScreen.Update(time);
            if (!_loginScreen.IsFinished())
                return;

            _userInfoHolder?.Update(time);
            _challengeSystem.Update(time);

            var pp = _popups.TryGetList(x => x != null);
            if (pp.Count > 0)
            {
                for (var i = 0; i < pp.Count; i++)
                {
                    var popup = pp[i];
                    popup.Update(time);
                }
            }
            else if (_exhange != null)
            {
                _exhange.Update(time);
            }
            else if (_introVideoScreen != null && _introVideoScreen.IsPlaying)
            {
                _introVideoScreen.Update(time);
            }
            else if (_screen != null)
            {
                _screen.Update(time);
            }
            else if (_playStage != null)
            {
                _playStage.Update(time);
            }
            else
            {
                _lobby.Update(time);
            }

            // Scheduled jobs, toasts, fogging and the loading overlay tick whichever base layer is
            // active.
            _scheduledJobManager?.Update();

            _toastsSystem.Update(time);

            _fogging?.Update(time);

            if (_loading != null)
            {
                // The factory's fogging node serves as the backdrop behind the loading node, so
                // both are updated together.
                var flasher = _menuNodesFactory.GetFoggingNode();
                flasher.Update(time);
                _loading.Update(time);
            }

            _soundsCommon.Update(time);

            base.OnUpdateFrame(time);
        }

        /// <summary>
        /// After the screen is cleared, the login screen is drawn alone until it finishes.
        /// Otherwise one base layer is drawn first, then fogging, all popups in order, toasts, and
        /// the loading overlay on top. The base layer stays visible under popups even though it
        /// gets no updates while they are open.
        /// </summary>
        protected override void OnRenderFrame(GameTime time, Batcher batcher)
        {
            GraphicsDevice.Clear(ClearPlane.All, Pulse.Color.Black);

            if (!_loginScreen.IsFinished())
            {
                _loginScreen.Draw(time, batcher);
                return;
            }

            if (_exhange != null)
            {
                _exhange.Draw(time, batcher);
            }
            else if (_screen != null)
            {
                _screen.Draw(time, batcher);
            }
            else if (_introVideoScreen != null && _introVideoScreen.IsPlaying)
            {
                _introVideoScreen.Draw(time, batcher);
            }
            else if (_playStage != null)
            {
                _playStage.Draw(time, batcher);
            }
            else if (_lobby != null)
            {
                _lobby.Draw(time, batcher);
            }

            _fogging?.Draw(time, batcher);

            var pp = _popups.TryGetList(x => x != null);
            for (var i = 0; i < pp.Count; i++)
            {
                var popup = pp[i];
                popup.Draw(time, batcher);
            }

            if (_toastsSystem != null)
            {
                _toastsSystem.Draw(time, batcher);
            }

            if (_loading != null)
            {
                var flasher = _menuNodesFactory.GetFoggingNode();
                flasher.Draw(time, batcher);
                _loading.Draw(time, batcher);
            }

            base.OnRenderFrame(time, batcher);
        }

        /// <summary>
        /// Builds a new PlayStage from the current NodesFactory, with a rival system seeded from
        /// the lobby's rewards and the scoreboard reset value. Called from CreateGameContent on a
        /// worker thread, and from Restart.
        /// </summary>
        private PlayStage CreatePlayStage()
        {
            var rewardConfig = _lobby.GetRewards();
            var rs = new RivalSystem(rewardConfig, _gameConfig.ScoreboardResetValue);

            var vibrateManager = _bootstrapper.Resolve<IVibrateManager>();
            var ps = new PlayStage(_socialConnector, _bootstrapper, _userInfoHolder, _authorizationHolder, _rateusHandler, _analyticsService);
            ps.Create(this, this, _userInfoHolder.Profile, _currenciesConfig, _nodesFactory, _menuNodesFactory, _top, _bootstrapper.Resolve<ConfigProvider>(), rs,
                _shopConfig, _toastsSystem, _appSettings,
                _challengeSystem, vibrateManager, _advertisingManager, _rivalsHolder, _bootstrapper.Resolve<ISilentCrashTracker>());

            return ps;
        }

        private PlayStage CreateGameContent()
        {
            // The integer division maps profile levels 1–5 to 0, 6–10 to 1, and so on: level 12
            // gives (12 − 1) / 5 = 2.
            var level = Random.Next(0, LevelsCount);
            _nodesFactory = new NodesFactory();
            _nodesFactory.Create(this, _resourceProvider, level,
                _userInfoHolder.Profile.SelectedVehicle, (_userInfoHolder.Profile.Level - 1) / 5,
                _userInfoHolder.Profile.VehiclesParams.Count());

            var ps = CreatePlayStage();
            return ps;
        }

        /// <summary>
        /// Reuses the NodesFactory built for the current race, so a restart keeps the same level
        /// and loaded assets and only rebuilds the stage.
        /// </summary>
        public void Restart()
        {
            _playStage.Destroy();
            _playStage = CreatePlayStage();
        }

        /// <summary>
        /// Onboarding runs first, while the collected rivals still exist, because ProcessOnBoarding
        /// clears them. The play stage and node factory are then destroyed and nulled, which makes
        /// the lobby the active layer again.
        /// </summary>
        public async void Quit(int onboarding)
        {
            ProcessOnBoarding(onboarding);

            _playStage.Destroy();
            _playStage = null;
            _nodesFactory.Destroy();
            _nodesFactory = null;
            _lobby.UpdateScoreBoardModels();

            await _lobby.TryShowFreeCoinsPopup();
        }

        public void OpenShop()
        {
            _lobby.OnShop();
        }

        /// <summary>
        /// An onboarding value of 0 means none was requested. Rival onboarding (7) wins over daily
        /// onboarding (4), because the daily check requires onboarding to still be 0. Each tutorial
        /// is marked shown as soon as it is chosen. Rivals are cleared and the profile saved in
        /// every case.
        /// </summary>
        public async void ProcessOnBoarding(int onboarding)
        {
            var profile = _userInfoHolder.Profile;
            var bragList = _rivalsHolder.GetCollectedRivals();

            // The debug flag re-arms the rival tutorial, so it shows again whenever rivals were
            // collected.
            if(DebugParams.Instance.ForceRivalsOnboarding)
                profile.RivalTutorialShown = false;

            if (bragList.Count > 0 && onboarding == 0 && !profile.RivalTutorialShown)
            {
                onboarding = 7;
                profile.RivalTutorialShown = true;
            }

            if (_userInfoHolder.Profile.DailyPrize.NeedCollect && !profile.DailyTutorialShown && onboarding == 0)
            {
                onboarding = 4;
                profile.DailyTutorialShown = true;
            }

            if (onboarding > 0)
            {
                // Onboarding 3 also shows the new-challenge toast before the lobby shows the
                // onboarding step.
                if (onboarding == 3)
                {
                    _toastsSystem.ShowNewChallengeUnlocked();
                }

                _lobby.SetId(onboarding);
                _lobby.ShowOnBoarding(onboarding);
            }

            _rivalsHolder.Clear();
            SaveProfile();
        }

        public async void UpdateProfile(int onboarding)
        {
            var profile = _userInfoHolder.Profile;
            var bragList = _rivalsHolder.GetCollectedRivals();
            var updateLeaderboard = _rivalsHolder.GetRivalsToBrag();

            // HighScoreEver only ever rises to match the current high score.
            if (profile.HighScore > profile.HighScoreEver)
                profile.HighScoreEver = profile.HighScore;

            // The lobby works out which rivals were overtaken from the collected and brag lists.
            // Those are stored back in the holder before the profile is saved.
            var overtakenRivals = _lobby.UpdateScoreBoard(bragList, updateLeaderboard).ToArray();
            _rivalsHolder.SetOvertakenRivals(overtakenRivals);

            SaveProfile();
            SoundsCommon.PlayLobbyMusic();

            await _operationExecutor.StartOperation<GoToLobbyOperation>();

            _lobby.UpdateView();
        }

        /// <summary>
        /// The settings screen is created once and reused. PrepareToShow runs before every display.
        /// </summary>
        public void OpenSettings()
        {
            if (_settings == null)
            {
                _settings = new SettingsScreen(_appSettings, _applicationInfo, _userInfoHolder, _socialConnector,
                    _operationExecutor, _emailSender, _deviceInfoProvider, _messageConfig, _bootstrapper.Resolve<IClientEventsTracker>(), 
                    _bootstrapper.Resolve<ISessionHolder>(), _bootstrapper.Resolve<ISilentCrashTracker>());
                _settings.Create(_menuNodesFactory, _top);
            }
            _settings.PrepareToShow();
            ShowScreen(_settings);
        }

        private void OnKeysCountChanged()
        {
            var dailyPrizeModel = _userInfoHolder.Profile.DailyPrize;
            // Every key change shows daily progress. Finishing the day adds a second, completion
            // toast.
            _toastsSystem.ShowDailyProgress(dailyPrizeModel.KeysForCurrentDay, dailyPrizeModel.CollectedKeysCount);
            if (dailyPrizeModel.IsCompleted)
            {
                _toastsSystem.ShowDailyCompleted();
            }
        }

        private void OnOutOfLives(int count)
        {
            // Above profile level 5 the player gets a purchase popup for lives. At level 5 or
            // below they get a free-lives popup instead.
            if (_userInfoHolder.Profile.Level > 5)
            {
                var popup = new CurrencyPopup(_operationExecutor, _paymentPage, _userInfoHolder);
                popup.Create(_menuNodesFactory, Currency.Lives, _userInfoHolder.Profile, _currenciesConfig, _analyticsService, ExchangeScreen.Source.PopUp);
                popup.Initialize(count);
                ShowPopup(popup);
            }
            else
            {
                var popup = new FreeLivesPopup();
                popup.Create(_menuNodesFactory, _currenciesConfig, _top, _userInfoHolder);
                ShowPopup(popup);
            }
        }

        private void OnOutOfGems(int count)
        {
            var popup = new OutOfGemsPopup(_operationExecutor, _paymentPage);
            popup.Create(_menuNodesFactory, _userInfoHolder.Profile, _currenciesConfig);
            popup.Initialize(count);
            ShowPopup(popup);
        }

        private void OnOutOfCoins(int count)
        {
            var popup = new CurrencyPopup(_operationExecutor, _paymentPage, _userInfoHolder);
            popup.Create(_menuNodesFactory, Currency.Coins, _userInfoHolder.Profile, _currenciesConfig, _analyticsService, ExchangeScreen.Source.PopUp);
            popup.Initialize(count);
            ShowPopup(popup);
        }

        /// <summary>
        /// Once closed, a popup is destroyed and removed from the stack, so input returns to the
        /// popup beneath it or to the base layer.
        /// </summary>
        private void ShowPopup(Screen popup)
        {
            _popups.Add(popup);
            popup.Close += () =>
            {
                popup.Destroy();
                _popups.TryRemove(popup);
            };
        }

        private void ShowScreen(Screen screen)
        {
            _screen = screen;
            // Clearing the field on Close returns input and drawing to the next layer down.
            screen.Close += () => { _screen = null; };
        }

        private void OnExchangeLives()
        {
            OpenExchange(ExchangeScreen.State.Lives);
        }

        private void OnExchangeDiamonds()
        {
            OpenExchange(ExchangeScreen.State.Gems);
        }

        private void OnExchangeCoins()
        {
            OpenExchange(ExchangeScreen.State.Coins);
        }

        /// <summary>
        /// Always ends with a fresh exchange in the requested state. Close is unsubscribed from the
        /// old instance first, so it can no longer trigger CloseExchange, which would destroy and
        /// null whichever exchange is current.
        /// </summary>
        private void OpenExchange(ExchangeScreen.State state)
        {
            if (_exhange == null)
            {
                CreateExchange(state);
            }
            else
            {
                _exhange.Close -= OnCloseExchange;
                _exhange.Destroy();

                CreateExchange(state);
            }
        }

        /// <summary>
        /// SetState runs before Create and SwithToState after it, both with the same state.
        /// </summary>
        private void CreateExchange(ExchangeScreen.State state)
        {
            _exhange = new ExchangeScreen(_paymentPage, _operationExecutor, _userInfoHolder);
            _exhange.SetState(state);
            _exhange.Create(_menuNodesFactory, _userInfoHolder.Profile, _currenciesConfig, _top, _analyticsService);
            _exhange.Close += OnCloseExchange;
            _exhange.SwithToState(state);
        }

        /// <summary>
        /// The profile is saved whenever the exchange closes, whether through its Close event or
        /// the back key.
        /// </summary>
        private void CloseExchange()
        {
            _exhange.Destroy();
            _exhange = null;
            SaveProfile();
        }

        private void OnCloseExchange()
        {
            CloseExchange();
        }

        /// <summary>
        /// A new loading overlay always starts in the waiting message state.
        /// </summary>
        public void ShowLoadingScreen()
        {
            _loading = _menuNodesFactory.GetLoadingNode();
            IsMessageEnabled = false;
        }

        /// <summary>
        /// The setter stores the value even without an overlay. It only forwards a state event,
        /// "forstore" or "waiting", to the overlay's message node when one is shown.
        /// </summary>
        public bool IsMessageEnabled
        {
            get { return _isMessageEnabled; }
            set
            {
                _isMessageEnabled = value;
                if (_loading != null)
                {
                    var tf = _loading.FindById<Node>("massage");
                    var e = new ParamEvent<string>(_isMessageEnabled ? "forstore" : "waiting");
                    tf.StateMachine.SendEvent(e);
                }
            }
        }

        /// <summary>
        /// Hiding only drops the reference. The node comes from the factory and is fetched again on
        /// the next show.
        /// </summary>
        public void HideLoadingScreen()
        {
            _loading = null;
        }

        public void ShowFogging()
        {
            _fogging = _menuNodesFactory.GetFoggingNode();
        }

        public void HideFogging()
        {
            _fogging = null;
        }

        /// <summary>
        /// Challenge progress is saved before the profile, using the holder resolved from the
        /// bootstrapper.
        /// </summary>
        public void SaveProfile()
        {
            var usm = _bootstrapper.Resolve<IUserInfoHolder>();
            _challengeSystem.Save();
            usm.SaveProfile();
        }

        /// <summary>
        /// Shows the screen as a popup and parks the loading overlay. Without this, the overlay
        /// would be drawn over the screen and would swallow its input. Hilde puts the parked
        /// overlay and message state back.
        /// </summary>
        public void Show(Screen screen)
        {
            ShowPopup(screen);
            _loadingContext.Node = _loading;
            _loadingContext.MessageState = IsMessageEnabled;
            _loading = null;
        }

        /// <summary>
        /// Restores what the last Show parked. Before any Show, that is no overlay with the message
        /// disabled.
        /// </summary>
        public void Hilde()
        {
            _loading = _loadingContext.Node;
            IsMessageEnabled = _loadingContext.MessageState;
        }

        /// <summary>
        /// Returning to the app during a race opens the pause screen before the base resume runs.
        /// </summary>
        public override void Resume()
        {
            _playStage?.ShowPauseScreen();
            base.Resume();
        }

        public void HandleOpenUrl()
        {
            // The gift operation is started but not awaited, so the warning is logged before it
            // finishes.
            _operationExecutor.StartOperation<GetGiftOperation>();

            Log.Warn("HandleOpenUrl. Executing GetGiftOperation.");
        }

        /// <summary>
        /// The back key is consumed while loading. Otherwise it is offered in turn to ads, the top
        /// popup, the exchange (which is simply closed), the screen, the play stage and the lobby.
        /// It returns false only when none of them handled it.
        /// </summary>
        public bool HandleBackKey()
        {
            if (_loading != null)
                return true;

            if (_advertisingManager != null && _advertisingManager.HandleBackKey())
                return true;

            var pp = _popups.TryGetList(x => x != null);
            if (pp.Count > 0)
            {
                var popup = pp[pp.Count - 1];
                if (popup.HandleBackKey())
                    return true;
            }

            if (_exhange != null)
            {
                CloseExchange();
                return true;
            }

            if (_screen != null && _screen.HandleBackKey())
                return true;

            if (_playStage != null && _playStage.HandleBackKey())
                return true;

            if (_lobby.HandleBackKey())
                return true;

            return false;
        }

        /// <summary>
        /// Only the rasterizer state created in the constructor is released here, and only on
        /// explicit disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                RenderSupport.DefaultRasterizerState.Dispose();
            }
        }

        #region Inner types

        /// <summary>
        /// Holder for the loading overlay and its message state while Show has them parked.
        /// </summary>
        private class LoadingContext
        {
            public Node Node;
            public bool MessageState;
        }

        #endregion
    }
}
