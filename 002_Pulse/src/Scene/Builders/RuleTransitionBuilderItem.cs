/*
 * Pairs a built RuleTransition with its RuleTransitionResource.
 */
using Pulse.Fsm;
using Pulse.Resource.SceneJson;

namespace Pulse.Scene.Builders
{
	public struct RuleTransitionBuilderItem
	{
		public RuleTransition Transition;

		public RuleTransitionResource TransitionResource;
	}
}
