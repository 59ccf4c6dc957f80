/*
 * Moves a 2D value from a start point to an end point over a set duration, driven by Step calls
 * that add elapsed time. Each step turns the elapsed fraction into a weight through the time
 * function, then passes that weight to the interpolation function to produce Value. Equality
 * compares the duration, both endpoints and the runtime types of the two functions.
 */
using System;
using Pulse;

namespace BelviRen.Common.Lobby.ScrolledShop
{
    public class SpeedInterpolation : IEquatable<SpeedInterpolation>
    {
        
        public SpeedInterpolation(float duration,Vector2D start, Vector2D end, Func<Vector2D, Vector2D, float, Vector2D> intFunc, Func<float, float, float, float> func)
        {
            // Value stays zero until the first Step, even though a start point is given.
            _curValue = Vector2D.Zero;
            _duration = duration;
            _startValue = start;
            _endValue = end;
            _interpolationFunction = intFunc;
            _timeFunction = func;
        }

        #region Public

        public Vector2D Value { get { return _curValue; } }


        public void Step(float time)
        {
            float elapsedTime = _elapsedTime + time;
            // Update runs with the new total before it is stored, so IsDone sees the new time only
            // after this call returns.
            Update(elapsedTime);
            _elapsedTime = elapsedTime;
        }

        /// <summary>
        /// A negative duration never finishes, and a zero duration counts as done even before any
        /// Step.
        /// </summary>
        public bool IsDone { get { return (_duration >= 0) && (_elapsedTime >= _duration); } }


        #endregion



        #region Internal

        protected void Update(float elapsedTime)
        {
            if (_interpolationFunction != null)
            {
                var percent = 1.0f;
                if (_duration > 0)
                {
                    // The fraction is clamped, so elapsed 1.5 over duration 1 gives 1. A zero or
                    // negative duration uses 1 directly.
                    percent = Math.Min(1.0f, elapsedTime / _duration);
                }

                _curValue = _interpolationFunction(_startValue, _endValue, _timeFunction(percent, 0.0f, 1.0f));
            }
        }

        #endregion



        #region Comparison

        public bool Equals(SpeedInterpolation obj)
        {
            if(obj == null)
            {
                return false;
            }

            var result = Math.Abs(_duration - obj._duration) <= float.Epsilon;
            result = result && _startValue.Equals(obj._startValue);
            result = result && _endValue.Equals(obj._endValue);
            result = result && _interpolationFunction.GetType() == obj._interpolationFunction.GetType();
            result = result && _timeFunction.GetType() == obj._timeFunction.GetType();
            return result;
        }

        public override bool Equals(object obj)
        {
            var val = obj as SpeedInterpolation;
            return Equals(val);
        }

        public override int GetHashCode()
        {
            // Because ^ binds tighter than |, the endpoint hashes are XOR-ed first and then OR-ed
            // with the scaled duration. For example, a duration of 0.5 contributes 50000000.
            var result = _startValue.GetHashCode() ^ _endValue.GetHashCode() | (int)(_duration * 100000000.0f);
            result = result ^ _interpolationFunction.GetType().GetHashCode() ^ _timeFunction.GetType().GetHashCode();
            return result;
        }

        #endregion




        #region Vars

        readonly Func<float, float, float, float> _timeFunction;
        readonly Func<Vector2D, Vector2D, float, Vector2D> _interpolationFunction;



        readonly Vector2D _startValue;
        readonly Vector2D _endValue;
        Vector2D _curValue;

        readonly float _duration;
        /// <summary>
        /// Grows with every Step call and is never reset.
        /// </summary>
        float _elapsedTime;
        #endregion
    }
}
