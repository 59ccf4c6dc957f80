using System.Collections.Generic;
using Pulse.Events;

namespace Pulse.Rules
{
    /// <summary>
    /// Правило, срабатывающее единожды при первом срабатывании одноименного дочернего правила, а затем срабатывающее постоянно.
    /// </summary>
    public class SwitchOnRule : AbstractRule, ICompositeRule
    {
        private readonly AbstractRule _rule;
        private bool _test;

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="rule">Дочернее правило.</param>
        public SwitchOnRule(AbstractRule rule)
        {
            _rule = rule;
            _test = false;
        }

		/// <summary>
		/// Правило, что результат работы затем будет использован в условии.
		/// </summary>
        public override bool Test(Event ev)
        {
            // Once the child has fired, returns true for every later event without testing the
            // child again.
            return !_test && (_test = _rule.Test(ev)) || _test;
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
