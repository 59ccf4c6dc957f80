using System;

namespace Pulse
{
    /// <summary>
    /// Timer driven by a frame pulse (the default pulser, normally the game), so Elapsed is raised
    /// on the game thread and stops while the game is paused. A periodic timer runs from its
    /// construction.
    /// </summary>
    public class GameTimer
    {
        public enum TimerMode
        {
            Once,
            Periodic
        }

        private static IFramePulse _defaultPulser;

        private readonly IFramePulse _pulser;
        private readonly TimerMode _mode;
        private readonly float _timeStep;
        private readonly float _maxTimeLag;
        private float _time;
        private bool _started;

        public static void SetDefaultPulser(IFramePulse pulser)
        {
            _defaultPulser = pulser;
        }

        /// <summary>
        /// Periodic timer raising Elapsed each timeStep (each pulse when it is 0). After a stall no
        /// more than maxTimeLag of the missed time is made up.
        /// </summary>
        public GameTimer(float timeStepInMilliSeconds, float maxTimeLagInMilliSecond)
        {
            _pulser = _defaultPulser;
            _mode = TimerMode.Periodic;
            _timeStep = timeStepInMilliSeconds;
            _maxTimeLag = maxTimeLagInMilliSecond;
            Start();
        }

        /// <summary>
        /// Timer waiting for Start; a Once timer raises Elapsed a single time and stops.
        /// </summary>
        public GameTimer(float timeInMilliSeconds, TimerMode mode)
        {
            _pulser = _defaultPulser;
            _mode = mode;
            _timeStep = timeInMilliSeconds;
            _maxTimeLag = timeInMilliSeconds;
        }

        public event Action Elapsed;

        /// <summary>
        /// Counts from zero again.
        /// </summary>
        public void Start()
        {
            if (_started)
                return;
            _time = 0f;
            _started = true;
            _pulser.FramePulsate += OnFramePulsate;
        }

        public void Stop()
        {
            if (!_started)
                return;
            _started = false;
            _pulser.FramePulsate -= OnFramePulsate;
        }

        private void OnFramePulsate(float frameTime)
        {
            _time = Math.Min(_time + frameTime, Math.Max(_maxTimeLag, _timeStep));
            while (_started && _time >= _timeStep)
            {
                _time -= _timeStep;
                if (_mode == TimerMode.Once)
                    Stop();
                if (Elapsed != null)
                    Elapsed();
                if (_timeStep <= 0f)
                    break;
            }
        }
    }
}
