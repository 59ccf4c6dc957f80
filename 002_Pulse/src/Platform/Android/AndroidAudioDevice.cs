/*
 * Ties OpenSL audio playback to the Android activity's lifecycle and audio focus. The constructor
 * subscribes to the activity's state and focus events, and disposal unsubscribes from them. Each
 * event updates the remembered state and pauses or resumes the inherited device. Play starts a
 * player only while the state has the Active flag set, and otherwise does nothing.
 */
using System;
using Android.Media;
using Pulse.Internal.Audio.OpenSL;

namespace Pulse.Platform.Android
{
	public class AndroidAudioDevice : OpenSlPullingAudioDevice
	{
		private readonly AndroidActivity _activity;
		private ActivityState _activityState;

		public AndroidAudioDevice(AndroidActivity activity, int maxAudioVoices) : base(maxAudioVoices)
		{
			_activity = activity;
			_activity.ActivityStateChanged += ActivityStateChanged;
			_activity.AudioFocusChanged += AudioFocusChanged;
		}

		public override void Play(IntPtr player)
		{
			if((_activityState & ActivityState.Active) != 0)
			{
				base.Play(player);
			}
		}

		private void OnLostAudioFocus()
		{
			Pause();
		}

		private void OnActiveAudioFocus()
		{
			Resume();
		}

		private void AudioFocusChanged(AudioFocus focusChanged)
		{
			switch(focusChanged)
			{
				case AudioFocus.Loss:
				case AudioFocus.LossTransient:
				case AudioFocus.LossTransientCanDuck:
					OnLostAudioFocus();
					break;
				case AudioFocus.Gain:
				case AudioFocus.GainTransient:
				case AudioFocus.GainTransientMayDuck:
					// Regaining focus resumes playback only when the activity is exactly
					// ActiveFocused; a gain in any other state leaves audio paused until the
					// activity state changes.
					if(_activityState == ActivityState.ActiveFocused)
					{
						OnActiveAudioFocus();
					}
					break;
			}
		}

		private void ActivityStateChanged(ActivityState state)
		{
			_activityState = state;
			if(state == ActivityState.ActiveFocused)
			{
				OnActiveAudioFocus();
			}
			else if((state & ActivityState.Active) == 0)
			{
				OnLostAudioFocus();
			}
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				_activity.ActivityStateChanged -= ActivityStateChanged;
				_activity.AudioFocusChanged -= AudioFocusChanged;
			}
			base.Dispose(disposing);
		}
	}
}
