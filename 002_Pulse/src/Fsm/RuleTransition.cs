using Pulse.Events;
using Pulse.Rules;

namespace Pulse.Fsm
{
	/// <summary>
	/// A transition taken when its Rule passes for an event; with no rule it is never taken. Reset
	/// clears the rule's state each time the source state is entered.
	/// </summary>
	public class RuleTransition : AbstractTransition
	{
		public AbstractRule Rule;

		public RuleTransition(AbstractState targetState) : base(targetState)
		{
		}

		public override bool EventTest(Event e)
		{
			return Rule != null && Rule.Test(e);
		}

		public override void Reset()
		{
			if (Rule != null)
				Rule.Reset();
		}
	}
}
