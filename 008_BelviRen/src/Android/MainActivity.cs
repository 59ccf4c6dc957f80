/*
 * Hosts the game on Android and routes the activity life cycle into it. The constructor builds the
 * objects that need no context: the auth config, the app-to-app communicator, the launch options
 * store and file systems. OnCreate adds crash reporting, AppsFlyer and the game center client.
 * CreateGame then assembles advertising, the bootstrapper and BelviRenGame from all of these.
 * Life-cycle callbacks and results are raised as events for subscribers, and incoming intents go
 * to the game, the launch options store or the communicator.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common.Apis;
using Android.Net;
using Android.OS;
using Android.Widget;
using Pulse;
using Pulse.Platform;
using Pulse.Platform.Android;
using BelviRen.Advertising;
using BelviRen.Dev;
using BelviRen.Network;
using BelviRen.Social.Analytics;
using BelviRen.Social.FileSystem;
using BelviRen.Social.Services;
using BelviRen.Lanmeza;
using BelviRen.Android.Common;
using ScreenOrientation = Android.Content.PM.ScreenOrientation;

namespace BelviRen.Android
{
        /// <summary>
        /// SingleTask sends later launches to OnNewIntent on this instance; the two VIEW filters
        /// accept "ruderider" links from any host and "vb1007" replies from other apps.
        /// </summary>
        [Activity(Label = "RudeRider", MainLauncher = true, Theme = "@style/Theme.Splash", LaunchMode = LaunchMode.SingleTask, ConfigurationChanges = ConfigChanges.Orientation, ScreenOrientation = ScreenOrientation.Portrait, HardwareAccelerated = false)]
        [global::Android.App.IntentFilter(new[] { Intent.ActionView },
    DataScheme = "ruderider",
    DataHost = "*",
    Categories = new[] { Intent.CategoryDefault, Intent.CategoryBrowsable })]
    [IntentFilter(new[] { Intent.ActionView },
      Categories = new[] { Intent.CategoryBrowsable, Intent.CategoryDefault },
      DataScheme = "vb1007")]
  public class MainActivity : AndroidActivity, IPaymentActivity, IGameCenterActivity
  {
    // Static so other code can read visibility without the activity; true only between OnResume
    // and the next OnPause, OnStop or OnDestroy.
    public static bool IsVisible;

    private AndroidAppsFlyerService _appsFlyer;
    private BelviRenGame _game;

    private readonly ILaunchOptionsStore _launchOptionsStore;
    private readonly AndroidAppToAppCommunicator _appToAppCommunicator;
    private readonly LanmezaAuthConfig _lanmezaAuthConfig;

    private readonly ILocalFileSystem _localFileSystem;
    private readonly IDeviceFileSystem _deviceFileSystem;

    private AdvertisingManager _advertisingManager;

    private GameCenterClient _gameCenterClient;

    #region IPaymentActivity and IGameCenterActivity

    // Starting with an empty handler lets OnActivityResult raise it with no subscribers and no
    // null check.
    public event Action<int, Result, Intent> HandleActivityResult = ( x, y, z ) => {};

    public Activity AndroidActivity
    {
      get { return this; }
    }

    #endregion

    // Runs before OnCreate, so only objects that need no context are built here; logging gets its
    // file system now but is enabled in OnCreate.
    public MainActivity()
    {
      _lanmezaAuthConfig = new LanmezaAuthConfig( "1007" )
      {
        LanmezaAppId = "com.lanmeza.voip",
        BundleId = "YOUR_LANMEZA_BUNDLE_ID"
      };

      _launchOptionsStore = new LaunchOptionsStore();
      _appToAppCommunicator = new AndroidAppToAppCommunicator( _lanmezaAuthConfig );

      _launchOptionsStore = new LaunchOptionsStore();

      _deviceFileSystem = new AndroidDeviceFileSystem();
      // Local files are rooted at the Personal special folder.
      _localFileSystem = new LocalFileSystem( _deviceFileSystem, System.Environment.GetFolderPath( System.Environment.SpecialFolder.Personal ) );

      SolrivexLogManager.Initialize( _localFileSystem );
    }

    // Because of SingleTask, links and app replies arrive here; the game sees the link first, then
    // the communicator may complete a pending SendMessageAsync task.
    protected override void OnNewIntent( Intent intent )
    {
        ProcessAppLink(intent);
      _appToAppCommunicator.HandleIntent( intent );
      base.OnNewIntent( intent );
    }

    // Android delivers OnNewIntent before resuming, so a reply has already completed the task and
    // this cancel only ends an exchange that got no answer.
    protected override void OnPostResume()
    {
      base.OnPostResume();
      if ( _appToAppCommunicator != null )
      {
        _appToAppCommunicator.HandlePostResumeIntent();
      }
    }

    public override AndroidPlatformOptions CreatePlatformOptions()
    {
      return new AndroidPlatformOptions
      {
          ForcedOrientation = ForceOrientation.ForceLandscape,
      };
    }

    public override Game CreateGame( IPlatform platform )
    {
      // Relies on OnCreate having built the AppsFlyer service.
      _appsFlyer.TrackAppLaunch();

      _advertisingManager = new AdvertisingManager();
      _advertisingManager.Register( new AndroidChartboostProvider( this, "CHARTBOOST_APP_ID", "CHARTBOOST_APP_SIGNATURE" ) );
      _advertisingManager.Register( new AndroidZentezaProvider( this, "ZENTEZA_APP_ID" ) );
      // Both ad providers are registered before Init runs.
      _advertisingManager.Init();

      // Passes the objects built in the constructor and OnCreate so the container shares them
      // instead of making new ones.
      var bootstrapper = new BootstrapperLanmezaAndroid( this, _localFileSystem, _appsFlyer, _launchOptionsStore, _appToAppCommunicator, _advertisingManager, _lanmezaAuthConfig, _gameCenterClient );

        Dictionary<string, string> _migrationStageDictionary = new Dictionary<string, string>
        {
            {"RudeRiderProduction", "belviren-app-lanmeza"},
            {"RudeRiderStage", "belviren-stage-2"},
        };

      // The build number is the build_number meta-data of the app's manifest.
      var packageInfo = PackageManager.GetPackageInfo( PackageName, PackageInfoFlags.MetaData );
      // The ?. operator leaves buildNumber null when the manifest has no build_number entry.
      string buildNumber = packageInfo.ApplicationInfo.MetaData.Get( "build_number" )?.ToString();
      _game = new BelviRenGame( platform, bootstrapper, _migrationStageDictionary, buildNumber );

      // Set after the game is built and before Initialize, so anything reading NetworkConfig
      // during initialization sees this stage.
      NetworkConfig.SetStage("belviren-app-lanmeza");

      bootstrapper.Initialize( _game );

      return _game;
    }

    public override void OnBackPressed()
    {
      try
      {
        // When the game does not consume the back key, the user is asked to confirm; "Yes" runs
        // the default back behaviour, and "No" or cancelling keeps the app open.
        bool canHandle = _game.HandleBackKey();
        if ( canHandle == false )
        {
          var alert = new AlertDialog.Builder( this );

          alert.SetMessage( "Are you sure you want to exit?" );
          alert.SetTitle( "Exit Rude Rider?" );

          alert.SetPositiveButton( "Yes", ( s, e ) => OnBackPressedConfirmed() );
          alert.SetNegativeButton( "No", default( IDialogInterfaceOnClickListener ) );

          alert.SetCancelable( true );
          alert.Create().Show();
        }
      }
      catch ( Exception )
      {
        // Any exception, such as a back press before CreateGame has set _game, falls back to the
        // default back behaviour.
        base.OnBackPressed();
      }
    }

    private void OnBackPressedConfirmed()
    {
      base.OnBackPressed();
    }

    #region Activity life cycle

    private void ProcessIntent( Intent intent )
    {
        ProcessPush(intent);
    }

        private void ProcessPush(Intent intent)
        {
            try
            {
                // Only intents carrying a "notificationType" extra are recorded in the launch
                // options store; others pass through.
                if ( intent.HasExtra( "notificationType" ) )
                {
                    string notificationType = intent.Extras.GetString( "notificationType" );
                    
                    LaunchOptionsStoreEx.StoreFromNotification(_launchOptionsStore, notificationType);
                }
            }
            catch ( Exception )
            {
            }
        }

        void ProcessAppLink(Intent intent)
        {
            // Links arriving before CreateGame are dropped here; the launch intent in OnCreate
            // goes only through ProcessIntent.
            if (intent == null || _game == null)
                return;

            _game.HandleOpenUrl();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            // Logging is turned on first so the steps below can log, and turned off again in
            // OnDestroy.
            SolrivexLogManager.Enabled = true;

            ProcessIntent(Intent);
            AndroidCrashHandler.Initialize(this, "YOUR_HOCKEYAPP_APP_ID", _localFileSystem);

            // Built before base.OnCreate, unlike the game center client below.
            _appsFlyer = new AndroidAppsFlyerService(this, "YOUR_APPSFLYER_DEV_KEY");

            base.OnCreate(savedInstanceState);

            _gameCenterClient = new GameCenterClient(this, this);
            // Raised last, after every field OnCreate sets is in place.
            Created(savedInstanceState);
         
        }

        protected override void OnSaveInstanceState( Bundle outState )
    {
      base.OnSaveInstanceState( outState );
      StateSaved( outState );
    }

    protected override void OnActivityResult( int requestCode, Result resultCode, Intent data )
    {
      base.OnActivityResult( requestCode, resultCode, data );

      // Payment and game center listeners see the result first, then subscribers of Resulted.
      HandleActivityResult( requestCode, resultCode, data );
      Resulted( requestCode, resultCode, data );
    }

    protected override void OnStop()
    {
      base.OnStop();
      IsVisible = false;
      Stopped();

      // The game center client is disconnected on every stop.
      _gameCenterClient.Disconnect();
    }

    protected override void OnResume()
    {
      base.OnResume();

      if ( _advertisingManager != null )
      {
        _advertisingManager.OnResume();
      }

      IsVisible = true;
      Resumed();
    }

    protected override void OnPause()
    {
      base.OnPause();

      if ( _advertisingManager != null )
      {
        _advertisingManager.OnPause();
      }

      IsVisible = false;
      Paused();
    }

    protected override void OnDestroy()
    {
      SolrivexLogManager.Enabled = false;

      base.OnDestroy();
      IsVisible = false;
      Destroyed();
    }

    #endregion

    #region IAndroidActivity

    // Every life-cycle event starts with an empty handler, so the overrides above can raise it
    // with no subscribers.
    public event Action<Bundle> Created = bundle => {};
    public event Action Stopped = () => {};
    public event Action Resumed = () => {};
    public event Action Paused = () => {};
    public event Action Destroyed = () => {};
    public event Action<int, Result, Intent> Resulted = ( requestCode, result, data ) => {};
    public event Action<Bundle> StateSaved = bundle => {};

    #endregion
  }
}
