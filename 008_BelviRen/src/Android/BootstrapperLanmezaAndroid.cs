/*
 * Registers the Android and Lanmeza implementations of the game's services in an Autofac
 * container. The constructor only stores objects the activity has already built. The
 * PlatformInitialize override adds those objects to the builder as instances and registers the
 * remaining services by type. Registrations marked InstancePerLifetimeScope share one instance per
 * scope, and the rest get a new instance on every resolve. It ends by scanning three assemblies
 * for IAsyncOperation types.
 */
using System.Reflection;
using Android.App;
using Android.Gms.Common.Apis;
using Android.Gms.Games;
using Autofac;
using InAppBilling.Android;
using BelviRen.Advertising;
using BelviRen.Common;
using BelviRen.Common.Portable;
using BelviRen.Dev;
using BelviRen.Downloading.Icons;
using BelviRen.Common.Downloading.Icons;
using BelviRen.Network;
using BelviRen.Notifications;
using BelviRen.Payments;
using BelviRen.Play;
using BelviRen.Play.Hud.Popups;
using BelviRen.Social;
using BelviRen.Social.Analytics;
using BelviRen.Social.FileSystem;
using BelviRen.Social.Operations;
using BelviRen.Social.Services;
using BelviRen.Social.Lanmeza;
using BelviRen.Lanmeza;
using BelviRen.LanmezaAndroid;
using BelviRen.LanmezaAndroid.Notifications;
using BelviRen.Android.Common;

namespace BelviRen.Android
{
  public class BootstrapperLanmezaAndroid : Bootstrapper
  {
    private readonly Activity _activity;
    private readonly IAppsFlyerService _androidAppsFlyer;
    private readonly IAppToAppCommunicator _appToAppCommunicator;
    private readonly LanmezaAuthConfig _lanmezaAuthConfig;
    private readonly GameCenterClient _gameCenterClient;

    public BootstrapperLanmezaAndroid( Activity activity,
      ILocalFileSystem localFileSystem,
      IAppsFlyerService androidAppsFlyer,
      ILaunchOptionsStore launchOptionsStore,
      IAppToAppCommunicator appToAppCommunicator,
      AdvertisingManager advertisingManager,
      LanmezaAuthConfig lanmezaAuthConfig, GameCenterClient gameCenterClient)
      : base( localFileSystem, launchOptionsStore, advertisingManager )
    {
      _activity = activity;
      _androidAppsFlyer = androidAppsFlyer;
      _appToAppCommunicator = appToAppCommunicator;
      _lanmezaAuthConfig = lanmezaAuthConfig;
      _gameCenterClient = gameCenterClient;
    }

