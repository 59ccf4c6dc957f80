using System.Collections.Generic;
using Pulse.Events;

namespace Pulse.Rules
{
    /// <summary>
    /// Правило, подсчитывающее число и срабатывающее, каждый раз когда дочернее правило срабатывало заданное число раз.
    /// </summary>
    public class CountRule : AbstractRule, ICompositeRule
    {
        private readonly AbstractRule _rule;
        private readonly int _positiveTestCount;
        private int _currentCount;

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="rule">Дочернее правило.</param>
		/// <param name="positiveTestCount">Калибр срабатываний.</param>
        public CountRule(AbstractRule rule, int positiveTestCount)
        {
            _rule = rule;
            _positiveTestCount = positiveTestCount;
        }

		/// <summary>
		/// Правило, что результат работы затем будет использован в условии.
		/// </summary>
        public override bool Test(Event ev)
        {
            // The counter resets only on the call after a hit, so the rule is true once every N
            // hits. With N = 2, hits give false, true, false, true.
            if (_currentCount == _positiveTestCount)
            {
                _currentCount = 0;
            }

            // Events on which the child rule does not fire leave the count unchanged.
            _currentCount += _rule.Test(ev) ? 1 : 0;

            // With a count of 0 or less this is never true after the first hit, because the
            // counter only grows.
            return (_currentCount == _positiveTestCount);
        }

        /// <summary>
        /// Сбрасывает внутренее состояние.
        /// </summary>
        public override void Reset()
        {
            _currentCount = 0;
        }

		/// <summary>
		/// Текущее кол-во срабатываний дочернего правила.
		/// </summary>
        public int CurrentCount
        {
            get { return _currentCount; }
        }

		/// <summary>
		/// Калибр срабатываний.
		/// </summary>
        public int PositiveTestCount
        {
            get { return _positiveTestCount; }
        }

		/// <summary>
		/// Дочернее правило.
		/// </summary>
        public AbstractRule Rule
        {
            get { return _rule; }
        }

		/// <summary>
		/// Дочерние правила.
		/// </summary>
        public IReadOnlyList<AbstractRule> Rules
        {
            // A new one-element array is allocated on each read.
            get { return new[] { _rule }; }
        }
    }
}
