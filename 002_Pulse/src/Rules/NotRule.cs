using System.Collections.Generic;
using Pulse.Events;

namespace Pulse.Rules
{
    /// <summary>
    /// Правило, срабатывающее во всех случаях, когда не срабатывает дочернее правило.
    /// </summary>
    public class NotRule : AbstractRule, ICompositeRule
    {
        private readonly AbstractRule _rule;

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="rule">Дочернее правило.</param>
        public NotRule(AbstractRule rule)
        {
            _rule = rule;
        }

		/// <summary>
		/// Правило, что результат работы затем будет использован в условии.
		/// </summary>
        public override bool Test(Event ev)
        {
            // Inverts the child; any non-matching event makes this rule true.
            return !_rule.Test(ev);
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
