// Stands in for Plugin.Vibrate (CrossVibrate and its vibrator). This device has no vibrator: a
// vibration is logged.
using System;

namespace Plugin.Vibrate
{
	public static class CrossVibrate
	{
		private static readonly IVibrate Vibrator = new LoggedVibrator();

		public static IVibrate Current
		{
			get { return Vibrator; }
		}

		private sealed class LoggedVibrator : IVibrate
		{
			public void Vibration(int milliseconds)
			{
				Console.Error.WriteLine("Vibrate: " + milliseconds + " ms");
			}
		}
	}

	public interface IVibrate
	{
		void Vibration(int milliseconds);
	}
}
