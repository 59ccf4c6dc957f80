using System;

namespace Pulse
{
    /// <summary>
    /// Manual frame pulse that, while monitoring, also reports the game's pause and resume, for
    /// owners (sound players) that must stop and go on with the game. Each frame is pulsed once,
    /// however often it is queued.
    /// </summary>
    public class MonitorFramePulse : IManualFramePulse
    {
        private readonly Game _game;
        private uint _lastFrameUid;
        private bool _pulsed;
        private bool _monitoring;

        public MonitorFramePulse(Game game)
        {
            _game = game;
            TimeScale = 1f;
        }

        public event Action<float> FramePulsate;
        public event Action PausePulsate;
        public event Action ResumePulsate;

        public float TimeScale { get; set; }

        public void StartMonitor()
        {
            if (_monitoring)
                return;
            _monitoring = true;
            _game.Paused += OnGamePaused;
            _game.Resumed += OnGameResumed;
        }

        public void StopMonitor()
        {
            if (!_monitoring)
                return;
            _monitoring = false;
            _game.Paused -= OnGamePaused;
            _game.Resumed -= OnGameResumed;
        }

        public void Pulsate(uint frameUid, float frameTime)
        {
            if (_pulsed && frameUid == _lastFrameUid)
                return;
            _pulsed = true;
            _lastFrameUid = frameUid;
            if (FramePulsate != null)
                FramePulsate(frameTime * TimeScale);
        }

        private void OnGamePaused()
        {
            if (PausePulsate != null)
                PausePulsate();
        }

        private void OnGameResumed()
        {
            if (ResumePulsate != null)
                ResumePulsate();
        }
    }
}
