// Stands in for the Android system around the app: the launcher that starts the activity marked
// MainLauncher, the activity manager that calls its lifecycle in Android's order, the window manager
// that shows its game view's surface and gives the window focus (lost while a dialog shows), the
// display's frame loop, and the input that turns the user's touches and keys into events. All of it
// runs on the main thread (Application.SynchronizationContext), one message at a time. Frames run
// only when asked for (RunFrames, or "frames N").
using System;
using Stopwatch = System.Diagnostics.Stopwatch;
using System.Globalization;
using System.Reflection;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using OpenTK.Platform.Android;

namespace Android.Host
{
	public sealed class AndroidHost
	{
		private const string Commands = "tap X Y, back, button yes|no, intent URI, pause, resume, frames N, quit";

		/// <summary>
		/// The host's one setting: the scheme of the intents that the app installed beside this one
		/// takes, from the environment variable ANDROID_HOST_INSTALLED_SCHEME; by default the
		/// messenger's, as 008's LanmezaAuthConfig names it.
		/// </summary>
		public static readonly string InstalledScheme = Environment.GetEnvironmentVariable("ANDROID_HOST_INSTALLED_SCHEME") ?? "com.lanmeza.voip";

		private readonly Stopwatch _clock = Stopwatch.StartNew();
		private Activity _activity;
		private SurfaceView _surfaceView;
		private bool _resumed;
		private bool _stopped;
		private bool _focused;
		private bool _ending;
		private double _lastFrame;

		public Activity Activity
		{
			get { return _activity; }
		}

		/// <summary>
		/// True once the activity is destroyed: it finished, or the host quit.
		/// </summary>
		public bool IsEnded { get; private set; }

		/// <summary>
		/// The activity that the app's manifest marks MainLauncher, as the launcher finds it.
		/// </summary>
		public static Type FindMainLauncher(Assembly app)
		{
			foreach (var type in app.GetTypes())
			{
				var activity = type.GetCustomAttribute<ActivityAttribute>();
				if (activity != null && activity.MainLauncher)
				{
					return type;
				}
			}
			throw new InvalidOperationException("No activity marked MainLauncher in " + app.GetName().Name);
		}

		public void Start(Assembly app, Intent launchIntent = null)
		{
			Start(FindMainLauncher(app), launchIntent);
		}

		/// <summary>
		/// Android's order at launch: the constructor and OnCreate with no saved state, OnStart, then
		/// the activity comes to the foreground. The activity gets the intent it was started with: the
		/// launcher's, or the one given (a notification's, say).
		/// </summary>
		public void Start(Type activityType, Intent launchIntent = null)
		{
			Context.InstalledApps = InstalledAppTakes;
			OnMain(() =>
			{
				_activity = (Activity)Activator.CreateInstance(activityType,
					BindingFlags.Public | BindingFlags.Instance | BindingFlags.DoNotWrapExceptions, null, null, null);
				_activity.Intent = launchIntent ?? new Intent(Intent.ActionMain).AddCategory(Intent.CategoryLauncher);
				_stopped = true;
				_activity.PerformCreate(null);
			}, DoStart, DoResume, ShowWindow);
		}

		/// <summary>
		/// Runs one line of input (the commands are listed in Commands); returns what the host has to
		/// say about it, or null.
		/// </summary>
		public string Send(string line)
		{
			var words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			int x, y, n;
			if (words.Length == 0)
			{
				return null;
			}
			if (IsEnded)
			{
				return "the activity is destroyed";
			}
			switch (words[0] + "/" + words.Length)
			{
				case "tap/3":
					if (!int.TryParse(words[1], out x) || !int.TryParse(words[2], out y))
					{
						break;
					}
					return Tap(x, y);
				case "back/1":
					Back();
					return null;
				case "button/2":
					if (words[1] != "yes" && words[1] != "no")
					{
						break;
					}
					return ClickButton(words[1] == "yes" ? AlertDialog.ButtonPositive : AlertDialog.ButtonNegative);
				case "intent/2":
					NewIntent(new Intent(Intent.ActionView, Android.Net.Uri.Parse(words[1])));
					return null;
				case "pause/1":
					OnMain(ToBackground());
					return null;
				case "resume/1":
					OnMain(DoStart, DoResume, ShowWindow);
					return null;
				case "frames/2":
					if (!int.TryParse(words[1], NumberStyles.None, CultureInfo.InvariantCulture, out n))
					{
						break;
					}
					return RunFrames(n) + " frames run";
				case "quit/1":
					Quit();
					return null;
			}
			return "unknown command: " + line + " (" + Commands + ")";
		}

