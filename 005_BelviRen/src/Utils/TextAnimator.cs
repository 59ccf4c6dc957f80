/*
 * Counts a text node's number from one value to another over time and shows it with comma
 * separators. Animate stores the range and shows the start value at once. Each Update then adds
 * the elapsed time, interpolates linearly, clamps at the target and raises Done once per
 * animation.
 */
using Pulse;
using Pulse.Scene;

namespace BelviRen.Utils
{
    /// <summary>
    ///     Helper/extension class. Animates number changes.
    /// </summary>
    internal class TextAnimator
    {
        private TextRendererNode _node;
        private long _from;
        private long _to;
        private float _time;
        private const float Speed = 1f;
        /// <summary>
        /// The empty default handler lets Done be invoked without a null check.
        /// </summary>
        public event System.Action Done = () => { };

        private bool _finished = true;
        public bool IsFinished { get { return _finished; } }

        public TextAnimator()
        {
        }

        public void Animate(TextRendererNode node, long from, long to)
        {
            _node = node;
            _from = @from;
            _to = to;
            _finished = false;
            _time = 0;

            UpdateValue(_from);
        }

        public void Update(GameTime time)
        {
            if (_finished)
            {
                return;
            }
            if (_node != null)
            {
                _time += (float) time.ElapsedTime.TotalSeconds;
                // The time is divided by one, so the whole change takes one second. For example, 0
                // to 1000 shows 250 after 0.25 seconds.
                float t = _time/1f;
                long value = (long) (_from + (_to - _from)*(double) t);
                if (value >= _to)
                {
                    value = _to;
                    if (!_finished)
                    {
                        Done();
                    }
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
