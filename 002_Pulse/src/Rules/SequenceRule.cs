using System.Collections.Generic;
using Pulse.Events;

namespace Pulse.Rules
{
    /// <summary>
    /// Правило, срабатывающее, когда все дочерние правила сработали последовательно одно за другим.
    /// </summary>
    public class SequenceRule : AbstractRule, ICompositeRule
    {
        private readonly AbstractRule[] _rules;
        private int _currentTestIndex;

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="rules">Дочерние правила.</param>
        public SequenceRule(params AbstractRule[] rules)
        {
            _rules = rules;
        }

		/// <summary>
		/// Правило, что результат работы затем будет использован в условии.
		/// </summary>
        public override bool Test(Event ev)
        {
            // After a completed sequence, the next call starts again from the first child.
            if (_currentTestIndex == _rules.Length)
            {
                _currentTestIndex = 0;
            }

            // A non-matching event does not move back to the start; the sequence waits on the
            // current child. With an empty rule list this indexes out of range.
            _currentTestIndex += _rules[_currentTestIndex].Test(ev) ? 1 : 0;

            // True only on the event that completes the last step.
            return (_currentTestIndex == _rules.Length);
        }

        /// <summary>
        /// Сбрасывает внутренее состояние.
        /// </summary>
        public override void Reset()
        {
            _currentTestIndex = 0;
        }

		/// <summary>
		/// Индекс оцениваемого в настоящее время дочернего правила.
		/// </summary>
        public int CurrentTestIndex 
        {
            get { return _currentTestIndex;}
        }

		/// <summary>
		/// Дочерние правила.
		/// </summary>
        public IReadOnlyList<AbstractRule> Rules
        {
            get { return _rules; }
        }
    }
}
