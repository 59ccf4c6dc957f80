/*
 * Recognises a swipe as a series of moves that keep one direction and finish fast enough. Each
 * Move compares the new point with the previous one, takes the direction from the axis with the
 * larger change, and adds up the squared step lengths. A change of direction resets everything.
 * End divides the total by the touch's duration and raises Swipe when the result is above 3.
 */
using System;

namespace Pulse.Input
{
    public class SwipeGesture : ITouchListener
    {
        public Action<Touch, SwipeDirection> Swipe;

        private int _squareDistance;
        private SwipeDirection _prevDirection;
        private Touch _prevTouch;

        public SwipeGesture()
        {
        }

        public void Begin(Touch begin)
        {
            Cancel(null);
            _prevTouch = begin;
        }

        public void Move(Touch begin, Touch move)
        {
            if(_prevTouch != null)
            {
                int dX = _prevTouch.Location.X - move.Location.X;
                int dY = _prevTouch.Location.Y - move.Location.Y;
                int modx = dX < 0 ? -dX : dX;
                int mody = dY < 0 ? -dY : dY;

                var direction = _prevDirection;
                // For example, a previous point of (10,10) and a move to (4,12) give dX 6 and dY
                // -2. The step is horizontal, and because dX is positive the direction is Left.
                // When both axes change by the same amount, the previous direction is kept.
                if(modx > mody) //Horiziontal swipe
                {
                    if (dX > 0) direction = SwipeDirection.Left;
                    else if (dX < 0) direction = SwipeDirection.Right;
                } 
                else if(modx < mody) //Vartical swipe
                {
                    if (dY > 0) direction = SwipeDirection.Up;
                    else if (dY < 0) direction = SwipeDirection.Down;
                }

                if(_prevDirection == SwipeDirection.Unknown || _prevDirection == direction)
                {
                    _prevTouch = move;
                    _prevDirection = direction;
                    _squareDistance += dX*dX + dY*dY;
                } else
                {
                    Cancel(null);
                }
            }
        }

        public void End(Touch begin, Touch up)
        {
            if(_prevTouch != null && _prevDirection != SwipeDirection.Unknown)
            {
                long deltaT = up.Time - begin.Time;
                if(deltaT > 0)
                {
                    // This uses integer division: a total of 400 over a duration of 100 gives 4,
                    // which raises Swipe, while 300 gives 3, which does not.
                    long squareSpeed = _squareDistance / deltaT;

                    if(squareSpeed > 3 && Swipe != null)
                        Swipe(begin, _prevDirection);
                }

                Cancel(null);
            }
        }

        public void Cancel(Touch touch)
        {
            _prevTouch = null;
            _prevDirection = SwipeDirection.Unknown;
            _squareDistance = 0;
        }
    }
}
