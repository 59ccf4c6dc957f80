using System.Collections.Generic;
using Pulse.Events;

namespace Pulse.Rules
{
    /// <summary>
    /// Правило, срабатывающее единожды при первом срабатывании одноименного дочернего правила.
    /// </summary>
    public class SwitchOffRule : AbstractRule, ICompositeRule
    {
        private readonly AbstractRule _rule;
        private bool _test;

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="rule">Дочернее правило.</param>
        public SwitchOffRule(AbstractRule rule)
        {
            _rule = rule;
            _test = false;
        }

		/// <summary>
		/// Правило, что результат работы затем будет использован в условии.
		/// </summary>
        public override bool Test(Event ev)
        {
            // True on the first child hit only; afterwards the child is no longer tested until
            // Reset.
            return !_test && (_test = _rule.Test(ev));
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
