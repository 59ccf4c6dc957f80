using System;
using System.Collections.Generic;

namespace Pulse.Utils
{
    /// <summary>
    /// Smooths a stream of samples by the median of the last windowSize of them, per axis. The
    /// first skipCount samples (while a sensor settles) are dropped, and no value comes out until
    /// the window is full.
    /// </summary>
    public class MedianFilter
    {
        readonly int _windowSize;
        readonly Queue<Vector2D> _window;
        readonly float[] _xs;
        readonly float[] _ys;
        int _skip;

        public MedianFilter(int windowSize, int skipCount)
        {
            _windowSize = Math.Max(windowSize, 1);
            _skip = skipCount;
            _window = new Queue<Vector2D>(_windowSize);
            _xs = new float[_windowSize];
            _ys = new float[_windowSize];
        }

        /// <summary>
        /// Returns false, with result left at default, while there is no median yet.
        /// </summary>
        public bool AddValue(Vector2D value, out Vector2D result)
        {
            result = default(Vector2D);
            if (_skip > 0)
            {
                _skip--;
                return false;
            }
            _window.Enqueue(value);
            if (_window.Count > _windowSize)
                _window.Dequeue();
            if (_window.Count < _windowSize)
                return false;
            int i = 0;
            foreach (var sample in _window)
            {
                _xs[i] = sample.X;
                _ys[i] = sample.Y;
                i++;
            }
            Array.Sort(_xs);
            Array.Sort(_ys);
            result = new Vector2D(_xs[_windowSize / 2], _ys[_windowSize / 2]);
            return true;
        }
    }
}
