/*
 * Builds the game's Autofac dependency container and then serves as the lookup point for objects.
 * Initialize records the game, lets the platform subclass register its own services, adds the
 * shared registrations (game roles, networking, payments, analytics, downloading, screens), and
 * only then builds the container. The Resolve overloads forward to that container and throw
 * BootstrapperNotInitializedException until it exists. The touch-panel and coordinate-system
 * helpers do not use the container, and the coordinate-system provider is cached in a field that
 * the container registration also reads, so both routes return the same object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autofac;
using Autofac.Core;
using Pulse;
using Pulse.Content;
using Pulse.Input;
using Pulse.MVC;
using Pulse.Platform;
using BelviRen.Advertising;
using BelviRen.Challenge;
using BelviRen.Common;
using BelviRen.Common.Advertising;
using BelviRen.Common.Common;
using BelviRen.Common.Contests;
using BelviRen.Common.Downloading.Icons;
using BelviRen.Common.Downloading.Loaders;
using BelviRen.Common.InApp;
using BelviRen.Common.Lobby.SpinToWin.Classic;
using BelviRen.Common.MVC;
using BelviRen.Common.PersonalOffers;
using BelviRen.Common.Portable.Social.Analytics;
using BelviRen.Common.Portable.Social.Services;
using BelviRen.Common.Social.Analytics;
using BelviRen.Common.Social.Operations;
using BelviRen.Common.Social.Operations.InApps;
using BelviRen.Common.Social.Operations.PersonalOffers;
using BelviRen.Common.Utils;
using BelviRen.Downloading;
using BelviRen.Downloading.Icons;
using BelviRen.Lobby;
using BelviRen.Lobby.Challenge;
using BelviRen.Lobby.Exchange;
using BelviRen.Lobby.Shop;
using BelviRen.Menu;
using BelviRen.Network;
using BelviRen.Network.Api.Contests;
using BelviRen.Network.Api.InApp;
using BelviRen.Network.Utils;
using BelviRen.Notifications;
using BelviRen.Payments;
using BelviRen.Payments.Exceptions;
using BelviRen.Play;
using BelviRen.Play.Hud;
using BelviRen.Play.Hud.GasStation;
using BelviRen.Play.Hud.Popups;
using BelviRen.Scheduler;
using BelviRen.Settings;
using BelviRen.Social.Analytics;
using BelviRen.Social.FileSystem;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;
using RequestSettings = BelviRen.Network.Http.RequestSettings;

namespace BelviRen
{
	/// <summary>
	/// Subclasses supply platform-specific registrations through PlatformInitialize; everything
	/// else is registered here.
	/// </summary>
	public abstract class Bootstrapper
	{
		private readonly ILocalFileSystem _fileSystem;
		private readonly ILaunchOptionsStore _launchOptionsStore;
		private readonly AdvertisingManager _advertisingManager;
		/// <summary>
		/// Stays null until Initialize finishes building, which is what the Resolve guards test
		/// for.
		/// </summary>
		private IContainer _container;
		/// <summary>
		/// Protected so a subclass can assign its own provider before first use;
		/// ResolveCoordinateSystemInfoProvider then returns that object instead of creating one.
		/// </summary>
		protected ICoordinateSystemInfoProvider _coordinateSystemInfoProvider;

		protected Bootstrapper(ILocalFileSystem fileSystem, ILaunchOptionsStore launchOptionsStore, AdvertisingManager advertisingManager)
		{
			_fileSystem = fileSystem;
			_launchOptionsStore = launchOptionsStore;
			_advertisingManager = advertisingManager;
		}

		public BelviRenGame Game { get; private set; }

		/// <summary>
		/// Game is assigned before any registration because the private Initialize reads
		/// Game.Platform and Game.GameView while registering.
		/// </summary>
		public void Initialize(BelviRenGame game)
		{
			var builder = new ContainerBuilder();

			Game = game;

			// Platform registrations run first; Autofac makes the last registration of a service
			// its default, so a shared registration below wins over a platform one for the same
			// service.
			PlatformInitialize(builder);

			Initialize(builder, game);

			// Resolve works only after this line; calling Resolve from inside PlatformInitialize
			// or a registration step throws BootstrapperNotInitializedException.
			_container = builder.Build();
		}

		/// <summary>
		/// Needs no container, so it can be called before Initialize; subclasses may override it to
		/// supply a different panel.
		/// </summary>
		public virtual TouchPanel ResolveTouchPanel(IPlatform platform)
		{
			return platform.TouchPanel;
		}

		/// <summary>
		/// Creates the provider on the first call and caches it, so the gameView passed on later
		/// calls is ignored.
		/// </summary>
		public virtual ICoordinateSystemInfoProvider ResolveCoordinateSystemInfoProvider(IGameView gameView)
		{
			if (_coordinateSystemInfoProvider == null)
			{
				_coordinateSystemInfoProvider = new CoordinateSystemInfoProvider(gameView);
			}
			return _coordinateSystemInfoProvider;
		}

		protected abstract void PlatformInitialize(ContainerBuilder builder);

		/// <summary>
		/// Registrations without a lifetime call give a new object on every resolution (PlayStage,
		/// screens, popups); InstancePerLifetimeScope and SingleInstance ones are shared, and since
		/// Resolve always uses the root container, scoped ones act as one per container.
		/// </summary>
		private void Initialize(ContainerBuilder builder, BelviRenGame game)
		{
			builder.RegisterInstance(this).As<Bootstrapper>();
			// One game object fills all these roles; ExternallyOwned keeps the container from
			// disposing it.
			builder.RegisterInstance(Game)
				.As<Game>()
				.As<BelviRenGame>()
				.As<ILoadingScreen>()
				.As<IScreenShower>()
				.As<IFoggingScreen>()
				.As<IStageController>()
				.As<IConversionResolver>()
				.As<IForcedUpgradeShower>()
				.ExternallyOwned();

			builder.RegisterInstance(Game.Platform.GameThreadEnvironment);
			builder.RegisterInstance(game.ContentManager).As<IContentManager>();
			builder.RegisterType<MenuNodesFactory>().InstancePerLifetimeScope();
			builder.RegisterType<ResourceProvider>().InstancePerLifetimeScope();
			builder.RegisterInstance(game.GameView).As<IGameView>();

			builder.RegisterType<LobbyStage>().AsSelf().InstancePerLifetimeScope();
			builder.RegisterType<PlayStage>().AsSelf();
			// Registers every concrete type in the assembly that holds BaseAsyncOperation which
			// implements IAsyncOperation, each under its own type and created fresh per
			// resolution.
			builder.RegisterAssemblyTypes(typeof(BaseAsyncOperation).GetTypeInfo().Assembly).AssignableTo<IAsyncOperation>();
			builder.RegisterType<GiftSchedulingConfig>().InstancePerLifetimeScope();
			builder.RegisterType<GetGiftOperation>().AsSelf().As<IGiftReceiver>().InstancePerLifetimeScope();
			builder.RegisterType<GiftScheduledOperation>().InstancePerLifetimeScope();
			builder.RegisterType<PersonalOfferSchedulingConfig>().AsSelf();
			builder.RegisterType<PersonalOffersScheduledOperation>().InstancePerLifetimeScope();
			builder.RegisterType<SettingsManager>().As<ISettingsManager>().InstancePerLifetimeScope();
			builder.RegisterType<FileSystemLock>().As<IFileSystemLock>().InstancePerLifetimeScope();
			builder.RegisterType<RequestSettings>().As<BelviRen.Network.Http.IRequestSettings>().InstancePerLifetimeScope();

			builder.RegisterInstance(_launchOptionsStore).As<ILaunchOptionsStore>().ExternallyOwned();
			// Exposing it as BaseApiService too makes it the object handed out wherever
			// BaseApiService is requested.
			builder.RegisterType<AuthorizationApiService>().As<AuthorizationApiService>().As<BaseApiService>().InstancePerLifetimeScope();
			builder.RegisterType<GameApiService>().InstancePerLifetimeScope();
			builder.RegisterType<JsonSerializer>().AsSelf().As<IJsonSerializer>().InstancePerLifetimeScope();
			builder.RegisterType<FormSerializer>().AsSelf().As<IFormSerializer>().InstancePerLifetimeScope();
			// Within a scope the same holder instance answers both IAuthorizationHolder and
			// ISessionHolder, so session data set through one is seen through the other.
			builder.RegisterType<AuthorizationHolder>().As<IAuthorizationHolder>().As<ISessionHolder>().InstancePerLifetimeScope();

			builder.RegisterType<GoogleAnalyticsStub>().As<IGoogleAnalytics>().SingleInstance();
			builder.RegisterType<BelviRenAnalyticsService>().As<IAnalyticsService>().SingleInstance();

			builder.RegisterType<ClientProperties>().As<IClientProperties>().InstancePerLifetimeScope();
			builder.RegisterInstance(_fileSystem).As<ILocalFileSystem>();
			builder.RegisterType<ClientEventsTracker>().As<IClientEventsTracker>();
			builder.RegisterType<GenericClientEventFormatter>().AsSelf();
			builder.RegisterType<SpecificClientEventFormatter>().AsSelf();
			builder.RegisterType<GenericClientEventsSender>().AsSelf();
			builder.RegisterType<SpecificClientEventsSender>().AsSelf();
			// The TypedParameter supplies this string to whichever SilentCrashSender constructor
			// parameter is of type string.
			builder.RegisterType<SilentCrashSender>().WithParameter(new TypedParameter(typeof(string), "YOUR_SILENT_CRASH_API_KEY")).As<ISilentCrashSender>().InstancePerLifetimeScope();
			builder.RegisterType<SilentCrashTracker>().As<ISilentCrashTracker>().InstancePerLifetimeScope();
			builder.RegisterType<LocalNotificationStore>().As<LocalNotificationStore>().InstancePerLifetimeScope();
			builder.RegisterType<InvitationService>().As<IInvitationService>().InstancePerLifetimeScope();

			// Registered as the concrete Dictionary type, so only dependencies declared as
			// Dictionary<string, Type> receive it. Several codes share one exception type. A
			// duplicate key would make the initializer throw when Initialize runs.
			builder.RegisterInstance(new Dictionary<string, Type>
			{
				{"E_SESSION_EXPIRED", typeof(SessionExpiredException)},
				{"E_SOCIAL_NOT_AUTHORIZED", typeof(SocialAuthenticationException)},
				{"E_SOCIAL_AUTHENTICATION_FAILED", typeof(SocialAuthenticationException)},
				{"E_AUTHORIZATION_KEY_NOT_FOUND", typeof(AuthorizationKeyNotFoundException)},
				{"E_PAYMENT_OPTION_UNAVALABLE", typeof(StartPaymentTransactionException)},
				{"E_UNKNOWN_PURCHASE_PLATFORM", typeof(FinishPaymentTransactionException)},
				{"E_TRANSACTION_NOT_FOUND", typeof(FinishPaymentTransactionException)},
				{"E_INCORRECT_PRODUCT", typeof(FinishPaymentTransactionException)},
				{"E_INCORRECT_PURCHASE_DATA", typeof(FinishPaymentTransactionException)},
				{"E_VERIFY_LATER", typeof(VerifyTransactionLaterException)},
				{"E_DIFFERENT_SOCIAL_ID", typeof(DifferentSocialIdException)},
				{"E_SCOREBOARD_ALREADY_COLLECTED", typeof(ScoreboardAlreadyCollectedException)},
			}).As<Dictionary<string, Type>>();

			builder.RegisterType<ScoreBoardHolder>().As<IScoreBoardHolder>().InstancePerLifetimeScope();
			builder.RegisterType<SocialService>().As<ISocialService>().InstancePerLifetimeScope();
			builder.RegisterType<UserInfoHolder>().As<IUserInfoHolder>().SingleInstance();
			// ExternallyOwned with no lifetime: each resolution builds a new executor and the
			// container never disposes it.
			builder.RegisterType<OperationExecutor>().As<IOperationExecutor>().ExternallyOwned();
			builder.RegisterType<Scoreboard>().As<Scoreboard>();
			// Same rule as the executor: a new store per resolution, not disposed by the
			// container.
			builder.RegisterType<ConfigStore>().As<IConfigStore>().ExternallyOwned();
			builder.RegisterType<ConfigManager>().InstancePerLifetimeScope();
			builder.RegisterType<DownloadManager>().As<IDownloadManager>().InstancePerLifetimeScope();
			builder.RegisterType<ScrollIconDownloader>();
			builder.RegisterType<FileDownloader>().InstancePerLifetimeScope();
			builder.RegisterType<DownloadingParams>().As<IDownloadingParams>();
			builder.RegisterType<CurrentDownloadsList>().As<IDownloadsList>().InstancePerLifetimeScope();
			builder.RegisterType<AvatarCache>().As<IAvatarCache>().InstancePerLifetimeScope();
			builder.RegisterType<ScoreBoardSocialInfo>().As<IScoreBoardSocialInfo>().InstancePerLifetimeScope();
			builder.RegisterType<ConfigProvider>().InstancePerLifetimeScope();
			builder.RegisterType<GiftApiService>().InstancePerLifetimeScope();
			builder.RegisterType<GiftService>().As<IGiftService>().InstancePerLifetimeScope();
			builder.RegisterType<RateUsHandler>().As<IRateUsHandler>().InstancePerLifetimeScope();
			builder.RegisterType<InstallationTracker>().As<IInstallationTracker>().InstancePerLifetimeScope();
			builder.RegisterType<InstallationTrackingSettings>().InstancePerLifetimeScope();
			builder.RegisterType<AppSettings>().As<IAppSettings>().InstancePerLifetimeScope();
			builder.RegisterType<PushApiService>().InstancePerLifetimeScope();
			builder.RegisterType<PaymentApiService>().InstancePerLifetimeScope();
			builder.RegisterType<PaymentPageService>().As<IPaymentPageService>().InstancePerLifetimeScope();
			builder.RegisterType<PaymentService>().As<IPaymentService>().InstancePerLifetimeScope();
			builder.RegisterType<PaymentSituationsFacade>().As<IPaymentSituationsFacade>().InstancePerLifetimeScope();
			builder.RegisterType<PaymentPageHolder>().As<IPaymentPageHolder>().InstancePerLifetimeScope();
			builder.RegisterType<ToastsSystem>().InstancePerLifetimeScope();
			builder.RegisterType<ChallengeSystem>().InstancePerLifetimeScope();
			builder.RegisterType<ScheduledJobManager>().InstancePerLifetimeScope();
			builder.RegisterType<RivalsHolder>().InstancePerLifetimeScope();
			builder.RegisterType<TopPanel>().SingleInstance();
			builder.RegisterType<ContestsApiService>().InstancePerLifetimeScope();
			builder.RegisterType<ContestService>().InstancePerLifetimeScope();
			builder.RegisterType<RunningContestsTracker>().InstancePerLifetimeScope();
			builder.RegisterType<OperationsQueue>().InstancePerLifetimeScope();
			builder.RegisterType<PersonalOfferManager>().As<IPersonalOffersManager>().InstancePerLifetimeScope();
			builder.RegisterType<ContestsInfoHolder>().As<IContestsInfoHolder>().InstancePerLifetimeScope();
			builder.RegisterType<PaymentPageResourceLoader>().As<IPaymentPageResourceLoader>().InstancePerLifetimeScope();
			builder.RegisterType<PersonalOfferResourceLoader>().As<IPersonalOfferResourceLoader>().InstancePerLifetimeScope();
			builder.RegisterType<ContentCache>().As<IContentCache>().InstancePerLifetimeScope();
			builder.RegisterType<DownloadHelper>().InstancePerLifetimeScope();

			builder.RegisterType<DownloadResourceLoader>().As<IDownloadResourceLoader>().InstancePerLifetimeScope();
			builder.RegisterType<GenericEventsFactory>().As<IGenericEventsFactory>();

			// The manager passed to the constructor is returned for every request.
			builder.RegisterInstance(_advertisingManager).SingleInstance();

			builder.RegisterType<ChallengeScreen>().AsSelf();
			builder.RegisterType<HudPanel>().AsSelf();
			builder.RegisterType<SettingsScreen>().AsSelf();
			builder.RegisterType<CurrencyPopup>().AsSelf();
			builder.RegisterType<ExchangeScreen>().AsSelf();
			// These concrete screens and controllers are registered only under their base types,
			// so asking the container for the concrete type itself fails.
			builder.RegisterType<ShopScreen>().As<ShopScreenBase>();
			builder.RegisterType<GasStationScreen>().As<GasStationScreenBase>();
			builder.RegisterType<SpinToWinControllerClassic>().As<SpinToWinControllerBase>();
			builder.RegisterType<SpinToWinViewClassic>().As<SpinToWinViewBase>();
			// Goes through the cached provider, so the container and direct callers of
			// ResolveCoordinateSystemInfoProvider share one instance; Game is read when the lambda
			// runs, not at registration.
			builder.Register(b => ResolveCoordinateSystemInfoProvider(Game.GameView)).As<ICoordinateSystemInfoProvider>();

			builder.RegisterType<InAppResourceLoader>().As<IInAppResourceLoader>();
			// A single InAppService instance answers all three interfaces.
			builder.RegisterType<InAppService>().As<IInAppService>().As<IInAppActionRegistrator>().As<IFlowRunner>().SingleInstance();
			builder.RegisterType<InAppApiService>().AsSelf();
			builder.RegisterType<InAppPopup>().As<IInAppPopup>();
			builder.RegisterType<InAppsSchedulingConfig>().AsSelf();
			builder.RegisterType<InAppsScheduledOperation>().AsSelf();
			builder.RegisterType<RaceEndInterstitialShower>().AsSelf();
			builder.RegisterType<LoadingHandler>().As<ILoadingHandler>().SingleInstance();
			builder.RegisterType<GasStationLabelScreen>().AsSelf();
			builder.RegisterType<UrlProvider>().As<IUrlProvider>();
			// The locales the game has content for are the languages it describes.
			builder.RegisterInstance(new LocalizationProvider(EnumEx.GetDescriptions<Language>().ToArray()));
			builder.RegisterType<ContinuePopup>().AsSelf();
		}

		/// <summary>
		/// Every Resolve overload checks the container first, so they all fail the same way before
		/// Initialize.
		/// </summary>
		public T Resolve<T>()
		{
			if (_container == null)
			{
				throw new BootstrapperNotInitializedException();
			}
			return _container.Resolve<T>();
		}

		public object Resolve(Type type)
		{
			if (_container == null)
			{
				throw new BootstrapperNotInitializedException();
			}
			return _container.Resolve(type);
		}

		/// <summary>
		/// The parameters go to Autofac for this resolution only, for example to supply constructor
		/// arguments the container cannot provide.
		/// </summary>
		public T Resolve<T>(params Parameter[] parameters)
		{
			if (_container == null)
			{
				throw new BootstrapperNotInitializedException();
			}
			return _container.Resolve<T>(parameters);
		}
	}

	/// <summary>
	/// Its message points callers to the bootstrapper methods that work without the container, such
	/// as ResolveTouchPanel and ResolveCoordinateSystemInfoProvider.
	/// </summary>
	public class BootstrapperNotInitializedException : Exception
	{
		public BootstrapperNotInitializedException()
			: base(
				"Sorry, but at this point bootstrapper is not yet initialized, you cannot use Resolve method here. Try to use other bootstrapper provided methods to resolve the dependency.")
		{
		}
	}
}
