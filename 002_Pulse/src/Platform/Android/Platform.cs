/*
 * Builds and owns the Android services the engine uses: game view, synchronization context, file
 * system, touch, keyboard input, audio, image provider and device motion. The constructor creates
 * all of them and installs the view as the activity's content. The graphics device is created
 * later, when the view raises ContextReady; that handler then runs the optional initialize
 * callback. GraphicsDevice therefore stays null until the context is ready. Dispose marks the
 * platform disposed, disables the context marshaller and disposes the services in a fixed order.
 */
using System;
using System.Threading;
using Pulse.Audio;
using Pulse.Input;
using Pulse.Internal;
using Pulse.Media;
using Pulse.Sensors;
using Pulse.Storage;

using Pulse.Graphics;

using Pulse.Platform.Android.Input;
using Pulse.Platform.Android.Sensors;

namespace Pulse.Platform.Android
{
    public sealed class Platform: IPlatform
    {
        private readonly IThreadEnvironment _gameThreadEnvironment;
        private readonly AndroidView _gameView;
        private readonly AndroidActivity _activity;
        private readonly FileSystem _fileSystem;
        private readonly IImageProvider _imageProvider;
        private readonly AndroidTouchPanel _touchPanel;
        private readonly InputManager _inputManager;
        private readonly AndroidAudioDevice _audioDevice;
        private readonly AndroidDeviceMotion _deviceMotion;
        private readonly Action _initializeCallback;
        private readonly SynchronizationContext _syncContext;

        private IGraphicsDevice _device;

        public Platform(AndroidActivity activity, AndroidPlatformOptions options, Action initializeCallBack)
        {
            // This is re-enabled on construction and set back to disabled in Dispose.
            ContextMarshaller.Disabled = false;

            _initializeCallback = initializeCallBack;
            _activity = activity;
            _gameView = new AndroidView(_activity, options);
            _gameView.ContextReady += OnContextReady;
            // Wraps the application's synchronization context together with the game view.
            _syncContext = new AndroidSyncContextWrapper(global::Android.App.Application.SynchronizationContext, _gameView);

            // Installed on the constructing thread; OnContextReady installs it again on whichever
            // thread raises that event.
            SynchronizationContext.SetSynchronizationContext(_syncContext);
            
            _gameThreadEnvironment = new ThreadEnvironment();

            _fileSystem = new FileSystem(_activity);
            _touchPanel = new AndroidTouchPanel();
            _inputManager = new InputManager(new Keyboard(_activity, _gameView));
            _audioDevice = new AndroidAudioDevice(_activity, options.SoundSources);
            _imageProvider = new AndroidImageProvider();

            _deviceMotion = new AndroidDeviceMotion(_activity, _gameView);

            // Runs before the view becomes the content view, so any per-device default is in place
            // before video is used.
            ApplyDeviceSpecificParams();
            
            _activity.SetContentView(_gameView);
        }

        private static void ApplyDeviceSpecificParams()
        {
            string deviceModel = global::Android.OS.Build.Model;
            // Only one device model, compared case-insensitively, changes the default video buffer
            // level; all others keep the existing default.
            if (string.Equals(deviceModel, "HTC Desire S", StringComparison.OrdinalIgnoreCase))
                Video.VideoFrameSource.DefaultVideoBufferLevel = 3;
        }

        private void OnContextReady()
        {
            SynchronizationContext.SetSynchronizationContext(_syncContext);
            // Unsubscribing ensures the graphics device and the initialize callback are created
            // and run only once.
            _gameView.ContextReady -= OnContextReady;
            // Needs the view's context to be ready, which is why this is not done in the
            // constructor.
            _device = new Internal.OpenGL.OpenGlGraphicsDeviceEs(_gameView);
            if (_initializeCallback != null)
                _initializeCallback();
        }

        public AndroidView AndroidView
        {
            get
            {
                return _gameView;
            }
        }

        public AndroidActivity Activity
        {
            get
            {
                return _activity;
            }
        }

        public IGameView GameView
        {
            get
            {
                return _gameView;
            }
        }

        public Graphics.IGraphicsDevice GraphicsDevice
        {
            get
            {
                return _device;
            }
        }

        public TouchPanel TouchPanel
        {
            get
            {
                return _touchPanel;
            }
        }

        public IFileSystem FileSystem
        {
            get
            {
                return _fileSystem;
            }
        }

        /// <summary>
        /// Only IImageProvider is supported; any other type returns null rather than throwing.
        /// </summary>
        public object GetMediaProvider(Type type)
        {
            if(type == typeof(IImageProvider))
                return _imageProvider;

            return null;
        }

        public IThreadEnvironment GameThreadEnvironment
        {
            get
            {
                return _gameThreadEnvironment;
            }
        }

        public IInputManager InputManager
        {
            get
            {
                return _inputManager;
            }
        }

        public AudioDevice AudioDevice
        {
            get 
            {
                return _audioDevice;
            }
        }


        public DeviceMotion DeviceMotion
        {
            get
            {
                return _deviceMotion;
            }
        }

        private bool _isDisposed;
        public bool IsDisposed
        {
            get { 
                return _isDisposed;
            }
        }

        public void Dispose()
        {
            // The disposed flag is set first, so IsDisposed reads true while the services are
            // being torn down.
            _isDisposed = true;
            ContextMarshaller.Disabled = true;
            _fileSystem.Dispose();
            _touchPanel.Dispose();
            _inputManager.Dispose();
            // The graphics device exists only if ContextReady fired, hence the null check.
            if (_device != null)
                _device.Dispose();
            _gameView.Dispose();

            _audioDevice.Dispose();
            _deviceMotion.Dispose();
        }
    }
}
