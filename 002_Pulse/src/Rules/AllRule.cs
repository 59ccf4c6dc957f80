using System.Collections.Generic;
using Pulse.Events;

namespace Pulse.Rules
{
    /// <summary>
    /// Правило, срабатывающее, когда все дочерние правила сработали одновременно.
    /// </summary>
    public class AllRule : AbstractRule, ICompositeRule
    {
        /// <summary>
        /// Children are held in the order given and tested in that order.
        /// </summary>
        private readonly AbstractRule[] _rules;

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="rules">Дочерние правила.</param>
        public AllRule(params AbstractRule[] rules)
        {
            _rules = rules;
        }

		/// <summary>
		/// Правило, что результат работы затем будет использован в условии.
		/// </summary>
        public override bool Test(Event ev)
        {
            // Stops at the first false, so later child rules are not tested; stateful children
            // such as CountRule do not advance on that event.
            for (var i = 0; i < _rules.Length; i++)
            {
                if (!_rules[i].Test(ev))
                {
                    return false;
                }
            }

            // An empty rule list gives true.
            return true;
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
