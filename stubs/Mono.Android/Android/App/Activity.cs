// Stands in for android.app.Activity of Xamarin's Mono.Android. The lifecycle methods are the
// hooks that the Android system (here, the host) calls in Android's order; the base ones keep the
// state Android keeps: the window and its content, the launching intent and whether it finishes.
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
	public enum Result
	{
		Ok = -1
	}

	[Register("android/app/Activity")]
	public class Activity : ContextWrapper
	{
		private readonly Window _window = new Window();

		public Activity()
			: base(null)
		{
			Intent = new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher);
		}

		/// <summary>
		/// The intent that started the activity; OnNewIntent does not change it, as on Android.
		/// </summary>
		public virtual Intent Intent { get; set; }

		public Window Window
		{
			get { return _window; }
		}

		public IWindowManager WindowManager
		{
			get { return _window.WindowManager; }
		}

		public bool IsFinishing { get; private set; }

		public bool TakesKeyEvents { get; private set; }

		public void SetContentView(View view)
		{
			_window.Decor.RemoveAllViews();
			_window.Decor.AddView(view);
		}

		public void TakeKeyEvents(bool get)
		{
			TakesKeyEvents = get;
		}

		public virtual void Finish()
		{
			IsFinishing = true;
		}

		/// <summary>
		/// Like StartActivity; no activity here answers with a result.
		/// </summary>
		public virtual void StartActivityForResult(Intent intent, int requestCode)
		{
			StartActivity(intent);
		}

		protected virtual void OnCreate(Bundle savedInstanceState) { }
		protected virtual void OnStart() { }
		protected virtual void OnResume() { }
		protected virtual void OnPostResume() { }
		protected virtual void OnPause() { }
		protected virtual void OnStop() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnNewIntent(Intent intent) { }
		protected virtual void OnSaveInstanceState(Bundle outState) { }
		protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }
		public virtual void OnWindowFocusChanged(bool hasFocus) { }

		// The system's calls into the lifecycle (Android's performCreate and the like), made by the host.
		internal void PerformCreate(Bundle savedInstanceState) { OnCreate(savedInstanceState); }
		internal void PerformStart() { OnStart(); }
		internal void PerformResume() { OnResume(); OnPostResume(); }
		internal void PerformNewIntent(Intent intent) { OnNewIntent(intent); }
		internal void PerformPause() { OnPause(); }
		internal void PerformSaveInstanceState(Bundle outState) { OnSaveInstanceState(outState); }
		internal void PerformStop() { OnStop(); }
		internal void PerformDestroy() { OnDestroy(); }

		/// <summary>
		/// By default the back key finishes the activity.
		/// </summary>
		public virtual void OnBackPressed()
		{
			Finish();
		}

		public virtual bool OnTouchEvent(MotionEvent e)
		{
			return false;
		}

		/// <summary>
		/// A touch goes to the window's views first; none of the views here takes touches (none is
		/// clickable), so it goes on to OnTouchEvent.
		/// </summary>
		public virtual bool DispatchTouchEvent(MotionEvent ev)
		{
			return OnTouchEvent(ev);
		}

		/// <summary>
		/// By default the back key, on its release, goes to OnBackPressed; no other key is handled.
		/// </summary>
		public virtual bool DispatchKeyEvent(KeyEvent e)
		{
			if (e.KeyCode != Keycode.Back)
			{
				return false;
			}
			if (e.Action == KeyEventActions.Up)
			{
				OnBackPressed();
			}
			return true;
		}
	}
}
