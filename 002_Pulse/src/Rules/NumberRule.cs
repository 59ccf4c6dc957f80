using System.Collections.Generic;
using Pulse.Events;

namespace Pulse.Rules
{
    /// <summary>
    /// Правило, срабатывающее, когда только заданное число дочерних правил срабатывает одновременно.
    /// </summary>
    public class NumberRule : AbstractRule, ICompositeRule
    {
        private readonly AbstractRule[] _rules;
        private readonly int _positiveRulesNumber;

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="rules">Дочерние правила.</param>
		/// <param name="positiveRulesNumber">Кол-во срабатываний дочерних правил, необходимое для срабатывания данного правила.</param>
        public NumberRule(int positiveRulesNumber, params AbstractRule[] rules)
        {
            _rules = rules;
            _positiveRulesNumber = positiveRulesNumber;
        }

		/// <summary>
		/// Правило, что результат работы затем будет использован в условии.
		/// </summary>
        public override bool Test(Event ev)
        {
            // Unlike AllRule and AnyRule, every child is tested on each event, so stateful
            // children always advance.
            var positiveRulesCount = 0;

            foreach(var rule in _rules)
            {
                positiveRulesCount += rule.Test(ev) ? 1 : 0;
            }

            // Requires exactly this number of hits: with 3 children and a number of 2, three hits
            // give false.
            return _positiveRulesNumber == positiveRulesCount;
        }

		/// <summary>
		/// Кол-во срабатываний дочерних правил, необходимое для срабатывания данного правила.
		/// </summary>
        public int PositiveRulesNumber
        {
            get { return _positiveRulesNumber; }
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
