// Stands in for android.view's Window, WindowManager and Display of Xamarin's Mono.Android, and the
// flags they take. The window keeps its features, flags and decor view; the display is the
// stand-in device's screen: 720x1280 pixels, upright.
using System;
using Android.Graphics;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
	public enum WindowFeatures
	{
		NoTitle = 1
	}

	[Flags]
	public enum WindowManagerFlags
	{
		KeepScreenOn = 0x80,
		Fullscreen = 0x400
	}

	[Flags]
	public enum SystemUiFlags
	{
		HideNavigation = 0x2,
		Fullscreen = 0x4,
		LayoutStable = 0x100,
		LayoutHideNavigation = 0x200,
		LayoutFullscreen = 0x400,
		ImmersiveSticky = 0x1000
	}

	[Flags]
	public enum StatusBarVisibility
	{
	}

	public enum SurfaceOrientation
	{
		Rotation0 = 0,
		Rotation90 = 1,
		Rotation180 = 2,
		Rotation270 = 3
	}

	[Flags]
	public enum GravityFlags
	{
		Bottom = 0x50
	}

	[Register("android/view/Window")]
	public class Window : Java.Lang.Object
	{
		private readonly DecorViewGroup _decor = new DecorViewGroup();
		private readonly IWindowManager _windowManager = new WindowManagerImpl();

		public WindowManagerFlags Flags { get; private set; }
		public WindowFeatures Features { get; private set; }

		public View DecorView
		{
			get { return _decor; }
		}

		internal IWindowManager WindowManager
		{
			get { return _windowManager; }
		}

		internal DecorViewGroup Decor
		{
			get { return _decor; }
		}

		public bool RequestFeature(WindowFeatures featureId)
		{
			Features |= featureId;
			return true;
		}

		public void AddFlags(WindowManagerFlags flags)
		{
			Flags |= flags;
		}

		public void ClearFlags(WindowManagerFlags flags)
		{
			Flags &= ~flags;
		}

		/// <summary>
		/// The top view of the window; its children are the activity's content.
		/// </summary>
		internal sealed class DecorViewGroup : ViewGroup
		{
			private readonly Android.OS.Binder _token = new Android.OS.Binder();

			public DecorViewGroup()
				: base(Android.App.Application.Context)
			{
			}

			public Android.OS.IBinder Token
			{
				get { return _token; }
			}
		}

		private sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager
		{
			public Display DefaultDisplay
			{
				get { return Display.Default; }
			}
		}
	}

	[Register("android/view/WindowManager")]
	public interface IWindowManager : IJavaObject
	{
		Display DefaultDisplay { get; }
	}

	[Register("android/view/Display")]
	public class Display : Java.Lang.Object
	{
		internal static readonly Display Default = new Display();

		private Display()
		{
			Width = 720;
			Height = 1280;
		}

		internal int Width { get; set; }
		internal int Height { get; set; }

		public SurfaceOrientation Rotation { get; internal set; }

		/// <summary>
		/// Width and height as seen in the current rotation.
		/// </summary>
		public void GetRealSize(Point outSize)
		{
			var turned = Rotation == SurfaceOrientation.Rotation90 || Rotation == SurfaceOrientation.Rotation270;
			outSize.X = turned ? Height : Width;
			outSize.Y = turned ? Width : Height;
		}

		/// <summary>
		/// The stand-in device has no system bars, so the app's area is the whole screen.
		/// </summary>
		public void GetSize(Point outSize)
		{
			GetRealSize(outSize);
		}

		public void GetMetrics(DisplayMetrics outMetrics)
		{
			var size = new Point();
			GetSize(size);
			outMetrics.WidthPixels = size.X;
			outMetrics.HeightPixels = size.Y;
		}
	}
}
