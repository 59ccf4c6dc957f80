/*
 * Hosts the whole game. It sets up the projection, a letterboxed viewport and touch translation,
 * and then runs the login screen while `Load` resolves services and wires their events. After that
 * it moves the player between the lobby, the race stage and the screens laid over them. Each
 * frame's update, draw and touch event goes to the login screen until it finishes. After that the
 * first open screen wins, in the order exchange, settings or intro video, race, then lobby, and
 * overlays such as toasts, personal offers, popups and the loading screen are handled alongside
 * it. Popups are shown one at a time, with later ones queued. A race starts through `StartRace`
 * and ends through `Quit`.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using MetroLog;
using Pulse;
using Pulse.Components;
using Pulse.Content;
using Pulse.Events;
using Pulse.Graphics;
using Pulse.Graphics.Batching;
using Pulse.Graphics.States;
using Pulse.Input;
using Pulse.Platform;
using Pulse.Scene;
using BelviRen.Advertising;
using BelviRen.Challenge;
using BelviRen.Common;
using BelviRen.Common.Advertising;
using BelviRen.Common.Common;
using BelviRen.Common.Contests;
using BelviRen.Common.Lobby.Shop.Enums;
using BelviRen.Common.PersonalOffers;
using BelviRen.Common.Social.Analytics;
using BelviRen.Common.Social.Analytics.Events;
using BelviRen.Lobby;
using BelviRen.Lobby.Exchange;
using BelviRen.Menu;
using BelviRen.Network.Utils;
using BelviRen.Notifications;
using BelviRen.Play;
using BelviRen.Play.Configs;
using BelviRen.Play.Rivals;
using BelviRen.Scheduler;
using BelviRen.Settings;
using BelviRen.Social;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;
using BelviRen.Social.Utils;
using GenericEvent = BelviRen.Common.Social.Analytics.Events.GenericEvent;
using BonusEvent = BelviRen.Social.Analytics.Events.BonusEvent;
using BelviRen.Common.Social.Operations;
using BelviRen.Common.Social.Operations.InApps;
using BelviRen.Common.Social.Operations.PersonalOffers;

namespace BelviRen
{
	public partial class BelviRenGame : Pulse.Game, IStageController, ILoadingScreen, IScreenShower, IFoggingScreen, IConversionResolver, IForcedUpgradeShower
	{
		private static readonly ILogger Log = LogManagerFactory.DefaultLogManager.GetLogger("BelviRenGame");
		/// <summary>
		/// Number of playable levels; `CreateGameContent` picks an index with `Random.Next(0,
		/// LevelsCount)`, so 0 through 4.
		/// </summary>
		public static readonly int LevelsCount = 5;
		private readonly Bootstrapper _bootstrapper;
		private DebugPanel _fps;
		private MenuNodesFactory _menuNodesFactory;
		private ResourceProvider _resourceProvider;
		private OperationsQueue _applicationOperationsQueue;
		/// <summary>
		/// Level content for the current race, built by `CreateGameContent` and destroyed by
		/// `Quit`. `CreatePlayStage` reads it, so it must exist before a stage is made.
		/// </summary>
		private NodesFactory _nodesFactory;
		private CurrenciesConfig _currenciesConfig;
		private TopPanel _top;
		/// <summary>
		/// Settings screen created on first use and kept for reuse; `SettingsScreen` holds it only
		/// while it is displayed.
		/// </summary>
		private SettingsScreen _settings;
		/// <summary>
		/// Popups waiting while another is shown; `OnUpdateFrame` dequeues one each frame that
		/// `_popup` is null.
		/// </summary>
		private readonly Queue<Screen> _popupQueue = new Queue<Screen>();
		/// <summary>
		/// The one popup currently updated, drawn and given input; cleared by that popup's `Close`
		/// handler.
		/// </summary>
		private Screen _popup;
		/// <summary>
		/// Personal offer screen shown outside the lobby, drawn over the main screen and below
		/// `_popup`.
		/// </summary>
		private Screen _personalOfferScreen;
		private GameConfig _gameConfig;
		private readonly IPlatform _platform;
		private IOperationExecutor _operationExecutor;
		private IUserInfoHolder _userInfoHolder;
		private IAppSettings _appSettings;
		private IPaymentPageHolder _paymentPage;

		private INotificationsService _notificationService;
		private ILoginScreen _loginScreen;
		private StageSelectPopup _selectPopup;
		private ExchangeScreen _exchange;
		private Screen _settingsScreen;
		private IIntroVideoScreen _introVideoScreen;
		private PlayStage _playStage;
		private LobbyStage _lobby;
		private Node _fogging;
		private ToastsSystem _toastsSystem;
		private ILoadingHandler _loading;
		private Screen _forceUpgradeScreen;
		private ChallengeSystem _challengeSystem;
		private AdvertisingManager _advertisingManager;
		private MessageConfig _messageConfig;
		private IVibrateManager _vibrateManager;
		private IContestsInfoHolder _contestsInfoHolder;
		private readonly Dictionary<string, string> _serverParameters;
		private IGenericEventsFactory _eventsFactory;
		private SoundsCommon _soundsCommon;
		private IAnalyticsService _analyticsService;
		private ISocialConnector _socialConnector;
		private IEmailSender _emailSender;
		private RivalsHolder _rivalsHolder;
		private ScheduledJobManager _scheduledJobManager;
		/// <summary>
		/// Taken when `Run` starts; `TrackLoadingTime` measures from here to the login screen's
		/// exit.
		/// </summary>
		private DateTime _startGameTimestamp;
		private IPersonalOffersManager _personalOffersManager;
		private RaceEndInterstitialShower _raceEndInterstitialShower;
		/// <summary>
		/// At most one pending action, set by `DoAfterConversionResolved` and run by
		/// `InvokeConversionResolved`.
		/// </summary>
		private Action _conversionResolvedAction;
		private string _buildNumber;
		private IUIExceptionHandlerFacade _uiExceptionHandlerFacade;

		public BelviRenGame(IPlatform platform, Bootstrapper bootstrapper, Dictionary<string, string> serverParameters, string buildNumber) :
			base(platform)
		{
			_serverParameters = serverParameters;
			_bootstrapper = bootstrapper;
			_buildNumber = buildNumber;
			Platform.GameView.Fullscreen = true;
			Platform.GameView.KeepScreenOn = true;
			// Every later setup step uses this coordinate system: the 2D projection, the viewport
			// and the gesture translator.
			var coordinateSystem = _bootstrapper.ResolveCoordinateSystemInfoProvider(GameView).CalculateCoordinateSystem();
			RenderSupport.DefaultProjectionState = GraphicsDevice.CreateState<ProjectionState>(ProjectionDescription.TwoDimensional(coordinateSystem));
			var info = GraphicsDevice.Info;
			Log.Info(string.Format("texture units {0} texture size {1}", info.MaxTextureUnit, info.MaxTextureSize));
			// Letterbox mode fits the coordinate system into the display size and keeps its aspect
			// ratio.
			var viewPort = ViewPort.CreateViewPort(GameView.CurrentDisplayMode.Size, coordinateSystem, AspectMode.LetterBox);
			var rasterizerState = new RasterizerDescription
				{
					ScissocTestEnable = false,
					ViewPortEnable = true,
					ViewPort = viewPort
				};
			RenderSupport.DefaultRasterizerState = GraphicsDevice.CreateState<RasterizerState>(rasterizerState);

			// Touches are translated on the game thread's synchronization context with the same
			// viewport, so gesture positions match the rendered layout.
			var translator = new GesturesTranslator(_bootstrapper.ResolveTouchPanel(platform), Platform.GameThreadEnvironment.SynchronizationContext) { ViewPort = viewPort };
			translator.GesturesGroup.LongTap.Retain();
			translator.CoordinateSystem = coordinateSystem;
			// Every translated gesture enters the game through `OnTranslated`.
			translator.Translated += OnTranslated;

			Pulse.GameTimer.SetDefaultPulser(this);
			_platform = platform;
		}

		/// <summary>
		/// Both events start with an empty handler, so `CloseExchange` and `Quit` can raise them
		/// without a null check.
		/// </summary>
		public event Action ExchangeClosed = () =>
			{
			};

		public event Action PlayStageExit = () =>
			{
			};

		private ILoginScreen LoginScreen
		{
			get
			{
				return _loginScreen;
			}
			set
			{
				_loginScreen = value;
			}
		}

		private StageSelectPopup SelectPopup
		{
			get
			{
				return _selectPopup;
			}
			set
			{
				_selectPopup = value;
			}
		}

		private ExchangeScreen Exhange
		{
			get
			{
				return _exchange;
			}
			set
			{
				_exchange = value;
			}
		}

		private Screen SettingsScreen
		{
			get
			{
				return _settingsScreen;
			}
			set
			{
				_settingsScreen = value;
			}
		}

		private IIntroVideoScreen IntroVideoScreen
		{
			get
			{
				return _introVideoScreen;
			}
			set
			{
				_introVideoScreen = value;
			}
		}

		private PlayStage PlayStage
		{
			get
			{
				return _playStage;
			}
			set
			{
				_playStage = value;
			}
		}

		private LobbyStage Lobby
		{
			get
			{
				return _lobby;
			}
			set
			{
				_lobby = value;
			}
		}

		private Node Fogging
		{
			get
			{
				return _fogging;
			}
			set
			{
				_fogging = value;
			}
		}

		private ToastsSystem ToastsSystem
		{
			get
			{
				return _toastsSystem;
			}
			set
			{
				_toastsSystem = value;
			}
		}

		private ILoadingHandler Loading
		{
			get
			{
				return _loading;
			}
			set
			{
				_loading = value;
			}
		}

		private Screen ForceUpgradeScreen
		{
			get
			{
				return _forceUpgradeScreen;
			}
			set
			{
				_forceUpgradeScreen = value;
			}
		}

		/// <summary>
		/// Because of the Conditional attribute, calls to this run only when the NEVER symbol is
		/// defined. It checks thread access only when the value is null.
		/// </summary>
		[Conditional("NEVER")]
		private void VerifyNullIsSetOnlyFromUiThread(object value)
		{
			if (value == null)
			{
				VerifyAccess();
			}
		}

		public MessageConfig MessageConfig
		{
			get
			{
				return _messageConfig;
			}
		}

		/// <summary>
		/// Being async void, exceptions after the first await are not returned to the caller. The
		/// login screen gets the load task so it can follow loading while it runs.
		/// </summary>
		public override async void Run()
		{
			base.Run();
			_operationExecutor = _bootstrapper.Resolve<IOperationExecutor>();
			_applicationOperationsQueue = _bootstrapper.Resolve<OperationsQueue>();
			_resourceProvider = _bootstrapper.Resolve<ResourceProvider>();
			LoginScreen = _bootstrapper.Resolve<ILoginScreen>();
			_startGameTimestamp = DateTime.UtcNow;

			var contentManager = _resourceProvider.BuildContentManager(this, "animlogo", "/lobby/", "animlogo.bip");
			// `Load` is started before the login screen is created, so loading and the login
			// screen run together.
			Task loadTask = Load();

			LoginScreen.Create(this, contentManager, loadTask);
			LoginScreen.Start();
			await loadTask;
			// Runs once loading is done: the in-app flow starts with an offer activated by the
			// open-main-screen trigger.
			await _operationExecutor.StartOperation<ShowInAppsOperation>(_operationExecutor.InitOperation<ActivateOfferOperation>(TriggerType.OnOpenMainScreen));
			var init = _gameConfig.InAppShowAfterNumberOfRaces;
			// When a threshold is configured and reached, the counter is reset and saved. With a
			// threshold of 3 and a count of 3, it drops to 0; with no threshold nothing changes.
			if (init.HasValue && _userInfoHolder.Profile.RacesBeforeInapp >= init.Value)
			{
				_userInfoHolder.Profile.RacesBeforeInapp = 0;
				_userInfoHolder.SaveProfile();
			}
		}

		/// <summary>
		/// Steps run in order: locale, config clearing and `ConfigProvider.Init` come before any
		/// config is read. Services are resolved and subscribed while the startup operation runs,
		/// and lobby and login handlers are attached only after that operation finishes.
		/// </summary>
		public async Task Load()
		{
			await _operationExecutor.StartOperation<DetectLocaleOperation>();

			await _operationExecutor.StartOperation<ConfigClearOperation>();
			var configProvider = _bootstrapper.Resolve<ConfigProvider>();
			configProvider.Init();

			_personalOffersManager = _bootstrapper.Resolve<IPersonalOffersManager>();
			_personalOffersManager.OfferRestored += OnPersonalOfferRestored;
			_personalOffersManager.OfferReceived += OnPersonalOfferRecieved;
			_personalOffersManager.OfferFinished += OnPersonalOfferFinished;
			_personalOffersManager.OfferExpired += OnPersonalOfferExpired;

			// Started here but awaited further down, so the resolves and subscriptions below
			// overlap with startup.
			var startUpTask = _operationExecutor.StartOperation<IStartUpOperation>();

			_menuNodesFactory = _bootstrapper.Resolve<MenuNodesFactory>();
			_menuNodesFactory.Create();

			Loading = _bootstrapper.Resolve<ILoadingHandler>();

			_analyticsService = _bootstrapper.Resolve<IAnalyticsService>();
			_eventsFactory = _bootstrapper.Resolve<IGenericEventsFactory>();
			_socialConnector = _bootstrapper.Resolve<ISocialConnector>();
			_emailSender = _bootstrapper.Resolve<IEmailSender>();
			_rivalsHolder = _bootstrapper.Resolve<RivalsHolder>();
			_userInfoHolder = _bootstrapper.Resolve<IUserInfoHolder>();
			_challengeSystem = _bootstrapper.Resolve<ChallengeSystem>();
			_contestsInfoHolder = _bootstrapper.Resolve<IContestsInfoHolder>();

			_messageConfig = configProvider.Get<MessageConfig>(KnownConfigs.Message.GetDescription());
			_currenciesConfig = configProvider.Get<CurrenciesConfig>(KnownConfigs.Currencies.GetDescription());
			_gameConfig = configProvider.Get<GameConfig>(KnownConfigs.Config.GetDescription());
			_vibrateManager = _bootstrapper.Resolve<IVibrateManager>();
			_userInfoHolder.Profile.OutOfCoins += OnOutOfCoins;
			_userInfoHolder.Profile.OutOfGems += OnOutOfGems;
			_userInfoHolder.Profile.OutOfLives += OnOutOfLives;
			// The animate flag of these events is ignored; only the life count matters to these
			// handlers.
			_userInfoHolder.Profile.LivesChanged += animate => OnLivesChanged();
			_userInfoHolder.Profile.KeysChanged += OnKeysCountChanged;

			_userInfoHolder.ProfileChanged += (animateGems, animateLives) => OnProfileChanged();

			// Debug parameters are read from content before anything below consults
			// `DebugParams.Instance`.
			using (Stream debugParamsStream = ContentManager.OpenStream(KnownConfigs.Debug.GetDescription()))
			{
				DebugParams.Load(debugParamsStream);
			}

			ToastsSystem = _bootstrapper.Resolve<ToastsSystem>();

			_top = _bootstrapper.Resolve<TopPanel>();
			_top.ExchangeCoins += OnExchangeCoins;
			_top.ExchangeDiamonds += OnExchangeDiamonds;
			_top.ExchangeLives += OnExchangeLives;

			_appSettings = _bootstrapper.Resolve<IAppSettings>();
			_paymentPage = _bootstrapper.Resolve<IPaymentPageHolder>();

			_vibrateManager.Vibration = _appSettings.Vibration;

			_scheduledJobManager = _bootstrapper.Resolve<ScheduledJobManager>();
			_notificationService = _bootstrapper.Resolve<INotificationsService>();
			_notificationService.ReceiveMessage += ReceivePushMessage;

			_advertisingManager = _bootstrapper.Resolve<AdvertisingManager>();
			_advertisingManager.ApplyConfig(_gameConfig.AdvertisingProviders);
			_advertisingManager.AdvertisingClosed += OnAdvertisingClosed;
			_advertisingManager.AdvertisingCompleted += OnAdvertisingCompleted;
			_advertisingManager.AdvertisingStarted += OnAdvertisingStarted;
			_advertisingManager.InterstitialClosed += OnCloseInterstitial;
			_advertisingManager.InterstitialShow += OnShowInterstitial;
			_advertisingManager.AdvertisingFailed += OnAdvertisingFailed;

			var giftReceiver = _bootstrapper.Resolve<IGiftReceiver>();
			giftReceiver.GiftReceived += OnGiftReceived;
			giftReceiver.RequestRecived += OnRequestRecived;

			_soundsCommon = new SoundsCommon();
			_soundsCommon.Create(_menuNodesFactory, _appSettings);

			// Second `ProfileChanged` handler; it reads `Lobby` when raised, and `Lobby` is
			// assigned a few lines below.
			_userInfoHolder.ProfileChanged += (animateGems, animateLives) => Lobby.UpdateView();

			IntroVideoScreen = _bootstrapper.Resolve<IIntroVideoScreen>();
			Lobby = _bootstrapper.Resolve<LobbyStage>();

			await startUpTask;

			Lobby.Race += OnRace;
			Lobby.Settings += () => OnSettings(GenericEvent.EventInitiator.MainPage);
			Lobby.Exchange += OnExchangeLives;
			Lobby.ShopOpened += OnShopOpened;
			Lobby.PersonalOfferClicked += OnPersonalOfferClicked;

			// Handlers on a multicast event run in subscription order, so on login exit the
			// onboarding comes first, then the interstitial, then the loading-time tracking.
			LoginScreen.Exit += Lobby.ShowInitialOnboarding;
			LoginScreen.Exit += _advertisingManager.ShowInterstitial;
			LoginScreen.Connect += OnConnectScreenConnectPressed;
			LoginScreen.Exit += TrackLoadingTime;

			_raceEndInterstitialShower = _bootstrapper.Resolve<RaceEndInterstitialShower>();
			Lobby.Init();
			_uiExceptionHandlerFacade = _bootstrapper.Resolve<IUIExceptionHandlerFacade>();

			// Called once directly so the lives timer, the lives push and the challenge system
			// match the loaded profile.
			OnProfileChanged();
		}

		private async void OnConnectScreenConnectPressed()
		{
			var uiExceptionHandlerFacade = _bootstrapper.Resolve<IUIExceptionHandlerFacade>();
			// Connection failures are routed to the connection-lost popup of the UI exception
			// facade.
			await FuncEx.Do(FuncEx.Wrap(FuncEx.Make(() => _socialConnector.Connect()), uiExceptionHandlerFacade.ConnectionLostPopup));
		}

		private async void OnPersonalOfferClicked()
		{
			Offer offer = _personalOffersManager.ActiveOffer;
			if (offer != null)
			{
				// Reads `ActiveOffer` a second time instead of using `offer`.
				await _operationExecutor.InitOperation<ShowPersonalOfferOperation>(_personalOffersManager.ActiveOffer, Lobby, GenericEvent.EventInitiator.SaleButton).Execute();
			}
		}

		private void OnPersonalOfferFinished(Offer offer)
		{
			Lobby.StopOfferTimer();
		}

		private void OnPersonalOfferExpired(Offer offer)
		{
			// The initiator depends on whether the offer was on screen when it expired.
			_analyticsService.TrackEvent(_eventsFactory.CreateFromPersonalOffer(GenericEvent.EventName.PersonalOfferAction, offer)
			    .AddEventInitiator(offer.IsBeingViewed ? GenericEvent.EventInitiator.PayWallShareScreen : GenericEvent.EventInitiator.ShareIcon)
			    .AddEventValue(GenericEvent.EventValue.Expired));
		}

		private void OnPersonalOfferRestored(Offer offer)
		{
			Lobby.StartOfferTimer(offer);
		}

		/// <summary>
		/// The offer is shown through the lobby unless it was triggered by a gem shortage. Such a
		/// shortage also opens the gem exchange, so the offer is held in `_personalOfferScreen`,
		/// which is drawn above the exchange.
		/// </summary>
		private async void OnPersonalOfferRecieved(Offer offer)
		{
			IScreenShower screenShower = Lobby;
			Lobby.StartOfferTimer(offer);
			if (offer.Trigger == TriggerType.OnNotEnoughGems)
			{
				screenShower = new ScreenShower(ShowPersonalOffer, HidePersonalOffer);
			}

			await _operationExecutor.InitOperation<ShowPersonalOfferOperation>(offer, screenShower, GenericEvent.EventInitiator.Popup).Execute();
		}

		/// <summary>
		/// `PlayStage` being null means the player is in the lobby; these handlers pause or resume
		/// lobby music or race music to match.
		/// </summary>
		private void OnShowInterstitial()
		{
			if (PlayStage == null)
			{
				SoundsCommon.StopLobbyMusic();
			}
			else
			{
				GameSounds.StopMusic();
			}
		}

		private void OnCloseInterstitial()
		{
			if (PlayStage == null)
			{
				SoundsCommon.PlayLobbyMusic();
			}
			else
			{
				GameSounds.PlayMusic();
			}
		}

		/// <summary>
		/// Closing an ad without finishing it lets the lobby react first and then resumes lobby
		/// music.
		/// </summary>
		private void OnAdvertisingClosed()
		{
			_analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.AdAction)
				.AddEventValue(GenericEvent.EventValue.Closed)
				.AddEventInitiator(GenericEvent.EventInitiator.WithJewel));
			if (PlayStage == null)
			{
				Lobby.OnAdvertisingClosed();
				SoundsCommon.PlayLobbyMusic();
			}
			else
			{
				GameSounds.PlayMusic();
			}
		}

		private void OnAdvertisingStarted()
		{
			_analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.AdAction)
			    .AddEventValue(GenericEvent.EventValue.Opened)
			    .AddEventInitiator(GenericEvent.EventInitiator.WithJewel));
			if (PlayStage == null)
			{
				SoundsCommon.StopLobbyMusic();
			}
			else
			{
				GameSounds.StopMusic();
			}
		}

		private void OnAdvertisingFailed(string message)
		{
			_analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.AdAction)
				.AddEventValue(GenericEvent.EventValue.Failed)
				.AddAdditionalParams(message));
		}

		/// <summary>
		/// Tracks a bonus event and an ad action with the same incentive type and amount, then
		/// continues in the current context.
		/// </summary>
		private async void OnAdvertisingCompleted(IAdvertisingProvider provider)
		{
			string eventToken = EventTokenGenerator.GenerateEventToken();
			var bonusType = GetAdsIncentiveType();
			_analyticsService.TrackEvent(new BonusEvent(_userInfoHolder, eventToken, provider.IncentiveCategory, bonusType.ToString(), GetAdsIncentiveAmount(bonusType), 0, null, null));
			_analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.AdAction)
				.AddEventValue(GenericEvent.EventValue.Completed)
				.AddAdditionalParams(string.Format("Incentive type: {0}; Incentive Amount: {1}", bonusType, GetAdsIncentiveAmount(bonusType)))
				.AddEventInitiator(GenericEvent.EventInitiator.WithJewel));
			if (PlayStage == null)
			{
				// Read before `Lobby.OnAdvertisingCompleted`, so the branch uses the value from
				// before the lobby handles completion.
				Currency raceType = Lobby.VideoRewardType;
				Lobby.OnAdvertisingCompleted();
				if (raceType == Currency.Lives)
				{
					// A video for lives starts the race through `StartRace`, which does not pay a
					// life, unlike `OpenRace`.
					await StartRace();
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
		/// During a race a rewarded video counts as a continue. In the lobby, `Lives` maps to lives
		/// and `None` maps to coins; any other reward type throws.
		/// </summary>
		private BonusEvent.Type GetAdsIncentiveType()
		{
			if (PlayStage != null)
			{
				return BonusEvent.Type.Continue;
			}

			switch (Lobby.VideoRewardType)
			{
				case Currency.Lives:
					return BonusEvent.Type.Lifes;
				case Currency.None:
					return BonusEvent.Type.Coins;
				default:
					throw new Exception("Not supported video reward type.");
			}
		}

		/// <summary>
		/// Lives and continues are worth 1; coins are worth the configured `VideoReward`.
		/// </summary>
		private int GetAdsIncentiveAmount(BonusEvent.Type incentiveType)
		{
			switch (incentiveType)
			{
				case BonusEvent.Type.Lifes:
				case BonusEvent.Type.Continue:
					return 1;
				case BonusEvent.Type.Coins:
					return _gameConfig.VideoReward;
				default:
					throw new ArgumentException("Not supported incentive type.");
			}
		}

		/// <summary>
		/// Only the empty-lives case needs the lobby's replenish timer refreshed.
		/// </summary>
		private void OnLivesChanged()
		{
			if (_userInfoHolder.Profile.Lives == 0)
			{
				Lobby.UpdateReplenishTimer();
			}
		}

		/// <summary>
		/// The replenish timer runs only at zero lives. The push is rescheduled and the challenge
		/// system is told the new count on every change.
		/// </summary>
		private void OnProfileChanged()
		{
			if (_userInfoHolder.Profile.Lives == 0)
			{
				Lobby.StartReplenishTimer();
			}
			else
			{
				Lobby.StopReplenishTimer();
			}

			UpdatePushNotification();

			_challengeSystem.LivesChanged(_userInfoHolder.Profile.Lives);
		}

		/// <summary>
		/// Any pending lives push is cancelled first, and the cancellation is tracked only if it
		/// had not fired yet. A new push is scheduled only at zero lives, before the replenish time
		/// has passed, and when the old push was still pending or there was none.
		/// </summary>
		private void UpdatePushNotification()
		{
			string pushTitle = _messageConfig.LivesPush.Title;
			string pushMessage = _messageConfig.LivesPush.Message;
			string pushType = _messageConfig.LivesPush.Type;

			Profile profile = _userInfoHolder.Profile;
			DateTime chack = DateTime.UtcNow;

			// Time when the next life comes, taken from the last replenish plus the configured
			// replenish minutes.
			DateTime liveTime = profile.LastLiveReplenishTime + TimeSpan.FromMinutes(_currenciesConfig.LiveReplenishTime);

			INotificationMessage message = _notificationService.CancelLocalPush(pushTitle, pushMessage, pushType);
			if (message != null && message.When > chack)
			{
				_analyticsService.TrackEvent(new PushCancellationEvent(message.Id, pushMessage));
			}

			if (profile.Lives == 0 && liveTime >= chack)
			{
				// Example: with a 30-minute replenish time and the last replenish 12 minutes ago,
				// `range` is 12 minutes and `left` is 18 minutes, which becomes the push delay.
				TimeSpan range = chack - _userInfoHolder.Profile.LastLiveReplenishTime;
				TimeSpan left = TimeSpan.FromMinutes(_currenciesConfig.LiveReplenishTime) - range;
				if ((message != null && message.When > chack) || message == null)
				{
					string eventToken = EventTokenGenerator.GenerateEventToken();
					_notificationService.SendLocalPush(pushTitle, pushMessage, pushType, left, eventToken);
					_analyticsService.TrackEvent(new PushSentEvent(eventToken, left.TotalSeconds, pushMessage));
				}
			}
		}

		private async void ReceivePushMessage(INotificationMessage obj)
		{
			// A score push refreshes the scoreboard first; the gift operation runs for every push
			// type.
			if (obj.Type == "SCORE")
			{
				await _operationExecutor.StartOperation<UpdateScoreBoardOperation>();
			}

			await _operationExecutor.StartOperation<GetGiftOperation>();
		}

		private void OnGiftReceived(double? gifts)
		{
			ToastsSystem.ShowGotLife(gifts);
		}

		private async Task OnRequestRecived(List<string> requestList)
		{
			await _socialConnector.ShowSendLifes(_top, new ScreenShower(ShowPersonalOffer, HidePersonalOffer), requestList);
		}

		private void OnSettings(GenericEvent.EventInitiator initiator)
		{
			OpenSettings(initiator);
		}

		/// <summary>
		/// The free-life-for-video popup takes precedence; the race opens only when that popup did
		/// not start.
		/// </summary>
		private async void OnRace()
		{
			bool showFreeLivePopupStarted = await Lobby.TryShowFreeLiveForVideoPopup();

			if (!showFreeLivePopupStarted)
			{
				await OpenRace();
			}
		}

		public async Task OpenRace()
		{
			// The race starts only when `PayLives` succeeds in taking one life.
			if (_userInfoHolder.Profile.PayLives(1, _currenciesConfig.MaxLives))
			{
				await StartRace();
			}
		}

		private void TrackLoadingTime()
		{
			double loadingTime = (DateTime.UtcNow - _startGameTimestamp).TotalMilliseconds;
			_analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.ApplicationLoadingTime).AddEventValue(loadingTime.ToString()));
		}

		private void OnShopOpened(int currentVehicle)
		{
			// A negative vehicle index means the shop was opened without a vehicle, so the
			// shop-screen trigger is used; otherwise the new-car trigger.
			TriggerType type = currentVehicle < 0 ? TriggerType.OnOpenShopScreen : TriggerType.NewCarOpenning;
			_personalOffersManager.ActivateOfferByTrigger(Offer.ToServerTrigger(type)).ConfigureAwait(false);
		}

		/// <summary>
		/// A shortage of lives or coins shows that currency's popup; a shortage of gems opens the
		/// gems exchange. Each also activates the personal offer that its shortage triggers.
		/// </summary>
		private void OnOutOfLives(int count)
		{
			ShowCurrencyPopup(Currency.Lives, count);
			_personalOffersManager.ActivateOfferByTrigger(Offer.ToServerTrigger(TriggerType.OnNotEnoughLives)).ConfigureAwait(false);
		}

		private async void OnOutOfGems(int count)
		{
			// The offer is requested before the gem exchange opens and is not awaited.
			_personalOffersManager.ActivateOfferByTrigger(Offer.ToServerTrigger(TriggerType.OnNotEnoughGems)).ConfigureAwait(false);
			await OpenExchange(ExchangeScreen.State.Gems);
		}

		private void OnOutOfCoins(int count)
		{
			ShowCurrencyPopup(Currency.Coins, count);
			_personalOffersManager.ActivateOfferByTrigger(Offer.ToServerTrigger(TriggerType.OnNotEnoughCoins)).ConfigureAwait(false);
		}

		/// <summary>
		/// A new popup is resolved for every shortage; `count` is passed to its `Initialize`.
		/// </summary>
		private void ShowCurrencyPopup(Currency currency, int count)
		{
			var popup = _bootstrapper.Resolve<CurrencyPopup>();
			popup.Create(_menuNodesFactory, currency, _userInfoHolder.Profile, _currenciesConfig, _analyticsService, ExchangeScreen.Source.PopUp);
			popup.Initialize(count);
			ShowPopup(popup);
		}

		/// <summary>
		/// Only one popup is active. A popup that arrives while another is shown waits in the
		/// queue. Closing a popup destroys it and frees the slot for the next one.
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
			}

			popup.Close += () =>
			{
				popup.Destroy();
				_popup = null;
			};
		}

		/// <summary>
		/// Used as the show callback of a `ScreenShower`; the screen then receives updates, draws
		/// and input through `_personalOfferScreen`.
		/// </summary>
		private void ShowPersonalOffer(Screen screen)
		{
			_personalOfferScreen = screen;
		}

		private void HidePersonalOffer()
		{
			if (_personalOfferScreen != null)
			{
				_personalOfferScreen.Destroy();
				_personalOfferScreen = null;
			}
		}

		private void ShowSettingsScreen(Screen screen)
		{
			SettingsScreen = screen;
		}

		private async void OnExchangeLives()
		{
			await OpenExchange(ExchangeScreen.State.Lives);
		}

		private async void OnExchangeDiamonds()
		{
			await OpenExchange(ExchangeScreen.State.Gems);
		}

		private async void OnExchangeCoins()
		{
			await OpenExchange(ExchangeScreen.State.Coins);
		}

		/// <summary>
		/// Only the gems and lives states have a payment page id. Lives gives null when no lives
		/// page exists, and every other state gives null.
		/// </summary>
		private string GetPaymentPageId(ExchangeScreen.State state)
		{
			switch (state)
			{
				case ExchangeScreen.State.Gems:
					return _paymentPage.GetGemsPaymentPageId().ToString();
				case ExchangeScreen.State.Lives:
					return _paymentPage.HasLivesPaymentPage ? _paymentPage.GetLivesPaymentPageId().ToString() : null;
			}
			return null;
		}

		/// <summary>
		/// An exchange already open is replaced by one in the state asked for.
		/// </summary>
		public async Task OpenExchange(ExchangeScreen.State state)
		{
			DestroyExchangeScreen();
			await CreateExchange(state);
		}

		/// <summary>
		/// `Exhange` is set only after `Create` finishes, so the update, draw and input paths reach
		/// the screen only once it is built.
		/// </summary>
		private async Task CreateExchange(ExchangeScreen.State state)
		{
			var exchange = _bootstrapper.Resolve<ExchangeScreen>();
			await exchange.Create(_menuNodesFactory, _userInfoHolder.Profile, _currenciesConfig, state);
			exchange.Close += CloseExchange;
			exchange.OnAskClicked += OnAskLife;
			Exhange = exchange;
		}

		/// <summary>
		/// The exchange is closed before the ask-for-life flow opens; connection failures show the
		/// connection-lost popup.
		/// </summary>
		private async void OnAskLife()
		{
			SoundsCommon.PlayButtonClick();
			CloseExchange();
			await FuncEx.Do(FuncEx.Wrap(FuncEx.Make(() => _socialConnector.ShowAskForLife(_top, Lobby, true)), _uiExceptionHandlerFacade.ConnectionLostPopup));
		}

		/// <summary>
		/// Destroys the screen without the close analytics or the follow-up offer flow of
		/// `CloseExchange`. `Close` is unsubscribed first so the handler cannot run on a destroyed
		/// screen.
		/// </summary>
		private void DestroyExchangeScreen()
		{
			if (Exhange != null)
			{
				Exhange.Close -= CloseExchange;
				Exhange.Destroy();
				Exhange = null;
			}
		}

		/// <summary>
		/// Requires an open exchange. The state is captured before the screen is destroyed because
		/// the analytics event and the offer condition both need it. The follow-up offer activation
		/// applies only when the gem page was closed.
		/// </summary>
		private async void CloseExchange()
		{
			ExchangeScreen.State currentExchangeState = Exhange.CurrentState;
			_analyticsService.TrackEvent(_eventsFactory.CreatePredefined(currentExchangeState.GetActionEventName(_paymentPage))
				.AddEventInitiator(_top.EventInitiator)
				.AddFeatureId(GetPaymentPageId(currentExchangeState))
				.AddEventValue(GenericEvent.EventValue.Closed));
			Exhange.Destroy();
			Exhange = null;
			SaveProfile();

			await _operationExecutor.StartOperation<ShowInAppsOperation>(_operationExecutor.InitOperation<ActivateOfferOperation>(TriggerType.OnClosePaymentPage)
				.SetCondition(() => currentExchangeState == ExchangeScreen.State.Gems));
			ExchangeClosed();
		}

		/// <summary>
		/// Loading messages are switched off each time the loading screen is shown.
		/// </summary>
		public void ShowLoadingScreen()
		{
			Loading.ShowLoadingScreen();
			IsMessageEnabled = false;
		}

		public bool IsMessageEnabled
		{
			get
			{
				return Loading.IsMessageEnabled;
			}
			set
			{
				Loading.IsMessageEnabled = value;
			}
		}

		public void HideLoadingScreen()
		{
			Loading.HideLoadingScreen();
		}

		/// <summary>
		/// While set, the fogging node is updated and drawn above the main screen and below toasts
		/// and popups.
		/// </summary>
		public void ShowFogging()
		{
			Fogging = _menuNodesFactory.GetFoggingNode();
		}

		public void HideFogging()
		{
			Fogging = null;
		}

		/// <summary>
		/// Saves the challenge system before the profile.
		/// </summary>
		public void SaveProfile()
		{
			IUserInfoHolder holder = _bootstrapper.Resolve<IUserInfoHolder>();
			_challengeSystem.Save();
			holder.SaveProfile();
		}

		/// <summary>
		/// Screens shown through this shower go into the popup queue, and loading is paused until
		/// `Hide` resumes it.
		/// </summary>
		public void Show(Screen screen)
		{
			ShowPopup(screen);
			Loading.PauseLoading();
		}

		public void Hide()
		{
			Loading.ResumeLoading();
		}

		/// <summary>
		/// A value of 0 means no onboarding was asked for. A rival onboarding (7) is chosen when
		/// rivals were collected and its tutorial was never shown. Otherwise, if the value is still
		/// 0, a daily onboarding (4) is chosen when a daily prize waits and its tutorial was never
		/// shown. A value of 3 also shows the challenge-unlocked toast.
		/// </summary>
		public void ProcessOnBoarding(int onboarding)
		{
			Profile profile = _userInfoHolder.Profile;
			List<string> collectedRivals = _rivalsHolder.GetCollectedRivals();
			if (DebugParams.Instance.ForceRivalsOnboarding)
			{
				profile.RivalTutorialShown = false;
			}
			if (collectedRivals.Count > 0 && onboarding == 0 && !profile.RivalTutorialShown)
			{
				// Being checked first, the rival tutorial takes precedence, since the daily check
				// below needs `onboarding` to still be 0.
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
				if (onboarding == 3)
				{
					ToastsSystem.ShowNewChallengeUnlocked();
				}
				Lobby.SetId(onboarding);
				Lobby.ShowOnBoarding(onboarding);
			}

			// Collected rivals are cleared after every call, whether or not an onboarding was
			// shown.
			_rivalsHolder.Clear();
			SaveProfile();
		}

		/// <summary>
		/// High score ever only grows: a race high score of 1200 against an ever-best of 1000
		/// raises it to 1200. The overtaken rivals returned by the scoreboard update are stored
		/// before the profile is saved.
		/// </summary>
		public async void UpdateProfile(LobbyReturnType onboarding)
		{
			Profile profile = _userInfoHolder.Profile;

			List<string> collectedRivals = _rivalsHolder.GetCollectedRivals();
			List<GameRival> rivalsToBrag = _rivalsHolder.GetRivalsToBrag();

			if (profile.HighScore > profile.HighScoreEver)
			{
				profile.HighScoreEver = profile.HighScore;
			}
			string[] overtakenRivals = Lobby.UpdateScoreBoard(collectedRivals, rivalsToBrag).ToArray();
			_rivalsHolder.SetOvertakenRivals(overtakenRivals);
			SaveProfile();

			SoundsCommon.PlayLobbyMusic();
			await _operationExecutor.StartOperation<IncrementGamesInAppOperation>();
			await _operationExecutor.StartOperation<GoToLobbyOperation>();
			Lobby.UpdateView();
		}

		public void OpenSettings(GenericEvent.EventInitiator initiator)
		{
			try
			{
				// Created once, so the `Close` handler is attached only once; closing clears the
				// displayed screen but keeps `_settings` for the next opening.
				if (_settings == null)
				{
					_settings = _bootstrapper.Resolve<SettingsScreen>();
					_settings.Create(_menuNodesFactory, _top, _socialConnector, _emailSender, _messageConfig, _vibrateManager);
					_settings.Close += () =>
						{
							SettingsScreen = null;
							_operationExecutor.StartOperation<ShowInAppsOperation>(_operationExecutor.InitOperation<DoNothingOperation>());
						};
				}
				_top.SetInitiator(GenericEvent.EventInitiator.Settings);
				_settings.SetInitiator(initiator);
				_settings.PrepareToShow();
				ShowSettingsScreen(_settings);
				// Any failure is tracked as a failed settings action and rethrown.
				_analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.SettingsAction).AddEventValue(GenericEvent.EventValue.Displayed).AddEventInitiator(initiator));
			}
			catch (Exception ex)
			{
				_analyticsService.TrackEvent(_eventsFactory.CreatePredefined(GenericEvent.EventName.SettingsAction).AddEventValue(GenericEvent.EventValue.Failed).AddAdditionalParams(ex.Message));
				throw;
			}


		}

		private void OnKeysCountChanged()
		{
			DailyPrizeModel dailyPrize = _userInfoHolder.Profile.DailyPrize;

			ToastsSystem.ShowDailyProgress(dailyPrize.KeysForCurrentDay, dailyPrize.CollectedKeysCount);
			if (dailyPrize.IsCompleted)
			{
				ToastsSystem.ShowDailyCompleted();
			}
		}

		protected override void OnInitialize()
		{
		}

		private PlayStage CreatePlayStage()
		{
			// Each stage gets a fresh rival system built from the lobby's rewards and the
			// configured scoreboard reset value.
			var rivalSystem = new RivalSystem(Lobby.GetRewards(), _gameConfig.ScoreboardResetValue);
			var stage = _bootstrapper.Resolve<PlayStage>();
			stage.Create(_socialConnector, _nodesFactory, rivalSystem, _vibrateManager, _advertisingManager);
			return stage;
		}

		/// <summary>
		/// Loads a random level and its race behind the loading screen; a first-time player sees
		/// the intro video before the race. The stage is set even when the video fails.
		/// </summary>
		private async Task StartRace()
		{
			SoundsCommon.StopLobbyMusic();
			PlayStage stage = null;
			ShowLoadingScreen();
			try
			{
				// Level content and the stage are built on a thread-pool thread while the loading
				// screen shows.
				stage = await Task.Run(() => CreateGameContent());
				if (!_userInfoHolder.Profile.TutorialSeen)
				{
					// The loading screen is hidden so the intro video can be seen; the stage is
					// assigned only after the video.
					HideLoadingScreen();
					await IntroVideoScreen.Play();
				}
			}
			finally
			{
				// In `finally`, `stage` stays null if content creation threw, and the loading
				// screen is hidden on every path.
				PlayStage = stage;
				HideLoadingScreen();
			}
		}

		private PlayStage CreateGameContent()
		{
			Profile profile = _userInfoHolder.Profile;
			_nodesFactory = new NodesFactory();
			// The level index is random. The vehicle-related argument is `(Level - 1) / 5`, so
			// levels 1 to 5 give 0, level 6 gives 1 and level 12 gives 2.
			_nodesFactory.Create(this, _resourceProvider, PlayStage.Random.Next(0, LevelsCount), profile.SelectedVehicle, (profile.Level - 1) / 5, profile.VehiclesParams.Length);
			return CreatePlayStage();
		}

		/// <summary>
		/// Leaves the race for the lobby: the onboarding asked for is processed, the stage and its
		/// level content are destroyed, the race-end interstitial is asked for, and the lobby opens
		/// the shop or offers free coins.
		/// </summary>
		public async void Quit(LobbyReturnType onboarding, bool needOpenShop)
		{
			ProcessOnBoarding(onboarding);
			// `PlayStage` is cleared before `PlayStageExit` and the interstitial, so their
			// handlers see lobby state; the interstitial handlers then stop lobby music rather
			// than race music.
			PlayStage.Destroy();
			PlayStage = null;
			_nodesFactory.Destroy();
			_nodesFactory = null;
			PlayStageExit();
			_raceEndInterstitialShower.ShowInterstitial();
			Lobby.UpdateScoreBoardModels();
			if (needOpenShop)
			{
				await Lobby.OnShop(GenericEvent.EventInitiator.RaceSummary);
			}
			else
			{
				await Lobby.TryShowFreeCoinsPopup();
			}
		}

		/// <summary>
		/// Rebuilds only the stage; the level content in `_nodesFactory` is kept, so the restart
		/// uses the same level.
		/// </summary>
		public void Restart()
		{
			PlayStage.Destroy();
			PlayStage = CreatePlayStage();
		}

		public override void Resume()
		{
			// Coming back to the app during a race opens the race's pause screen.
			if (PlayStage != null)
			{
				PlayStage.ShowPauseScreen();
			}

			base.Resume();
		}

		public void HandleOpenUrl()
		{
			// Not awaited; the gift operation runs on its own.
			_operationExecutor.StartOperation<GetGiftOperation>();
			Log.Warn("HandleOpenUrl. Executing GetGiftOperation.");
		}

		/// <summary>
		/// Returns true when a layer consumes the key, checked from the top layer down. An
		/// unfinished login or a spinning loader swallow the key, and an open exchange is closed
		/// directly. False means no layer used it.
		/// </summary>
		public bool HandleBackKey()
		{
			if (LoginScreen != null && !LoginScreen.IsFinished())
			{
				return true;
			}

			if (Loading.IsSpinning)
			{
				return true;
			}

			if (_advertisingManager != null && _advertisingManager.HandleBackKey())
			{
				return true;
			}

			if (_popup != null && _popup.HandleBackKey())
			{
				return true;
			}

			if (Exhange != null)
			{
				CloseExchange();
				return true;
			}

			if (SettingsScreen != null && SettingsScreen.HandleBackKey())
			{
				return true;
			}

			if (PlayStage != null && PlayStage.HandleBackKey())
			{
				return true;
			}

			if (Lobby != null && Lobby.HandleBackKey())
			{
				return true;
			}

			return false;
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if (disposing)
			{
				// Disposes the default rasterizer state created in the constructor.
				RenderSupport.DefaultRasterizerState.Dispose();
			}
		}

		/// <summary>
		/// While an action is pending, later calls are ignored. The wrapper clears the slot before
		/// running the action, so the action can register a new one.
		/// </summary>
		public void DoAfterConversionResolved(Action action)
		{
			if (_conversionResolvedAction != null)
			{
				return;
			}
			Action caction = () =>
				{
					_conversionResolvedAction = null;
					action();
				};
			_conversionResolvedAction = caction;
		}

		public void InvokeConversionResolved()
		{
			if (_conversionResolvedAction != null)
			{
				_conversionResolvedAction();
			}
		}

		protected override void OnUpdateFrame(GameTime time)
		{
			// The login screen and any forced-upgrade screen are updated every frame; everything
			// else waits until the login finishes.
			LoginScreen.Update(time);
			if (ForceUpgradeScreen != null)
			{
				ForceUpgradeScreen.Update(time);
			}
			if (!LoginScreen.IsFinished())
			{
				return;
			}
			if (_userInfoHolder != null)
			{
				_userInfoHolder.Update(time);
			}
			_challengeSystem.Update(time);
			// At most one queued popup is promoted per frame, and only when no popup is active.
			if (_popupQueue.Count > 0 && _popup == null)
			{
				ShowPopup(_popupQueue.Dequeue());
			}
			if (_personalOfferScreen != null)
			{
				_personalOfferScreen.Update(time);
			}
			if (_popup != null)
			{
				_popup.Update(time);
			}
			// Only one main screen is updated, checked in the order exchange, playing intro video,
			// settings, race, lobby; overlays below are updated every frame.
			if (Exhange != null)
			{
				Exhange.Update(time);
			}
			else if (IntroVideoScreen != null && IntroVideoScreen.IsPlaying)
			{
				IntroVideoScreen.Update(time);
			}
			else if (SettingsScreen != null)
			{
				SettingsScreen.Update(time);
			}
			else if (PlayStage != null)
			{
				PlayStage.Update(time);
			}
			else
			{
				Lobby.Update(time);
			}
			if (_scheduledJobManager != null)
			{
				_scheduledJobManager.Update();
			}
			ToastsSystem.Update(time);
			if (Fogging != null)
			{
				Fogging.Update(time);
			}
			Loading.Update(time);
			_soundsCommon.Update(time);
			base.OnUpdateFrame(time);
		}

		protected override void OnRenderFrame(GameTime time, Batcher batcher)
		{
			// The frame is cleared to black before any layer is drawn.
			base.GraphicsDevice.Clear(ClearPlane.All, Color.Black, 0f, 0);
			// Until login finishes, only the login screen and any forced-upgrade screen drawn over
			// it are rendered.
			if (!LoginScreen.IsFinished())
			{
				LoginScreen.Draw(time, batcher);
				if (ForceUpgradeScreen != null)
				{
					ForceUpgradeScreen.Draw(time, batcher);
				}
				return;
			}
			// One main screen is drawn, checked in the order exchange, settings, playing intro
			// video, race, lobby. Overlays follow in order, with the loading screen last, so each
			// later layer covers the earlier ones.
			if (Exhange != null)
			{
				Exhange.Draw(time, batcher);
			}
			else if (SettingsScreen != null)
			{
				SettingsScreen.Draw(time, batcher);
			}
			else if (IntroVideoScreen != null && IntroVideoScreen.IsPlaying)
			{
				IntroVideoScreen.Draw(time, batcher);
			}
			else if (PlayStage != null)
			{
				PlayStage.Draw(time, batcher);
			}
			else if (Lobby != null)
			{
				Lobby.Draw(time, batcher);
			}
			if (Fogging != null)
			{
				Fogging.Draw(time, batcher);
			}
			if (ToastsSystem != null)
			{
				ToastsSystem.Draw(time, batcher);
			}
			if (_personalOfferScreen != null)
			{
				_personalOfferScreen.Draw(time, batcher);
			}
			if (_popup != null)
			{
				_popup.Draw(time, batcher);
			}
			Loading.Draw(time, batcher);
			base.OnRenderFrame(time, batcher);
		}

		private void OnTranslated(AbstractTouchEvent e)
		{
			// The login screen receives every event, even after it finishes; before that only the
			// forced-upgrade screen gets the event as well.
			LoginScreen.SendEvent(e);
			if (!LoginScreen.IsFinished())
			{
				if (ForceUpgradeScreen != null)
				{
					ForceUpgradeScreen.SendEvent(e);
				}
				return;
			}
			// A spinning loader blocks all other input.
			if (Loading.IsSpinning)
			{
				return;
			}
			// Toasts see every event; after that, only the topmost open screen gets it, checked in
			// the order popup, personal offer, exchange, settings, intro video, race, lobby.
			ToastsSystem.SendEvent(e);
			if (_popup != null)
			{
				_popup.SendEvent(e);
			}
			else if (_personalOfferScreen != null)
			{
				_personalOfferScreen.SendEvent(e);
			}
			else if (Exhange != null)
			{
				Exhange.SendEvent(e);
			}
			else if (SettingsScreen != null)
			{
				SettingsScreen.SendEvent(e);
			}
			else if (IntroVideoScreen != null && IntroVideoScreen.IsPlaying)
			{
				IntroVideoScreen.SendEvent(e);
			}
			else if (PlayStage != null)
			{
				PlayStage.SendEvent(e);
			}
			else
			{
				Lobby.SendEvent(e);
			}
		}

		/// <summary>
		/// The upgrade screen is updated every frame and gets input and drawing only while the
		/// login screen has not finished.
		/// </summary>
		public void ShowUpgrade(Screen screen)
		{
			ForceUpgradeScreen = screen;
		}

		public void HideUpgrade()
		{
			ForceUpgradeScreen = null;
		}
	}
}