		/// <summary>
		/// Runs up to n frames of the game view's loop (UpdateFrame, then RenderFrame), each a message
		/// of the main thread, at the rate given to the view's Run. Returns the count that ran: none
		/// while the view has no surface, is not running or is paused.
		/// </summary>
		public int RunFrames(int n)
		{
			var ran = 0;
			for (var i = 0; i < n && !IsEnded; i++)
			{
				var view = _surfaceView as AndroidGameView;
				if (view == null)
				{
					break;
				}
				var rate = view.UpdatesPerSecond;
				if (rate > 0 && !double.IsInfinity(rate))
				{
					var wait = _lastFrame + 1 / rate - _clock.Elapsed.TotalSeconds;
					if (wait > 0)
					{
						Thread.Sleep(TimeSpan.FromSeconds(wait));
					}
				}
				OnMain(() =>
				{
					var now = _clock.Elapsed.TotalSeconds;
					if (view.RunFrame(now - _lastFrame))
					{
						_lastFrame = now;
						ran++;
					}
				});
			}
			return ran;
		}

		/// <summary>
		/// Android's order at the end: OnPause, OnStop, the window goes with the dialogs shown over it,
		/// OnDestroy. A finishing activity saves no state.
		/// </summary>
		public void Quit()
		{
			if (!_ending)
			{
				_ending = true;
				OnMain(DoPause, DoStop, HideWindow, () =>
				{
					while (Dialog.Shown != null)
					{
						Dialog.Shown.Dismiss();
					}
					IsEnded = true;
					_activity.PerformDestroy();
				});
			}
		}

		/// <summary>
		/// Runs each of Android's calls as its own message of the main thread, as Android delivers
		/// them. An exception that escapes a call goes to AndroidEnvironment.UnhandledExceptionRaiser:
		/// handled there, it ends only that call; unhandled, it goes to the caller: the app crashed.
		/// After each message the window's focus follows the dialogs, and an activity that finished is
		/// ended.
		/// </summary>
		private void OnMain(params Action[] calls)
		{
			foreach (var call in calls)
			{
				if (IsEnded)
				{
					return;
				}
				Application.SynchronizationContext.Send(_ =>
				{
					try
					{
						call();
					}
					catch (Exception e)
					{
						if (!AndroidEnvironment.RaiseUnhandled(e))
						{
							throw;
						}
					}
					if (_activity != null && !IsEnded)
					{
						UpdateFocus();
						if (_activity.IsFinishing)
						{
							Quit();
						}
					}
				}, null);
			}
		}

		/// <summary>
		/// The window has focus while the activity is resumed and no dialog shows over it.
		/// </summary>
		private void UpdateFocus()
		{
			var focused = _resumed && Dialog.Shown == null;
			if (focused != _focused)
			{
				_focused = focused;
				_activity.OnWindowFocusChanged(focused);
			}
		}

		// Android's calls, each made only in the state that it ends: OnPause only while resumed, and so on.
		private void DoStart()
		{
			if (_stopped)
			{
				_stopped = false;
				_activity.PerformStart();
			}
		}

		private void DoResume()
		{
			if (!_resumed)
			{
				_resumed = true;
				_activity.PerformResume();
			}
		}

		private void DoPause()
		{
			if (_resumed)
			{
				_resumed = false;
				_activity.PerformPause();
			}
		}

		private void DoSaveState()
		{
			if (!_stopped)
			{
				_activity.PerformSaveInstanceState(new Bundle());
			}
		}

		private void DoStop()
		{
			if (!_stopped)
			{
				_stopped = true;
				_activity.PerformStop();
			}
		}

		/// <summary>
		/// After OnResume the window shows, with the game view's surface, and takes focus.
		/// </summary>
		private void ShowWindow()
		{
			if (_surfaceView == null)
			{
				_surfaceView = FindView(_activity.Window.DecorView, v => v is AndroidGameView) as SurfaceView;
				if (_surfaceView != null)
				{
					var size = _surfaceView.SurfaceSize;
					_surfaceView.Holder.Surface.IsValid = true;
					_lastFrame = _clock.Elapsed.TotalSeconds;
					CallOwn(_surfaceView, "SurfaceCreated", _surfaceView.Holder);
					CallOwn(_surfaceView, "SurfaceChanged", _surfaceView.Holder, Android.Graphics.Format.Rgb565, size.X, size.Y);
				}
			}
		}