    protected override void PlatformInitialize( ContainerBuilder builder )
    {
      // The one activity object is exposed as Activity, IPaymentActivity and IGameCenterActivity;
      // ExternallyOwned keeps Autofac from disposing it with the container, since the activity's
      // lifetime belongs to Android.
      builder.RegisterInstance( _activity ).As<Activity>().As<IPaymentActivity>().As<IGameCenterActivity>().ExternallyOwned();
      // RegisterInstance hands the same object to every scope, so all consumers share the
      // AppsFlyer service and game center client the activity created.
      builder.RegisterInstance( _androidAppsFlyer ).As<IAppsFlyerService>();
      builder.RegisterInstance(_gameCenterClient).As<GameCenterClient>();

      // Types registered with no lifetime call, such as the HTTP client factory and browser below,
      // are built anew on each resolve; per-scope ones are built once per scope.
      builder.RegisterType<AndroidDeviceInfoProvider>().As<IDeviceInfoProvider>().InstancePerLifetimeScope();
      builder.RegisterType<AndroidHttpClientFactory>().As<IHttpClientFactory>();
      builder.RegisterType<AndroidApplicationInfo>().As<IApplicationInfo>().InstancePerLifetimeScope();
      builder.RegisterType<AndroidBrowser>().As<IBrowser>();
      builder.RegisterType<AndroidMarket>().As<IStore>();

      // Registered only under its concrete type, so consumers must ask for
      // AndroidNotificationSettings itself rather than an interface.
      builder.RegisterInstance( new AndroidNotificationSettings( "YOUR_GCM_SENDER_ID" ) );
      builder.RegisterType<AndroidNotificationService>().As<INotificationsService>().InstancePerLifetimeScope();

      // The billing facade has no interface registration and is resolved by its concrete type, one
      // instance per scope.
      builder.RegisterType<BillingServiceFacade>().InstancePerLifetimeScope();
      builder.RegisterType<BillingService>().As<IBillingService>().InstancePerLifetimeScope();
      builder.RegisterType<AndroidTransactionManager>().As<ITransactionManager>().InstancePerLifetimeScope();
      builder.RegisterType<AndroidProdustStore>().As<IProductStore>().InstancePerLifetimeScope();
      builder.RegisterType<AndroidSharingSevice>().As<ISharingSevice>().InstancePerLifetimeScope();
      builder.RegisterType<AndroidGameCenter>().As<IGameCenter>().InstancePerLifetimeScope();
      builder.RegisterType<AndroidEmailSender>().As<IEmailSender>();
      builder.RegisterType<CryptoManager>().As<ICryptoManager>();
      builder.RegisterType<LoginScreen>().As<ILoginScreen>().InstancePerLifetimeScope();

      builder.RegisterType<ExceptionHandlerFacade>().As<IExceptionHandlerFacade>().InstancePerLifetimeScope();
      builder.RegisterType<LanmezaUIExceptionHandlerFacade>().As<IUIExceptionHandlerFacade>();

      // The config instance registered here is the same object the activity gave to the app-to-app
      // communicator, so both read the same app id and bundle id.
      builder.RegisterInstance( _lanmezaAuthConfig ).As<LanmezaAuthConfig>();
      builder.RegisterType<LanmezaAuthorizationService>().As<IAuthorizationService>().InstancePerLifetimeScope();

      builder.RegisterType<VibrateManager>().As<IVibrateManager>();

      builder.RegisterType<LanmezaSocialConnector>().As<ISocialConnector>();

      builder.RegisterType<LanmezaApiService>().As<ILanmezaApiService>();
      builder.RegisterType<LanmezaDownloadTaskCreator>().As<IDownloadTaskCreator>();
      builder.RegisterType<LanmezaUserAvatarProvider>().As<IUserAvatarProvider>().InstancePerLifetimeScope();

      // The popups are registered as their own types with no lifetime, so each resolve yields a
      // fresh popup.
      builder.RegisterType<LooserPopup>().As<LooserPopup>();
      builder.RegisterType<BragPopup>().As<BragPopup>();

      builder.RegisterType<LanmezaStartUpOperation>().As<IStartUpOperation>();
      // AndroidUserSettings needs an Activity in its constructor, which Autofac fills from the
      // activity instance registered above; each resolve makes a new wrapper and editor.
      builder.RegisterType<AndroidUserSettings>().As<IUserSettings>();
      // These two are registered only as concrete types, one per scope.
      builder.RegisterType<UserActivityScheduledOperation>().InstancePerLifetimeScope();
      builder.RegisterType<UserActivitySchedulingConfig>().InstancePerLifetimeScope();

      builder.RegisterType<IntroVideoScreen>().As<IIntroVideoScreen>().InstancePerLifetimeScope();

      // This is the same communicator MainActivity forwards its intents to, so tasks awaited by
      // resolved services are completed from OnNewIntent.
      builder.RegisterInstance( _appToAppCommunicator ).As<IAppToAppCommunicator>();

      // Registers every type in LanmezaLoginOperation's assembly that is assignable to
      // IAsyncOperation as itself, shared per scope.
      builder
        .RegisterAssemblyTypes( typeof( LanmezaLoginOperation ).Assembly )
        .AssignableTo<IAsyncOperation>()
        .InstancePerLifetimeScope();

      // These scanned operations carry no lifetime setting, so each resolve builds a new one; if
      // this assembly is the same as one scanned above, Autofac resolves with the later
      // registration.
      builder
        .RegisterAssemblyTypes( typeof( LoginStandAloneOperation ).Assembly )
        .AssignableTo<IAsyncOperation>();

      builder
        .RegisterAssemblyTypes( typeof( BeSocialOperation ).Assembly )
        .AssignableTo<IAsyncOperation>();
      }
  }
}
