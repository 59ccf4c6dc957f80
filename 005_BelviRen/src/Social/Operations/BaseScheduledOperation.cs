/*
 * Runs OnTimerTick repeatedly on a background loop, once right after Start and then again after
 * each period. The timer is a CancellationTokenSource whose constructor starts the loop. Disposing
 * it cancels the token, and Restart stops the current loop before starting a new one.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BelviRen.Social.Operations
{
    public abstract class BaseScheduledOperation : IScheduledOperation
    {
        private delegate void SchedulerCallback(object state);

        private readonly TimeSpan _period;
        private SchedulerTimer _timer;

        protected BaseScheduledOperation(TimeSpan period)
        {
            _period = period;
        }

        public void Start()
        {
            // Calling Start twice without Stop replaces _timer, and the earlier loop keeps running
            // with no reference left to stop it.
            _timer = new SchedulerTimer(OnTimerTick, null, TimeSpan.Zero, _period);
        }

        protected abstract void OnTimerTick(object obj);

        /// <summary>
        /// Disposing cancels the loop and clears the field, so a second Stop does nothing.
        /// </summary>
        public void Stop()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
        }

        public void Restart()
        {
            Stop();
            Start();
        }

        public void Dispose()
        {
            Stop();
        }

        private sealed class SchedulerTimer : CancellationTokenSource
        {
            internal SchedulerTimer(SchedulerCallback callback, object state, TimeSpan dueTime, TimeSpan period)
            {
                // With OnlyOnRanToCompletion, cancelling during the first delay means the loop
                // never starts. ExecuteSynchronously runs the lambda's first step on the thread
                // that completes the delay.
                Task.Delay(dueTime, Token).ContinueWith(async (t, s) =>
                {
                    var tuple = (Tuple<SchedulerCallback, object>) s;
                    while (!IsCancellationRequested)
                    {
                        tuple.Item1(tuple.Item2);
                        // This delay takes no token, so after a cancel the loop only notices once
                        // the current wait ends, at most one period later, and then it does not
                        // tick again.
                        await Task.Delay(period).ConfigureAwait(false);
                    }
                }, Tuple.Create(callback, state),
                    CancellationToken.None,
                    TaskContinuationOptions.OnlyOnRanToCompletion | TaskContinuationOptions.ExecuteSynchronously,
                    TaskScheduler.Default);
            }

            protected override void Dispose(bool disposing)
            {
                if (disposing)
                {
                    // Cancelling here is what ends the loop, because base disposal alone does not
                    // set IsCancellationRequested.
                    Cancel();
                }
                base.Dispose(disposing);
            }
        }
    }
}
