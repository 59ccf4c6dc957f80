/*
 * Binds a daily-prize view to its model and keeps a countdown running. Initialize refreshes the
 * model, shows the day number and key counts once, and subscribes a timer whose ticks show the
 * time left until local midnight. Deinitialize stops the timer and detaches. Both are guarded by a
 * flag, so repeated calls do nothing.
 */
using Pulse;
using System;

namespace BelviRen.Common {
    public class DailyPrizeController : IDisposable {
        IDailyPrizeView _view;
        GameTimer _gameTimer;
        bool _isInitialized;

        void OnGameTimerElapsed() {
            // Time left until the next midnight; at 22:30:00 this is 01:30:00.
            _view.SetTimerValue(DateTime.Today.AddDays(1).Subtract(DateTime.Now));
        }

        public void Initialize(IDailyPrizeView view, DailyPrizeConfig config, DailyPrizeModel model) {
            if (_isInitialized) {
                return;
            }

            // The model is updated first so that a day rollover (advance or reset) is applied
            // before the state is read below.
            model.Update();

            _view = view;

            _gameTimer = new GameTimer(0, 1000);
            _gameTimer.Elapsed += OnGameTimerElapsed;

            _view.SetViewState(model.DayNumber, model.KeysForCurrentDay, model.CollectedKeysCount);

            _isInitialized = true;
        }

        public void Deinitialize() {
            if (!_isInitialized) {
                return;
            }

            _gameTimer.Stop();
            _gameTimer.Elapsed -= OnGameTimerElapsed;

            _view = null;
            _isInitialized = false;
        }

        #region IDisposable impl

        public void Dispose() {
            Deinitialize();
        }

        #endregion IDisposable impl
    }
}
