/*
 * Connects a daily prize view to a model and a GameTimer. Initialize brings the model up to date,
 * paints the day and key progress once, then subscribes to the timer so each tick refreshes the
 * countdown. Deinitialize stops and unhooks the timer, and Dispose simply calls it.
 */
using System;
using Pulse;

namespace BelviRen.Common
{
    public class DailyPrizeController : IDisposable
    {
        private IDailyPrizeView _view;
        private GameTimer _gameTimer;
        private bool _isInitialized;

        public void Initialize(IDailyPrizeView view, DailyPrizeConfig config, DailyPrizeModel model)
        {
            if(_isInitialized)
                return;
            model.Update();
            _view = view;
            _gameTimer = new GameTimer(0, 1000);
            _gameTimer.Elapsed += OnGameTimerElapsed;
            _view.SetViewState(model.DayNumber, model.KeysForCurrentDay, model.CollectedKeysCount);
            _isInitialized = true;
        }

        public void Deinitialize()
        {
            if (!_isInitialized)
                return;
            _gameTimer.Stop();
            _gameTimer.Elapsed -= OnGameTimerElapsed;
            _view = null;
            _isInitialized = false;
        }

        public void Dispose()
        {
            Deinitialize();
        }

        private void OnGameTimerElapsed()
        {
            // This is the time left until the next local midnight; called at 21:30 it gives
            // 2:30:00.
            _view.SetTimerValue(DateTime.Today.AddDays(1) - DateTime.Now);
        }
    }
}
