/*
 * Hosts the OpenGL ES 2 surface for an Android activity and relays its lifecycle to the engine as
 * events. The constructor fixes the screen size once, from the display size adjusted for forced
 * orientation and two device models, and display modes, measurement and the frame buffer view all
 * use it. Surface creation and destruction raise ContextReady and ContextLost and flip Status,
 * only when MakeCurrentSafe finds a live surface. Frames raise UpdateFrame, then RenderFrame and
 * SwappingBuffers. System UI flags are reapplied whenever visibility changes.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Media;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using OpenTK;
using OpenTK.Graphics;
using OpenTK.Platform.Android;
using Pulse.Internal.OpenGL;
using Object = Java.Lang.Object;

namespace Pulse.Platform.Android
{
	public sealed class AndroidView : AndroidGameView, IOpenGlGameView, IKeyEventListenerHolder
	{
		private readonly Size _screenSize;
		private readonly int _stencil;
		private readonly uint _rateDivider;
		private readonly Activity _activity;
		private readonly OpenGlAbstractTargetView _frameBufferView;
		private DisplayMode _currentMode;
		private ContextStatus _status;
		private bool _fullscreen;

		public event Action<DisplayMode> DisplayModeChange;
		public event Action SwappingBuffers;
		public event Action ContextReady;
		public event Action ContextLost;
		public event Action UpdateFrame;
		public event Action RenderFrame;

		public AndroidView(AndroidActivity activity, AndroidPlatformOptions platformOptions) : base(activity)
		{
			this._stencil = platformOptions.Stencil;
			this._rateDivider = platformOptions.RefreshRateDivider;
			_activity = activity;
			_activity.Window.RequestFeature(WindowFeatures.NoTitle);
			_screenSize = ProcessScreenSize(platformOptions.ForcedOrientation, GetScreenSize());
			Holder.SetFixedSize(_screenSize.Width, _screenSize.Height);
			_frameBufferView = new OpenGlFrameBufferView(0, _screenSize.Width, _screenSize.Height);
			Focusable = true;
			FocusableInTouchMode = true;
			// Status starts as Lost until SurfaceCreated manages to make the context current.
			_status = ContextStatus.Lost;
		}

		private SystemUiFlags FullscreenFlags
		{
			get
			{
				// Immersive mode with HideNavigation is requested only from API 19; older versions
				// keep the navigation bar.
				if ((int) Build.VERSION.SdkInt >= 19)
				{
					return SystemUiFlags.ImmersiveSticky | SystemUiFlags.LayoutFullscreen |
					       SystemUiFlags.LayoutHideNavigation | SystemUiFlags.LayoutStable |
					       SystemUiFlags.Fullscreen | SystemUiFlags.HideNavigation;
				}
				return SystemUiFlags.ImmersiveSticky | SystemUiFlags.LayoutFullscreen |
				       SystemUiFlags.LayoutHideNavigation | SystemUiFlags.LayoutStable | SystemUiFlags.Fullscreen;
			}
		}


		private SystemUiFlags NotFullscreenFlags
		{
			get
			{
				return SystemUiFlags.LayoutFullscreen | SystemUiFlags.LayoutHideNavigation |
				       SystemUiFlags.LayoutStable;
			}
		}

		public Input.IKeyEventListener KeyListener { get; set; }

		public Size GetScreenSize()
		{
			var displaySize = new global::Android.Graphics.Point(0, 0);
			// Uses the real size including system bars from API 19, the usable size from API 13,
			// and display metrics before that.
			if ((int) Build.VERSION.SdkInt >= 19)
				_activity.WindowManager.DefaultDisplay.GetRealSize(displaySize);
			else if ((int) Build.VERSION.SdkInt >= 13)
				_activity.WindowManager.DefaultDisplay.GetSize(displaySize);
			else
			{
				var displayMetrics = new DisplayMetrics();
				_activity.WindowManager.DefaultDisplay.GetMetrics(displayMetrics);
				displaySize.X = displayMetrics.WidthPixels;
				displaySize.Y = displayMetrics.HeightPixels;
			}

			// Fixed pixel amounts are subtracted from the height for two specific device models.
			if (Build.Manufacturer == "Amazon" && Build.Model == "Kindle Fire")
			{
				displaySize.Y -= 20;
			}
			else if (Build.Manufacturer == "samsung" && Build.Model == "SM-N915FY")
			{
				displaySize.Y -= 68;
			}

			return new Size(displaySize.X, displaySize.Y);
		}

		/// <summary>
		/// Forcing orientation swaps dimensions as needed: a 1080x1920 screen becomes 1920x1080 for
		/// ForceLandscape and stays unchanged for ForcePortrait.
		/// </summary>
		private Size ProcessScreenSize(ForceOrientation orientation, Size screenSize)
		{
			switch (orientation)
			{
				case ForceOrientation.ForcePortrait:
					return new Size(Math.Min(screenSize.Width, screenSize.Height),
						Math.Max(screenSize.Width, screenSize.Height));
				case ForceOrientation.ForceLandscape:
					return new Size(Math.Max(screenSize.Width, screenSize.Height),
						Math.Min(screenSize.Width, screenSize.Height));
				default:
					return screenSize;
			}
		}

		public override IInputConnection OnCreateInputConnection(EditorInfo outAttrs)
		{
			// Suppresses the full-screen extract editor, shows Done as the action, and sets the
			// input type to 0.
			outAttrs.ImeOptions = ImeFlags.NoExtractUi | (ImeFlags) ImeAction.Done;
			outAttrs.InputType = 0;
			return base.OnCreateInputConnection(outAttrs);
		}

		private ScreenOrientation GetOrientation()
		{
			SurfaceOrientation rotation = _activity.WindowManager.DefaultDisplay.Rotation;
			// Rotations outside the four known values give Unsupported.
			var so = ScreenOrientation.Unsupported;

			switch (rotation)
			{
				case SurfaceOrientation.Rotation90:
					so = ScreenOrientation.LandscapeRight;
					break;
				case SurfaceOrientation.Rotation0:
					so = ScreenOrientation.PortraitUp;
					break;
				case SurfaceOrientation.Rotation270:
					so = ScreenOrientation.LandscapeLeft;
					break;
				case SurfaceOrientation.Rotation180:
					so = ScreenOrientation.PortraitDown;
					break;
			}
			return so;
		}

		protected override void OnConfigurationChanged(global::Android.Content.Res.Configuration newConfig)
		{
			base.OnConfigurationChanged(newConfig);
			// The mode keeps the constructor's size; only the orientation is reread after a
			// configuration change.
			_currentMode = new DisplayMode(_screenSize.Width, _screenSize.Height, GetOrientation(), _stencil);
			if(DisplayModeChange != null)
			{
				DisplayModeChange(_currentMode);
			}
		}

		protected override void CreateFrameBuffer()
		{
			// Without a valid surface nothing is created and no exception is thrown.
			if(Holder.Surface.IsValid)
			{
				var success = TryCreateFrameBuffer(GLVersion.ES2);
				if(!success)
				{
					throw new NotSupportedException();
				}
			}
		}

		private bool TryCreateFrameBuffer(GLVersion version)
		{
			// Tries colour depths 24, 16 and 32 without a depth buffer, then the same three with a
			// 16-bit depth buffer, then the default mode. The first that creates a frame buffer
			// wins, and the stencil bits stay as configured throughout.
			bool success = CreateFrameBuffer(version, new AndroidGraphicsMode(new ColorFormat(24), 0, _stencil, 0, 0,
				false));
			if (!success)
			{
				success = CreateFrameBuffer(version, new AndroidGraphicsMode(new ColorFormat(16), 0, _stencil, 0, 0,
					false));
				if (!success)
				{
					success = CreateFrameBuffer(version, new AndroidGraphicsMode(
						new ColorFormat(32), 0, _stencil, 0, 0, false));
					if (!success)
					{
						success = CreateFrameBuffer(version, new AndroidGraphicsMode(new ColorFormat(24), 16,
							_stencil, 0, 0, false));
						if (!success)
						{
							success = CreateFrameBuffer(version, new AndroidGraphicsMode(
								new ColorFormat(16), 16, _stencil, 0, 0, false));
							if (!success)
							{
								success = CreateFrameBuffer(version,
									new AndroidGraphicsMode(new ColorFormat(32), 16, _stencil, 0, 0, false));
								if (!success)
								{
									success = CreateFrameBuffer(version, new AndroidGraphicsMode());
								}
							}
						}
					}
				}
			}
			return success;
		}

		private bool CreateFrameBuffer(GLVersion version, GraphicsMode graphicsMode)
		{
			var success = false;
			// Any exception from the base creation is swallowed and reported as false so the next
			// mode can be tried.
			try
			{
				ContextRenderingApi = version;
				GraphicsMode = graphicsMode;
				base.CreateFrameBuffer();
				success = true;
			}
			catch (Exception)
			{
			}
			return success;
		}

		protected override void OnUpdateFrame(FrameEventArgs e)
		{
			// Update work runs only with the context current, while rendering needs only a valid
			// surface.
			if (MakeCurrentSafe())
			{
				base.OnUpdateFrame(e);
				if(UpdateFrame != null)
				{
					UpdateFrame();
				}
			}
		}

		protected override void OnRenderFrame(FrameEventArgs args)
		{
			if (Holder.Surface.IsValid)
			{
				base.OnRenderFrame(args);
				if(RenderFrame != null)
				{
					RenderFrame();
				}
				// RenderFrame handlers draw before the swap, and SwappingBuffers fires after it.
				SwapBuffers();
			}
		}

		public void SurfaceCreated(ISurfaceHolder holder)
		{
			base.SurfaceCreated(holder);
			if (MakeCurrentSafe())
			{
				_currentMode = new DisplayMode(_screenSize.Width, _screenSize.Height, GetOrientation(), _stencil);
				_status = ContextStatus.Normal;
				if(ContextReady != null)
				{
					ContextReady();
				}
			}
		}

		public void SurfaceChanged(ISurfaceHolder holder, global::Android.Graphics.Format f, int w, int h)
		{
			if (holder != null)
			{
				base.SurfaceChanged(holder, f, w, h);
			}
		}

		public void SurfaceDestroyed(ISurfaceHolder holder)
		{
			// ContextLost is raised while the context is still current, before the base class
			// tears the surface down.
			if (MakeCurrentSafe())
			{
				if(ContextLost != null)
				{
					ContextLost();
				}
				_status = ContextStatus.Lost;
			}
			base.SurfaceDestroyed(holder);
		}

		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			// Always reports the fixed screen size, ignoring the parent's measure specs.
			SetMeasuredDimension(_screenSize.Width, _screenSize.Height);
		}

		public override bool OnKeyPreIme(Keycode keyCode, KeyEvent e)
		{
			// The context is made current, when possible, before the key listener runs; the base
			// handler gets only the events the listener does not accept.
			MakeCurrentSafe();
			if(KeyListener != null && KeyListener.HandleKeyEvent(e))
			{
				return true;
			}
			return base.OnKeyPreIme(keyCode, e);
		}

		protected override void Dispose(bool disposing)
		{
			var parent = Parent as ViewGroup;
			if(parent != null)
			{
				parent.RemoveView(this);
			}
			base.Dispose(disposing);
		}

		public override void Run()
		{
			// The frame rate is 60 divided by the divider: a divider of 2 runs at 30 frames per
			// second.
			base.Run(60.0f / (float)_rateDivider);
		}

		public uint RefreshRateDivider
		{
			get { return _rateDivider; }
		}

		public bool KeepScreenOn
		{
			set
			{
				if(value)
				{
					_activity.Window.AddFlags(WindowManagerFlags.KeepScreenOn);
				}
				else
				{
					_activity.Window.ClearFlags(WindowManagerFlags.KeepScreenOn);
				}
			}
		}

		public bool Fullscreen
		{	
			get { return _fullscreen; }
			set
			{
				_fullscreen = value;
				if(_fullscreen)
				{
					_activity.Window.AddFlags(WindowManagerFlags.Fullscreen);
				}
				else
				{
					_activity.Window.ClearFlags(WindowManagerFlags.Fullscreen);
				}
				UpdateSystemUiVisibility();
			}
		}

		public Size NativeViewSize
		{
			get { return _screenSize; }
		}

		public float ViewRefreshRate
		{
			get { return 60; }
		}

		public DisplayMode CurrentDisplayMode
		{
			get
			{
				// Orientation is reread on every access, while size and stencil stay fixed.
				_currentMode.Orientation = GetOrientation();
				return _currentMode;
			}
		}

		public ContextStatus Status
		{
			get { return _status; }
		}

		public void UpdateSystemUiVisibility()
		{
			// System UI flags are applied only from API 11.
			if ((int) Build.VERSION.SdkInt >= 11)
			{
				if (_fullscreen)
				{
					_activity.Window.DecorView.SystemUiVisibility = (StatusBarVisibility) FullscreenFlags;
				}
				else
				{
                    _activity.Window.DecorView.SystemUiVisibility = (StatusBarVisibility) NotFullscreenFlags;
				}
			}
		}

		public override void SwapBuffers()
		{
			base.SwapBuffers();
			if(SwappingBuffers != null)
			{
				SwappingBuffers();
			}
		}

		public OpenGlAbstractTargetView FrameBufferView
		{
			get
			{
				return _frameBufferView;
			}
		}

		public void OnSystemUiVisibilityChange(StatusBarVisibility visibility)
		{
			UpdateSystemUiVisibility();
		}

		public bool MakeCurrentSafe()
		{
			// The view handle, holder handle and surface must all exist and the surface must be
			// valid; otherwise MakeCurrent is not attempted and callers skip their GL work.
			if (Handle != IntPtr.Zero && Holder.Handle != IntPtr.Zero && Holder.Surface.Handle != IntPtr.Zero && Holder.Surface.IsValid)
			{
				MakeCurrent();
				return true;
			}
			return false;
		}
	}
}
