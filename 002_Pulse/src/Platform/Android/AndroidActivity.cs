/*
 * Hosts a game in an Android activity. OnCreate builds the Platform with a callback that creates
 * and runs the game once, requests music audio focus, and takes key events; lifecycle callbacks
 * are re-raised as events. Resume, pause and window focus are folded into ActivityState flags,
 * which UpdateActivityState turns into game resume or pause. Touch input goes to the platform's
 * touch panel, and key input goes to an optional listener.
 */
using System;
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Pulse.Platform.Android.Input;

namespace Pulse.Platform.Android
{
	public abstract class AndroidActivity : Activity, AudioManager.IOnAudioFocusChangeListener, IKeyEventListenerHolder
	{
		private Game _game;
		private Platform _platform;
		private ActivityResult _actResult;
		private ActivityState _activityState;
		private AudioManager _audioManager;

		public abstract AndroidPlatformOptions CreatePlatformOptions();
		public abstract Game CreateGame(IPlatform platform);

		public event Action<Bundle> Creating;
		public event Action Starting;
		public event Action Stopping;
		public event Action Destroying;
		public event Action<Bundle> SavingInstanceState;
		public event Action<ActivityResult> ActivityResulting;
		public event Action<AudioFocus> AudioFocusChanged;
		public event Action<ActivityState> ActivityStateChanged;

		protected AndroidActivity()
		{
		}

		/// <summary>
		/// The null check keeps the game from being created or run twice if the platform calls back
		/// again.
		/// </summary>
		protected void OnPlatformInitialized()
		{
			if (_game != null)
				return;
			_game = CreateGame(_platform);
			_game.Run();
		}

		public ActivityResult LastActivityResult { get { return _actResult; } }
		public IKeyEventListener KeyListener { get; set; }

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			// _platform must exist before OnResume, OnPause and input handling, which all use it.
			_platform = new Platform(this, CreatePlatformOptions(), OnPlatformInitialized);
			// we really need audio focus
			_audioManager = (AudioManager)ApplicationContext.GetSystemService(AudioService);
			_audioManager.RequestAudioFocus(this, Stream.Music, AudioFocus.Gain);

			TakeKeyEvents(true);
			if (Creating != null)
				Creating(bundle);
		}

		protected override void OnStart()
		{
			base.OnStart();
			if (Starting != null)
				Starting();
		}

		protected override void OnStop()
		{
			base.OnStop();
			if (Stopping != null)
				Stopping();
		}

		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			base.OnActivityResult(requestCode, resultCode, data);

			// LastActivityResult exposes these values until the next result arrives.
			_actResult.ResultCode = resultCode;
			_actResult.RequestCode = requestCode;
			_actResult.Data = data;
			if (ActivityResulting != null)
				ActivityResulting(_actResult);
		}

		protected override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			if (SavingInstanceState != null)
				SavingInstanceState(outState);
		}

		public override void OnWindowFocusChanged(bool hasFocus)
		{
			base.OnWindowFocusChanged(hasFocus);
			// Focus and Active are separate bits, so losing focus keeps Active and pausing keeps
			// Focused.
			if (hasFocus)
				_activityState |= ActivityState.Focused;
			else
				_activityState &= ~ActivityState.Focused;
			UpdateActivityState(_activityState);
		}

		protected override void OnResume()
		{
			base.OnResume();
			_platform.AndroidView.Resume();
			_activityState |= ActivityState.Active;
			UpdateActivityState(_activityState);
		}

		protected override void OnPause()
		{
			base.OnPause();
			_platform.AndroidView.Pause();
			_activityState &= ~ActivityState.Active;
			UpdateActivityState(_activityState);
		}

		/// <summary>
		/// Audio focus is released and subscribers are notified before the game and then the
		/// platform are disposed, and the base call comes last.
		/// </summary>
		protected override void OnDestroy()
		{
			_audioManager.AbandonAudioFocus(this);
			if (Destroying != null)
				Destroying();
			if (_game != null)
				_game.Dispose();
			_platform.Dispose();

			base.OnDestroy();
		}

		protected void UpdateActivityState(ActivityState activityState)
		{
			// The game resumes only when both bits are set. Active but unfocused changes nothing,
			// while any state without Active hides the soft keyboard and pauses the game.
			if (activityState == ActivityState.ActiveFocused)
			{
				if (_game != null)
					_game.Resume();
			}
			else if ((activityState & ActivityState.Active) == 0)
			{
				if (_game != null)
				{
					_game.Platform.InputManager.HideSoftInput();
					_game.Pause();
				}
			}

			// The system UI is refreshed whenever the window has focus, whether or not the game
			// resumed.
			if ((activityState & ActivityState.Focused) != 0)
			{
				_platform.AndroidView.UpdateSystemUiVisibility();
			}

			if (ActivityStateChanged != null)
				ActivityStateChanged(activityState);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_game != null)
					_game.Dispose();
				if (_platform != null)
					_platform.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Override InputMethods

		public override bool OnTouchEvent(MotionEvent e)
		{
			// Expects the platform's touch panel to be an AndroidTouchPanel; returning true marks
			// every touch as consumed.
			var touchPanel = (AndroidTouchPanel)_platform.TouchPanel;
			touchPanel.OnTouchEvent(e);
			return true;
		}

		public override bool DispatchKeyEvent(KeyEvent e)
		{
			// MakeCurrentSafe runs before the key listener or base handling sees the event.
			_platform.AndroidView.MakeCurrentSafe();

			if (KeyListener != null)
			{
				// Keys flagged as coming from the system always take the default path, as do keys
				// the listener does not handle.
				if ((e.Flags & KeyEventFlags.FromSystem) != 0 || !KeyListener.HandleKeyEvent(e))
					return base.DispatchKeyEvent(e);
				return true;
			}
			return base.DispatchKeyEvent(e);
		}

		public void OnAudioFocusChange(AudioFocus focusChange)
		{
			if (AudioFocusChanged != null)
				AudioFocusChanged(focusChange);
		}

		#endregion
	}
}