		private void HideWindow()
		{
			if (_surfaceView != null)
			{
				CallOwn(_surfaceView, "SurfaceDestroyed", _surfaceView.Holder);
				_surfaceView.Holder.Surface.IsValid = false;
				_surfaceView = null;
			}
		}

		/// <summary>
		/// Going to the background: OnPause, the focus goes, OnSaveInstanceState, OnStop, then the
		/// window hides and its surface is destroyed.
		/// </summary>
		private Action[] ToBackground()
		{
			return new Action[] { DoPause, DoSaveState, DoStop, HideWindow };
		}

		/// <summary>
		/// A new intent reaches a paused activity: one in front is paused for it and resumed after it;
		/// one in the background is brought back after it.
		/// </summary>
		private void NewIntent(Intent intent)
		{
			OnMain(DoPause, () => _activity.PerformNewIntent(intent), DoStart, DoResume, ShowWindow);
		}

		/// <summary>
		/// The app installed beside this one takes the intents on its scheme: the intent is
		/// logged, that app comes to the front, and the activity goes to the background in the
		/// messages after the one that started it.
		/// </summary>
		private bool InstalledAppTakes(Intent intent)
		{
			if (intent.Scheme != InstalledScheme)
			{
				return false;
			}
			Console.Error.WriteLine("Android: " + intent + " taken by the app installed for " + InstalledScheme + "://, which comes to the front");
			foreach (var call in ToBackground())
			{
				Application.SynchronizationContext.Post(_ => OnMain(call), null);
			}
			return true;
		}

		/// <summary>
		/// A touch down and up at those pixels, each its own input event; while a dialog shows, the
		/// touches go to it.
		/// </summary>
		private string Tap(int x, int y)
		{
			string refused = null;
			var down = SystemClock.ElapsedRealtime();
			foreach (var action in new[] { MotionEventActions.Down, MotionEventActions.Up })
			{
				OnMain(() =>
				{
					if (action == MotionEventActions.Down)
					{
						refused = !_resumed ? "the activity is not in front"
							: Dialog.Shown != null ? "the touch goes to the dialog shown: " + Dialog.Shown : null;
					}
					if (refused == null)
					{
						_activity.DispatchTouchEvent(MotionEvent.Obtain(down, SystemClock.ElapsedRealtime(), action, x, y, 0));
					}
				});
			}
			return refused;
		}

		/// <summary>
		/// The back key: a dialog shown takes it and is cancelled when it can be; else the focused
		/// view sees it before the input method, then the activity, as a key down and a key up.
		/// </summary>
		private void Back()
		{
			foreach (var action in new[] { KeyEventActions.Down, KeyEventActions.Up })
			{
				OnMain(() =>
				{
					var dialog = Dialog.Shown;
					if (dialog != null)
					{
						var alert = dialog as AlertDialog;
						if (action == KeyEventActions.Up && (alert == null || alert.Cancelable))
						{
							dialog.Dismiss();
						}
						return;
					}
					var e = new KeyEvent(action, Keycode.Back);
					var focused = FindView(_activity.Window.DecorView, v => v.FocusableInTouchMode);
					if (focused == null || !focused.OnKeyPreIme(Keycode.Back, e))
					{
						_activity.DispatchKeyEvent(e);
					}
				});
			}
		}

		private string ClickButton(int which)
		{
			string refused = null;
			OnMain(() =>
			{
				var dialog = Dialog.Shown as AlertDialog;
				if (dialog == null || !dialog.HasButton(which))
				{
					refused = dialog == null ? "no dialog is shown" : "the dialog shown has no such button: " + dialog;
					return;
				}
				dialog.Click(which);
			});
			return refused;
		}

		private static View FindView(View view, Predicate<View> match)
		{
			if (match(view))
			{
				return view;
			}
			var group = view as ViewGroup;
			for (var i = 0; group != null && i < group.ChildCount; i++)
			{
				var found = FindView(group.GetChildAt(i), match);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		/// <summary>
		/// Calls the surface callback that the view's most derived type declares: the app's view may
		/// hide the base one with its own (new) method.
		/// </summary>
		private static void CallOwn(View view, string name, params object[] args)
		{
			for (var type = view.GetType(); type != null; type = type.BaseType)
			{
				var method = type.GetMethod(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
				if (method != null)
				{
					method.Invoke(view, BindingFlags.DoNotWrapExceptions, null, args, null);
					return;
				}
			}
		}
	}
}
