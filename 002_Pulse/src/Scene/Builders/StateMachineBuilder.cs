/*
 * Recursively turns state resources into a state tree. BuildStateMachine stores the node's actions
 * in a shared field and builds the root. Composite states build their children through BuildChilds
 * and BuildState. Every composite state, but no final state, is recorded with its resource and
 * actions for the later transition step. StateResources must be assigned first.
 */
using System.Collections.Generic;
using Pulse.Actions;
using Pulse.Fsm;
using Pulse.Resource.SceneJson;

namespace Pulse.Scene.Builders
{
	public sealed class StateMachineBuilder
	{
		/// <summary>
		/// Holds only the current machine's actions. It is overwritten on each BuildStateMachine
		/// call, and enter actions index into it.
		/// </summary>
		private AbstractAction[] _actions;
		private readonly List<StateBuildItem> _stateBuildItems;

		public BaseStateResource[] StateResources;

		public StateMachineBuilder()
		{
			_stateBuildItems = new List<StateBuildItem>();
		}

		public IReadOnlyList<StateBuildItem> AllBuildedStates { get { return _stateBuildItems; } }

		public void ClearBuildedStates()
		{
			if (_stateBuildItems.Count > 0)
			{
				_stateBuildItems.Clear();
			}
		}

		public BaseState BuildStateMachine(BaseStateResource resource, AbstractAction[] actions)
		{
			_actions = actions;
			return CreateState(resource);
		}

		private AbstractState BuildState(BaseStateResource resource)
		{
			// Only the types "state" and "final" produce a state.
			if (resource.Type.Equals("state"))
			{
				return CreateState(resource);
			}
			if (resource.Type.Equals("final"))
			{
				return CreateFinalState(resource);
			}
			return null;
		}

		private BaseState CreateState(BaseStateResource resource)
		{
			var stateResource = (StateResource)resource;
			BaseState state = null;

			// ChildMode selects an exclusive or a parallel container, and the state's children are
			// filled in the same way either way.
			if (stateResource.ChildMode == ChildMode.Exclusive)
			{
				state = new ExclusiveState();
			}
			if (stateResource.ChildMode == ChildMode.Parallel)
			{
				state = new ParallelState();
			}

			FillAbstractState(state, stateResource);

			return state;
		}

		private AbstractState CreateFinalState(BaseStateResource resource)
		{
			var finalState = new FinalState();
			return FillAbstractState(finalState, resource);
		}

		private AbstractState FillAbstractState(AbstractState abstractState, BaseStateResource resource)
		{
			AbstractAction enterAction = null;
			// A negative OnEnter means the state has no enter action.
			if (resource.OnEnter >= 0)
			{
				enterAction = _actions[resource.OnEnter];
			}
			
			// SideEffect
			abstractState.Id = resource.Id;
			abstractState.EnterAction = enterAction;

			var baseState = abstractState as BaseState;
			if (baseState != null)
			{
				var stateResource = (StateResource)resource;
				// Children are built and recorded before the parent is added, so the list is in
				// post-order. A root R with child A, whose own child is B, records B, then A, then
				// R.
				BuildChilds(baseState, stateResource);

				_stateBuildItems.Add(new StateBuildItem { State = baseState, StateResource = stateResource, Actions = _actions });
			}

			return abstractState;
		}

		private void BuildChilds(BaseState state, StateResource resource)
		{
			int[] children = resource.Children;
			if (children != null)
			{
				for (int i = 0; i < children.Length; i++)
				{
					// ссылка на соседний стейт
					int childIndex = children[i];
					BaseStateResource childResource = StateResources[childIndex];

					AbstractState childState = BuildState(childResource);
					// A child is linked to its parent only after its own subtree is complete.
					childState.ParentState = state;
				}
			}
		}
	}
}
