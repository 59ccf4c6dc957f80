/*
 * Checks GameTimer catch-up and one-shot timing, with frames fed in by hand through ManualPulse.
 */
using System;
using Pulse;
using Xunit;

namespace BelviRen.Tests.Pulse
{
	public class GameTimerTests
	{
		private class ManualPulse : IFramePulse
		{
			public event Action<float> FramePulsate;
			public float TimeScale { get; set; }

			public void Tick(float milliseconds)
			{
				FramePulsate(milliseconds);
			}
		}

		[Fact]
		public void PeriodicTimerMakesUpNoMoreThanItsMaxLagAndOnceTimerStops()
		{
			var pulse = new ManualPulse();
			// Set before the timers are created.
			GameTimer.SetDefaultPulser(pulse);
			var periodic = 0;
			var once = 0;
			var timer = new GameTimer(timeStepInMilliSeconds: 1000, maxTimeLagInMilliSecond: 1000);
			timer.Elapsed += () => periodic++;
			var single = new GameTimer(500f, GameTimer.TimerMode.Once);
			single.Elapsed += () => once++;
			single.Start();

			pulse.Tick(400);
			pulse.Tick(700);
			// The elapsed totals are 400, 1100 and 6100 ms. The periodic timer's lag cap of 1000
			// allows only one more step, giving 2. The one-shot fires once.
			pulse.Tick(5000);

			Assert.Equal(2, periodic);
			Assert.Equal(1, once);
		}
	}
}
