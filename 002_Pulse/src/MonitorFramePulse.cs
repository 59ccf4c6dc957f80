using System;

namespace Pulse
{
	/// <summary>
	/// Manual frame pulse that also reports the game's pause and resume, for owners (sound players)
	/// that must stop and go on with the game. Each frame is pulsed once, however often it is queued.
	/// </summary>
	public class MonitorFramePulse : IManualFramePulse
	{
		private uint _lastFrameUid;
		private bool _pulsed;

		public MonitorFramePulse(Game game)
		{
			TimeScale = 1f;
			game.Paused += () =>
			{
				if (PausePulsate != null)
					PausePulsate();
			};
			game.Resumed += () =>
			{
				if (ResumePulsate != null)
					ResumePulsate();
			};
		}

		public event Action<float> FramePulsate;
		public event Action PausePulsate;
		public event Action ResumePulsate;

		public float TimeScale { get; set; }

		public void Pulsate(uint frameUid, float frameTime)
		{
			if (_pulsed && frameUid == _lastFrameUid)
				return;
			_pulsed = true;
			_lastFrameUid = frameUid;
			if (FramePulsate != null)
				FramePulsate(frameTime * TimeScale);
		}
	}
}
