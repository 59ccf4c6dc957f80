/*
 * Checks the state machine classes. A RuleTransition fires only when its rule matches the event,
 * and entering a FinalState finishes the parent machine. A TriggerRule toggles its result on each
 * hit of its child rule.
 */
using Pulse.Events;
using Pulse.Fsm;
using Pulse.Rules;
using Xunit;

namespace BelviRen.Tests.Pulse
{
	public class FsmTests
	{
		[Fact]
		public void RuleTransitionMovesToItsTargetAndAFinalStateFinishesTheMachine()
		{
			var machine = new ExclusiveState();
			var idle = new ExclusiveState { Id = "idle" };
			var end = new FinalState { Id = "end" };
			idle.ParentState = machine;
			end.ParentState = machine;
			idle.AddTransition(new RuleTransition(end) { Rule = new ParameterRule<string>("go") });
			var finished = 0;
			machine.Finished += () => finished++;

			machine.Start();
			// "stay" fails the rule, so idle remains the entered state.
			machine.SendEvent(new ParamEvent<string>("stay"));
			Assert.Equal(StateStatus.Entered, idle.Status);

			machine.SendEvent(new ParamEvent<string>("go"));
			Assert.Equal(StateStatus.Exited, idle.Status);
			Assert.Equal(StateStatus.Entered, end.Status);
			Assert.True(machine.IsFinished());
			// Finished is raised exactly once.
			Assert.Equal(1, finished);
			Assert.Same(end, machine.FindStateById("end"));
		}

		[Fact]
		public void TriggerRuleFlipsOnEachHitOfItsChild()
		{
			var rule = new TriggerRule(new ParameterRule<int>(1));

			Assert.True(rule.Test(new ParamEvent<int>(1)));
			Assert.True(rule.Test(new ParamEvent<int>(2)));
			// Traced through: 1 hits and gives true, 2 misses and keeps true, and 1 hits again and
			// flips to false.
			Assert.False(rule.Test(new ParamEvent<int>(1)));
		}
	}
}
