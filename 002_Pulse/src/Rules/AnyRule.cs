using System.Collections.Generic;
using Pulse.Events;

namespace Pulse.Rules
{
    /// <summary>
    /// Правило, срабатывающее, когда хотя бы одно из дочерних правил срабатывает.
    /// </summary>
    public class AnyRule : AbstractRule, ICompositeRule
    {
        /// <summary>
        /// Children are held in the order given and tested in that order.
        /// </summary>
        private readonly AbstractRule[] _rules;

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="rules">Дочерние правила.</param>
        public AnyRule(params AbstractRule[] rules)
        {
            _rules = rules;
        }

		/// <summary>
		/// Правило, что результат работы затем будет использован в условии.
		/// </summary>
        public override bool Test(Event ev)
        {
            // Stops at the first true, so later stateful children do not see the event.
            for (var i = 0; i < _rules.Length; i++)
            {
                if (_rules[i].Test(ev))
                {
                    return true;
                }
            }

            // An empty rule list gives false.
            return false;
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
