/*
 * Keeps the same on/off vibration flag as VibrateManager but starts with it on, and Vibrate has no
 * effect, so the flag changes nothing observable here.
 */
namespace BelviRen.Common
{
	public class WindowsVibrateManager : BelviRen.Play.IVibrateManager
	{
		private bool _vibration = true;

		public WindowsVibrateManager ()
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
			
		}
	}
}
