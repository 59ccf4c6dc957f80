using System.Collections.Generic;
using Pulse.Events;

namespace Pulse.Rules
{
    /// <summary>
    /// Правило, переключающее своё состояние с каждым срабатыванием дочернего правила.
    /// </summary>
    public class TriggerRule : AbstractRule, ICompositeRule
    {
        private readonly AbstractRule _rule;
        private bool _test;

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="rule">Дочернее правило.</param>
        public TriggerRule(AbstractRule rule)
        {
            _rule = rule;
            _test = false;
        }

		/// <summary>
		/// Правило, что результат работы затем будет использован в условии.
		/// </summary>
        public override bool Test(Event ev)
        {
            // Each child hit flips the state and the result equals the new state: hits give true,
            // false, true, and misses keep the last value.
            return _test = _rule.Test(ev) ? !_test : _test;
        }

		/// <summary>
		/// Сбрасывает внутренее состояние.
		/// </summary>
        public override void Reset()
        {
            _test = false;
        }

		/// <summary>
		/// Текущее состояние (разрешает срабатывание правила, или нет).
		/// </summary>
        public bool CurrentState
        {
            get { return _test; }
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
            get { return new[] { _rule }; }
        }
    }
}
