/*
 * Pairs a BaseState with its actions; StateResource here is the SceneJson type, not the SceneBin
 * struct of the same name.
 */
using Pulse.Actions;
using Pulse.Fsm;
using Pulse.Resource.SceneJson;

namespace Pulse.Scene.Builders
{
	public struct StateBuildItem
	{
		public BaseState State;

		public StateResource StateResource;

		public AbstractAction[] Actions;
	}
}
