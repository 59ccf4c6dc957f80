/*
 * Builds the Autofac container that supplies the game's shared services. A platform subclass
 * passes its file system, launch options store and advertising manager to the constructor and
 * implements PlatformInitialize. Initialize stores the game, lets the subclass register platform
 * types, adds the shared registrations and then builds the container. The shared registrations
 * come after the platform ones, so under Autofac's last-registration-wins default they become the
 * default for any service both register. Resolve only works once Initialize has run, because the
 * container is created there.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Autofac;
using Pulse;
using Pulse.Content;
using BelviRen.Advertising;
using BelviRen.Challenge;
using BelviRen.Common.Portable.Social.Analytics;
using BelviRen.Common.Portable.Social.Services;
using BelviRen.Downloading.Icons;
using BelviRen.Common;
using BelviRen.Common.MVC;
using BelviRen.Downloading;
using BelviRen.Lobby;
using BelviRen.Menu;
using BelviRen.Network;
using BelviRen.Notifications;
using BelviRen.Payments;
using BelviRen.Payments.Exceptions;
using BelviRen.Scheduler;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.FileSystem;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;
using Game = Pulse.Game;

namespace BelviRen
{
    public abstract class Bootstrapper
    {
        /// <summary>
        /// Supplied by the platform subclass and registered into the container as ready-made
        /// instances, not built by it.
        /// </summary>
        private readonly ILocalFileSystem _fileSystem;
        private readonly ILaunchOptionsStore _launchOptionsStore;
        private readonly AdvertisingManager _advertisingManager;

        /// <summary>
        /// Assigned before any registration, because the shared registrations read this property
        /// rather than the method argument.
        /// </summary>
        public BelviRenGame Game { get; private set; }

        /// <summary>
        /// Null until Initialize has built it; Resolve dereferences it directly.
        /// </summary>
        private IContainer _container;

        /// <summary>
        /// Receives the same builder that the shared registrations use afterwards. A platform
        /// registration of a service that is also registered below is overridden by the later one.
        /// </summary>
        protected abstract void PlatformInitialize(ContainerBuilder builder);

        protected Bootstrapper(ILocalFileSystem fileSystem, ILaunchOptionsStore launchOptionsStore, AdvertisingManager advertisingManager)
        {
            _fileSystem = fileSystem;
            _launchOptionsStore = launchOptionsStore;
            _advertisingManager = advertisingManager;
        }

        public void Initialize(BelviRenGame game)
        {
            var builder = new ContainerBuilder();

            Game = game;

            // Platform registrations must come first: reordering these calls would let platform
            // types replace the shared defaults instead of the other way round.
            PlatformInitialize(builder);

            Initialize(builder, game);

            // Build is the last step; once the container exists, registrations made on this
            // builder no longer affect it.
            _container = builder.Build();
        }

        private void Initialize(ContainerBuilder builder, BelviRenGame game)
        {
            // One game object answers all five service types; ExternallyOwned keeps the container
            // from disposing it when the container itself is disposed.
            builder.RegisterInstance(Game)
                .As<Pulse.Game>()
                .As<BelviRen.BelviRenGame>()
                .As<ILoadingScreen>()
                .As<IScreenShower>()
                .As<IFoggingScreen>()
                .ExternallyOwned();

            builder.RegisterInstance(Game.Platform.GameThreadEnvironment);
            builder.RegisterInstance(game.ContentManager).As<IContentManager>();
            // InstancePerLifetimeScope gives one instance per scope. Resolve uses the root
            // container, so each such type resolved through it behaves as a single shared
            // instance.
            builder.RegisterType<MenuNodesFactory>().InstancePerLifetimeScope();
            builder.RegisterType<ResourceProvider>().InstancePerLifetimeScope();
            builder.RegisterType<LobbyStage>().AsSelf().InstancePerLifetimeScope();
            // Scans the assembly holding BaseAsyncOperation and registers each type assignable to
            // IAsyncOperation as itself, with the default per-dependency lifetime, so each resolve
            // creates a new operation.
            builder.RegisterAssemblyTypes(typeof(BelviRen.Social.Operations.BaseAsyncOperation).GetTypeInfo().Assembly)
                .AssignableTo<IAsyncOperation>();
            builder.RegisterType<GiftSchedulingConfig>().InstancePerLifetimeScope();
            // Should GetGiftOperation also be matched by the scan above, this later registration
            // becomes its default and adds IGiftReceiver and a per-scope lifetime, so one instance
            // serves both services.
            builder.RegisterType<GetGiftOperation>().AsSelf().As<IGiftReceiver>().InstancePerLifetimeScope();
            builder.RegisterType<GiftScheduledOperation>().InstancePerLifetimeScope();

            builder.RegisterType<SettingsManager>().As<ISettingsManager>().InstancePerLifetimeScope();
            builder.RegisterType<FileSystemLock>().As<IFileSystemLock>().InstancePerLifetimeScope();
            builder.RegisterType<HttpClientParams>().SingleInstance();
            builder.RegisterInstance(_launchOptionsStore).As<ILaunchOptionsStore>().ExternallyOwned();
            // This service and ClientEventsSender below are both exposed as BaseApiService:
            // resolving BaseApiService alone yields the later one, while
            // IEnumerable<BaseApiService> yields both.
            builder.RegisterType<AuthorizationApiService>().As<AuthorizationApiService>().As<BaseApiService>().InstancePerLifetimeScope();
            builder.RegisterType<GameApiService>().InstancePerLifetimeScope();
            builder.RegisterType<JsonSerializer>().As<JsonSerializer>().As<IJsonSerializer>().InstancePerLifetimeScope();
            builder.RegisterType<FormSerializer>().As<FormSerializer>().As<IFormSerializer>().InstancePerLifetimeScope();
            // Within a scope one AuthorizationHolder instance answers both interfaces, so the
            // session holder and the authorization holder are the same object.
            builder.RegisterType<AuthorizationHolder>().As<IAuthorizationHolder>().As<ISessionHolder>().InstancePerLifetimeScope();
            builder.RegisterType<GoogleAnalyticsStub>().As<IGoogleAnalytics>().SingleInstance();
            builder.RegisterType<BelviRenAnalyticsService>().As<IAnalyticsService>().SingleInstance();
            builder.RegisterType<ClientProperties>().As<IClientProperties>().InstancePerLifetimeScope();
            builder.RegisterInstance(_fileSystem).As<ILocalFileSystem>();
            builder.RegisterType<ClientEventsSender>().As<ClientEventsSender>().As<BaseApiService>().InstancePerLifetimeScope();
            builder.RegisterType<ClientEventsTracker>().As<IClientEventsTracker>().InstancePerLifetimeScope();

            const string apiKey = "YOUR_API_KEY";

            // The TypedParameter hands apiKey to the SilentCrashSender constructor parameter of
            // type string; the other constructor parameters are still resolved from the container.
            builder.RegisterType<SilentCrashSender>().As<ISilentCrashSender>()
                .InstancePerLifetimeScope()
                .WithParameter(new TypedParameter(typeof(string), apiKey));

            builder.RegisterType<SilentCrashTracker>().As<ISilentCrashTracker>()
                .InstancePerLifetimeScope();

            builder.RegisterType<LocalNotificationStore>().As<LocalNotificationStore>().InstancePerLifetimeScope();

            builder.RegisterType<InvitationService>().As<IInvitationService>().InstancePerLifetimeScope();       

            // Registered under its concrete type, so consumers must ask for Dictionary<string,
            // Type> exactly. Several codes share an exception type: four map to
            // FinishPaymentTransactionException and two map to SocialAuthenticationException.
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
                {"E_SCOREBOARD_ALREADY_COLLECTED", typeof(ScoreboardAlreadyCollectedException)}
            }).As<Dictionary<string, Type>>();
            builder.RegisterType<ScoreBoardHolder>().As<IScoreBoardHolder>().InstancePerLifetimeScope();
            builder.RegisterType<SocialService>().As<ISocialService>().InstancePerLifetimeScope();
            builder.RegisterType<UserInfoHolder>().As<IUserInfoHolder>().SingleInstance();

            //operations
            builder.RegisterType<OperationExecutor>().As<IOperationExecutor>().ExternallyOwned();
            builder.RegisterType<ConfigStore>().As<IConfigStore>().ExternallyOwned();
            builder.RegisterType<ConfigManager>().InstancePerLifetimeScope();
            builder.RegisterType<DownloadManager>().As<IDownloadManager>().InstancePerLifetimeScope();
            builder.RegisterType<DownloadHistory>().As<IDownloadHistory>().InstancePerLifetimeScope();
            // Without a lifetime clause, this type and DownloadingParams below are created anew on
            // every resolve.
            builder.RegisterType<ScrollIconDownloader>();
            builder.RegisterType<FileDownloader>().InstancePerLifetimeScope();
            builder.RegisterType<DownloadingParams>().As<IDownloadingParams>();
            builder.RegisterType<CurrentDownloadsList>().As<IDownloadsList>().InstancePerLifetimeScope();
            builder.RegisterType<UserAvatarProvider>().As<IUserAvatarProvider>().InstancePerLifetimeScope();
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
            builder.RegisterType<PaymentService>().As<BelviRen.Payments.IPaymentService>().InstancePerLifetimeScope();
            builder.RegisterType<PaymentSituationsFacade>().As<IPaymentSituationsFacade>().InstancePerLifetimeScope();
            builder.RegisterType<PaymentPageHolder>().As<IPaymentPageHolder>().InstancePerLifetimeScope();
            builder.RegisterType<ToastsSystem>().InstancePerLifetimeScope();
            builder.RegisterType<ChallengeSystem>().InstancePerLifetimeScope();
            builder.RegisterType<ScheduledJobManager>().InstancePerLifetimeScope();
            builder.RegisterType<RivalsHolder>().InstancePerLifetimeScope();

            // SingleInstance shares one TopPanel across the root container and every child scope,
            // unlike the per-scope types above.
            builder.RegisterType<TopPanel>().SingleInstance();
            builder.RegisterInstance(_advertisingManager).SingleInstance();
        }

        /// <summary>
        /// Only valid after Initialize; before that _container is null and this call throws.
        /// </summary>
        public T Resolve<T>()
        {
            return _container.Resolve<T>();
        }
    }
}
