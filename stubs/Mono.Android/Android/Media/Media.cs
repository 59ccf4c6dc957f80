// Stands in for android.media of Xamarin's Mono.Android: the audio manager, which grants audio focus
// to the one app that asks for it here, and the ringtone manager's default sound.
using Android.Runtime;

namespace Android.Media
{
	public enum AudioFocus
	{
		LossTransientCanDuck = -3,
		LossTransient = -2,
		Loss = -1,
		Gain = 1,
		GainTransient = 2,
		GainTransientMayDuck = 3
	}

	public enum AudioFocusRequest
	{
		Granted = 1
	}

	public enum Stream
	{
		Music = 3
	}

	public enum RingtoneType
	{
		Notification = 2,
		Alarm = 4
	}

	[Register("android/media/AudioManager")]
	public class AudioManager : Java.Lang.Object
	{
		[Register("android/media/AudioManager$OnAudioFocusChangeListener")]
		public interface IOnAudioFocusChangeListener : IJavaObject
		{
			void OnAudioFocusChange(AudioFocus focusChange);
		}

		/// <summary>
		/// The listener that holds the focus; null when nobody does.
		/// </summary>
		public IOnAudioFocusChangeListener FocusHolder { get; private set; }

		public AudioFocusRequest RequestAudioFocus(IOnAudioFocusChangeListener l, Stream streamType, AudioFocus durationHint)
		{
			FocusHolder = l;
			return AudioFocusRequest.Granted;
		}

		public AudioFocusRequest AbandonAudioFocus(IOnAudioFocusChangeListener l)
		{
			if (FocusHolder == l)
			{
				FocusHolder = null;
			}
			return AudioFocusRequest.Granted;
		}
	}

	public static class RingtoneManager
	{
		public static Android.Net.Uri GetDefaultUri(RingtoneType type)
		{
			switch (type)
			{
				case RingtoneType.Notification:
					return Android.Net.Uri.Parse("content://settings/system/notification_sound");
				case RingtoneType.Alarm:
					return Android.Net.Uri.Parse("content://settings/system/alarm_alert");
				default:
					return Android.Net.Uri.Parse("content://settings/system/ringtone");
			}
		}
	}
}
