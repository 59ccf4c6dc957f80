using System;

namespace Pulse
{
    /// <summary>
    /// A value kept between Min and Max. ValueChange gets (min, value, max) whenever any of the
    /// three changes.
    /// </summary>
    public class Numeric
    {
        float _min;
        float _max;
        float _value;

        public event Action<float, float, float> ValueChange;

        public float Min
        {
            get { return _min; }
            set
            {
                _min = value;
                Clamp();
                OnChange();
            }
        }

        public float Max
        {
            get { return _max; }
            set
            {
                _max = value;
                Clamp();
                OnChange();
            }
        }

        /// <summary>
        /// Set values outside Min..Max are clamped to the nearer end.
        /// </summary>
        public float Value
        {
            get { return _value; }
            set
            {
                _value = value;
                Clamp();
                OnChange();
            }
        }

        /// <summary>
        /// Sets all three at once, with one ValueChange.
        /// </summary>
        public void SetValues(float min, float value, float max)
        {
            _min = min;
            _max = max;
            _value = value;
            Clamp();
            OnChange();
        }

        /// <summary>
        /// Maps the value's place between Min and Max onto from..to; 0.25 in 0..1 onto 0..2
        /// gives 0.5. An empty range maps to from.
        /// </summary>
        public float Scale(float from, float to)
        {
            if (_max == _min)
                return from;
            return from + (_value - _min) / (_max - _min) * (to - from);
        }

        void Clamp()
        {
            if (_value > _max)
                _value = _max;
            if (_value < _min)
                _value = _min;
        }

        void OnChange()
        {
            if (ValueChange != null)
                ValueChange(_min, _value, _max);
        }
    }
}
