/*
 * Builds state transitions from resources and remembers each rule transition together with its
 * resource. The scene builder can then attach rules once every transition exists. The remembered
 * list grows until ClearBuildedRuleTransitions is called.
 */
using System.Collections.Generic;
using Pulse.Actions;
using Pulse.Fsm;
using Pulse.Resource.SceneJson;

namespace Pulse.Scene.Builders
{
	public class TransitionBuilder
	{
		private readonly List<RuleTransitionBuilderItem> _buildedRuleTransitions;

		public TransitionBuilder()
		{
			_buildedRuleTransitions = new List<RuleTransitionBuilderItem>();
		}

		public IReadOnlyList<RuleTransitionBuilderItem> BuildedRuleTransitions { get { return _buildedRuleTransitions; } }

		public void ClearBuildedRuleTransitions()
		{
			if (_buildedRuleTransitions.Count > 0)
			{
				_buildedRuleTransitions.Clear();
			}
		}

		public AbstractTransition BuildTransition(BaseTransitionResource resource, AbstractState targetState, AbstractAction[] actions)
		{
			// Only the "rule" type produces a transition.
			if (resource.Type.Equals("rule"))
			{
				return CreateRuleTransition(targetState, resource, actions);
			}
			return null;
		}

		private RuleTransition CreateRuleTransition(AbstractState targetState, BaseTransitionResource resource, AbstractAction[] actions)
		{
			AbstractAction action = null;
			// A negative Action index means the transition has no action. Otherwise the index is
			// into the owning node's action array.
			if (resource.Action >= 0)
			{
				action = actions[resource.Action];
			}

			var transition = new RuleTransition(targetState)
			{
				Id = resource.Id,
				Action = action
			};

			_buildedRuleTransitions.Add(new RuleTransitionBuilderItem
			{
				Transition = transition,
				TransitionResource = (RuleTransitionResource)resource
			});
			return transition;
		}
	}
}
