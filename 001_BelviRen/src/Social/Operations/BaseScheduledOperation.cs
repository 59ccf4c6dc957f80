using System;
using System.Threading;
using System.Threading.Tasks;

namespace BelviRen.Social.Operations
{
    public abstract class BaseScheduledOperation : IScheduledOperation
    {
        private readonly TimeSpan _period;
        private SchedulerTimer _timer;

        protected BaseScheduledOperation(TimeSpan period)
        {
            _period = period;
        }

        /// <summary>
        /// The first tick fires immediately (due time zero), then again after each period.
        /// </summary>
        public void Start()
        {
            _timer = new SchedulerTimer(OnTimerTick, null, TimeSpan.Zero, _period);
        }

        /// <summary>
        /// Cancels the running loop; the next tick may still run once if it was already executing.
        /// </summary>
        public void Stop()
        {
            if (_timer != null)
            {
                _timer.Dispose();
                _timer = null;
            }
        }

        /// <summary>
        /// Stop must come first, otherwise the old timer keeps ticking beside the new one.
        /// </summary>
        public void Restart()
        {
            Stop();
            Start();
        }

        protected abstract void OnTimerTick(object obj);

        // We need this custom timer class to extend CancellationTokenSource because we need each
        // invocation of a timer task to have its own token.  Attempting to reuse the internal token
        // causes a race condition where the timer task from the previous interval can wake up after,
        // the delay of the current interval has started, causing it to execute prematurely.
        private sealed class SchedulerTimer : CancellationTokenSource
        {
            internal SchedulerTimer(SchedulerCallback callback, object state, TimeSpan dueTime, TimeSpan period)
            {
                // If the token is cancelled during the initial delay, OnlyOnRanToCompletion skips
                // the loop entirely.
                Task.Delay(dueTime, Token)
                    .ContinueWith(async (t, s) =>
                        {
                            var tuple = (Tuple<SchedulerCallback, object>)s;

                            while (!IsCancellationRequested)
                            {
                                tuple.Item1(tuple.Item2);
                                // The period counts from the end of each callback, so a slow
                                // callback stretches the interval.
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
                    // Cancellation ends the loop at its next check; the delay itself is not
                    // cancelled.
                    Cancel();
                }
                base.Dispose(disposing);
            }
        }

        private delegate void SchedulerCallback(object state);

        public void Dispose()
        {
            Stop();
        }
    }
}
