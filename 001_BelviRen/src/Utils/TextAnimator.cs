using System;
using Pulse;
using Pulse.Scene;

namespace BelviRen.Utils
{
    /// <summary>
    /// Animate text node from one long counter value to other value number
    /// </summary>
    class TextAnimator
    {
        /// <summary>
        /// Seconds for the whole count. After 0.5 s, counting from 100 to 300 shows 200.
        /// </summary>
        private const float Speed = 1.0f;

        /// <summary>
        /// Animation Finished event
        /// </summary>
        public event Action Done = () => { };

        private TextRendererNode _node;
        /// <summary>
        /// First counter value
        /// </summary>
        private long _from;
        /// <summary>
        /// Last counter value
        /// </summary>
        private long _to;

        /// <summary>
        /// Current time
        /// </summary>
        private float _time;

        private bool _finished;

        /// <summary>
        /// Is animation finished
        /// </summary>
        public bool IsFinished { get { return _finished; } }

        /// <summary>
        /// Animate text node
        /// </summary>
        /// <param name="node">Node</param>
        /// <param name="from">Start value</param>
        /// <param name="to">End value</param>
        public void Animate(TextRendererNode node, long from, long to)
        {
            _node = node;
            _from = from;
            _to = to;
            _finished = false;
            _time = 0;

            // Shows the start value at once, before the first Update.
            UpdateValue(_from);
        }

        /// <summary>
        /// Update animation
        /// </summary>
        /// <param name="time">Game Time</param>
        public void Update(GameTime time)
        {
            if (_finished)
            {
                return;
            }

            // Update does nothing until Animate has supplied a node.
            if (_node != null)
            {
                _time += (float)time.ElapsedTime.TotalSeconds;
                float rate = _time / Speed;

                // To avoid out of [0, 1] range
                long value = (long)(_from + (double)(_to - _from) * rate);
                // When to is below from, the first Update already meets this and jumps straight to
                // the end value.
                if (value >= _to)
                {
                    value = _to;
                    if (!_finished)
                    {
                        // event fired only once
                        Done();
                    }
                    // Done handlers run before this flag is set, so they still see IsFinished as
                    // false.
                    _finished = true;
                }

                UpdateValue(value);
            }
        }

        private void UpdateValue(long value)
        {
            _node.EditedLine.Text = value.ToCommaSeparatedString();
        }
    }
}
