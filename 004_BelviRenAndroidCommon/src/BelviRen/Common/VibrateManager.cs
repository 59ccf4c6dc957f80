/*
 * Vibrates the device through the Vibrate plugin only while the Vibration flag is on; the flag
 * starts off, because a bool field defaults to false.
 */
using Plugin.Vibrate;

namespace BelviRen.Common
{
	public class VibrateManager : BelviRen.Play.IVibrateManager
	{
		private bool _vibration;

		public VibrateManager ()
		{
		}

		public bool Vibration
		{
			get
			{
				return _vibration;
			}

			set 
			{
				_vibration = value;
			}
		}

		public void VibrationToggle()
		{
			_vibration = !_vibration;
		}


		public void Vibrate(int mls)
		{
			if (Vibration) 
			{
				CrossVibrate.Current.Vibration(mls);
			}
		}
	}
}
