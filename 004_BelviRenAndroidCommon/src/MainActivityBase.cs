/*
 * Abstract Android entry activity shared by the game's variants, which supply the bootstrapper,
 * server parameters, advertising manager and app-link handling. The constructor sets the network
 * stage and builds the file systems and logging; OnCreate enables crash reporting, reads the
 * launch intent, creates the AppsFlyer service, runs the base and then creates the game-center
 * client. CreateGame depends on the AppsFlyer service from OnCreate and builds the game with the
 * subclass's bootstrapper. Activity results are rebroadcast through an event that GameCenterClient
 * subscribes to, and touches go to the bootstrapper's touch panel once a game exists. Static
 * IsVisible follows the lifecycle callbacks.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Java.Lang;
using MetroLog;
using Pulse;
using Pulse.Platform;
using Pulse.Platform.Android;
using BelviRen.Advertising;
using BelviRen.Android.Common.Input;
using BelviRen.Play.Configs;
using BelviRen.Dev;
using BelviRen.Network;
using BelviRen.Payments;
using BelviRen.Social.Analytics;
using BelviRen.Social.FileSystem;
using BelviRen.Social.Services;

namespace BelviRen.Android.Common
{
    public abstract class MainActivityBase : AndroidActivity, IPaymentActivity, IGameCenterActivity
    {
        /// <summary>
        /// Set true in OnCreate and OnResume and false in OnPause, OnStop and OnDestroy; it is
        /// static, so it is read without an activity instance.
        /// </summary>
        public static bool IsVisible;
        private readonly string _hockeyAppId;
        private readonly string _appsFlyerId;
        protected readonly ILaunchOptionsStore _launchOptionsStore;
        protected readonly ILocalFileSystem _localFileSystem;
        protected readonly IDeviceFileSystem _deviceFileSystem;
        protected readonly ILogger Log;
        protected GameCenterClient _gameCenterClient;
        protected AndroidAppsFlyerService _appsFlyer;
        protected AdvertisingManager _advertisingManager;
        protected BelviRenGame _game;
        private Bootstrapper _bootstrapper;
        private IPlatform _currentPlatform;
        /// <summary>
        /// Starts with an empty delegate, so raising it in OnActivityResult with no subscribers
        /// does not hit null.
        /// </summary>
        public event Action<int, Result, Intent> HandleActivityResult = delegate { };

        public MainActivityBase(string stage, string hockeyAppId, string appsFlyerId)
        {
            NetworkConfig.SetStage(stage);
            _hockeyAppId = hockeyAppId;
            _appsFlyerId = appsFlyerId;
            _launchOptionsStore = new LaunchOptionsStore();
            _deviceFileSystem = new AndroidDeviceFileSystem();
            // The file system is created before the log manager because logging is initialized
            // with it.
            _localFileSystem = new LocalFileSystem(_deviceFileSystem, System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments));
            SolrivexLogManager.Initialize(_localFileSystem);
            Log = LogManagerFactory.DefaultLogManager.GetLogger("MainActivity");
       }

        public override AndroidPlatformOptions CreatePlatformOptions()
        {
            return new AndroidPlatformOptions
                   {
                       ForcedOrientation = ForceOrientation.ForcePortrait
                   };
        }

        public override Pulse.Game CreateGame(IPlatform platform)
        {
            // Relies on OnCreate having run first, since that is where _appsFlyer is created.
            _appsFlyer.TrackAppLaunch();
            _advertisingManager = CreateAdvertisingManager();
            var parameters = CreateServerParameters();
            // Kept for OnTouchEvent, which resolves the touch panel for this platform.
            _currentPlatform = platform;
            _bootstrapper = CreateBootstrapper();
            var packageInfo = PackageManager.GetPackageInfo(PackageName, PackageInfoFlags.MetaData);
            // Reads build_number from the manifest meta-data; it is null when the key is absent.
            string buildNumber = packageInfo.ApplicationInfo.MetaData.Get("build_number")?.ToString();
            _game = new BelviRenGame(platform, _bootstrapper, parameters, buildNumber);
            // The bootstrapper is initialized only after the game exists, because it takes the
            // game as its argument.
            _bootstrapper.Initialize(_game);
            return _game;
        }

        protected abstract Bootstrapper CreateBootstrapper();

        protected override void OnStart()
        {
            base.OnStart();
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            AndroidCrashHandler.Enabled = true;
            // Runs before base.OnCreate and only reads the intent and stores launch options.
            ProcessIntent(Intent);
            IsVisible = true;
            AndroidCrashHandler.Initialize(this, _hockeyAppId, _localFileSystem);
            SolrivexLogManager.Enabled = true;
            _appsFlyer = new AndroidAppsFlyerService(this, _appsFlyerId);
            base.OnCreate(savedInstanceState);
            // Created after base.OnCreate; the client subscribes to HandleActivityResult with this
            // activity as the handler.
            CreateGameCenterClient();
       }

        protected abstract Dictionary<string, string> CreateServerParameters();

        protected abstract AdvertisingManager CreateAdvertisingManager();

        private void ProcessIntent(Intent intent)
        {
            ProcessAppLink(intent);
            ProcessPush(intent);
        }

        protected abstract void ProcessAppLink(Intent intent);

        private void ProcessPush(Intent intent)
        {
            try
            {
                // Only intents carrying a notificationType extra count as launches from a push;
                // any exception is logged so that intent parsing cannot abort OnCreate.
                if (intent.HasExtra("notificationType"))
                {
                    var notificationType = intent.Extras.GetString("notificationType");
                    _launchOptionsStore.StoreFromNotification(notificationType);
                    Log.Info("Launch from notification" + intent.DataString);
                }
            }
            catch (System.Exception ex)
            {
                Log.Error($"Exception during processing notification {ex}");
            }
        }

        private void CreateGameCenterClient()
        {
            _gameCenterClient = new GameCenterClient(this, this);
        }

        public override void OnBackPressed()
        {
            try
            {
                // The game gets the first chance at the back key; if it declines, a confirmation
                // dialog is shown.
                var canHandleBackKey = _game.HandleBackKey();
                if (!canHandleBackKey)
                {
                    var exitApp = new AlertDialog.Builder(this);
                    // Each text falls back to an English default when MessageConfig or that entry
                    // is null.
                    exitApp.SetMessage(_game.MessageConfig?.ExitMessage ?? "Are you sure you want to exit?");
                    exitApp.SetTitle(_game.MessageConfig?.ExitTitle ?? "Exit BelviRen?");
                    // Only the positive button runs the default back behaviour; the negative
                    // button and cancelling just dismiss the dialog.
                    exitApp.SetPositiveButton(_game.MessageConfig?.Yes ?? "Yes", (s, e) => { base.OnBackPressed(); });
                    exitApp.SetNegativeButton(_game.MessageConfig?.No ?? "No", (IDialogInterfaceOnClickListener) null);
                    exitApp.SetCancelable(true);
                    exitApp.Create().Show();
                }
            }
            catch (System.Exception)
            {
                // Any failure, such as _game still being null before CreateGame, falls back to the
                // default back behaviour.
                base.OnBackPressed();
            }
        }

        protected override void OnStop()
        {
            base.OnStop();
            IsVisible = false;
            // The Games connection is dropped on every stop; GameCenterClient reconnects only
            // through a later Connect or SignIn call.
            _gameCenterClient.Disconnect();
        }

        protected override void OnResume()
        {
            base.OnResume();
            // _advertisingManager is set only in CreateGame, so it may still be null when the
            // activity resumes.
            if (_advertisingManager != null)
            {
                _advertisingManager.OnResume();
            }
            IsVisible = true;
        }

        protected override void OnPause()
        {
            base.OnPause();
            if (_advertisingManager != null)
            {
                _advertisingManager.OnPause();
            }
            IsVisible = false;
        }

        protected override void OnDestroy()
        {
            SolrivexLogManager.Enabled = false;
            base.OnDestroy();
            IsVisible = false;
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Forwards every result to subscribers such as GameCenterClient, which filters by
            // request code itself.
            HandleActivityResult(requestCode, resultCode, data);
        }

        public override bool OnTouchEvent(MotionEvent e)
        {
            // Touches that arrive before CreateGame are consumed and dropped.
            if (_bootstrapper == null)
            {
                return true;
            }
            // The cast requires the bootstrapper to return an AdvancedAndroidTouchPanel; any other
            // panel type throws InvalidCastException.
            var touchPanel = (AdvancedAndroidTouchPanel) _bootstrapper.ResolveTouchPanel(_currentPlatform);
            touchPanel.OnTouchEvent(e);
            return true;
        }

        /// <summary>
        /// Exposes this activity through the IPaymentActivity and IGameCenterActivity contracts.
        /// </summary>
        public Activity AndroidActivity
        {
            get { return this; }
        }
    }
}
