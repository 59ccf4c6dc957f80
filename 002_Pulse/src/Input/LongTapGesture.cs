/*
 * Detects a touch that is held for Duration milliseconds without moving far from where it began.
 * Begin starts a one-shot timer, Move tracks the largest squared distance from the begin point,
 * and End or Cancel resets that state and stops the timer. The timer fires on a pool thread, so
 * the check and the LongTap event are posted to the given SynchronizationContext.
 */
using System.Threading;

namespace Pulse.Input
{
    public class LongTapGesture : ITouchListener
    {
        public static int DefaultLongTapDuration = 750;
        public static int DefaultThreshold = 200;

        public int Threshold;
        public int Duration;

        private readonly SynchronizationContext _context;

        public event System.Action<Touch> LongTap;

        private readonly Timer _timer;

        private Touch _beginTouch;

        /// <summary>
        /// Holds the largest squared distance seen since Begin. Threshold is compared against this
        /// squared value, so a move of 10 pixels counts as 100.
        /// </summary>
        private int _squareDistance;

        public LongTapGesture(int treshold, int duration, SynchronizationContext context)
        {
            _timer = new Timer(TimerCallback, null, -1, -1);
            Threshold = treshold;
            Duration = duration;

            _context = context;
        }

        public void Begin(Touch begin)
        {
            _beginTouch = begin;
            // A period of 0 makes the timer fire only once.
            _timer.Change(Duration, 0);
        }

        public void Move(Touch begin, Touch move)
        {
            int beginTouchSquareDistance =  (begin.Location.X - move.Location.X) * (begin.Location.X - move.Location.X) + 
                                            (begin.Location.Y - move.Location.Y) * (begin.Location.Y - move.Location.Y);
            if (beginTouchSquareDistance > _squareDistance)
            {
                _squareDistance = beginTouchSquareDistance;
            }
        }

        public void End(Touch begin, Touch end)
        {
            Cancel(null);
        }

        public void Cancel(Touch touch)
        {
            _squareDistance = 0;
            _beginTouch = null;
            // A due time of -1 is Timeout.Infinite, which stops any pending callback.
            _timer.Change(-1, 0);
        }

        void TimerCallback(object state)
        {
            _context.Post(o => 
            {
                if (_beginTouch != null && _squareDistance < Threshold)
                    if (LongTap != null) LongTap(_beginTouch);
            }, null);
        }

        public void Dispose()
        {
            _timer.Dispose();
        }
    }
}
