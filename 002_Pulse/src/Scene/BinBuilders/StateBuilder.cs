/*
 * Builds finite state machine states from resources in index order and links composite states to
 * their children. Children come before their parents: a composite lists its children as backward
 * offsets from its own position, so each child already exists when its parent is built. A static
 * delegate table, indexed by state type number, chooses how each resource is built.
 */
using System;
using Pulse.Fsm;
using Pulse.Resource.SceneBin;

namespace Pulse.Scene.BinBuilders
{
    /// <summary>
    /// Shared between BuildStates and the build functions: States holds the states built so far and
    /// CurrentIndex is the slot being filled.
    /// </summary>
    public class StateArray
    {
        public AbstractState[] States;
        public int CurrentIndex;
    }

    public sealed class StateBuilder
    {
        #region Delegates

        private static readonly Func<StateResource, StateArray, AbstractState>[] StateBuildFunctions = 
            CreateStateBuildFunctions();

        /// <summary>
        /// Indexed by StateTypeNumber; a type outside these three has a null slot.
        /// </summary>
        private static Func<StateResource, StateArray, AbstractState>[] CreateStateBuildFunctions()
        {
            var result = new Func<StateResource, StateArray, AbstractState>[StateTypeNumber.Count];

            result[StateTypeNumber.Exclusive] = BuildExclusiveState;
            result[StateTypeNumber.Parallel] = BuildParallelState;
            result[StateTypeNumber.Final] = BuildFinalState;

            return result;
        }

        private static AbstractState BuildExclusiveState(StateResource resource, StateArray array)
        {
            var state = new ExclusiveState(resource.Children.Length) {Id = resource.Id};
            int[] children = resource.Children;

            for (int c = 0; c < children.Length; c++)
            {
                // Offsets count back from the parent's slot; for example, at CurrentIndex 5 the
                // children [1, 3] give parents to states 4 and 2.
                array.States[array.CurrentIndex - children[c]].ParentState = state;
            }

            return state;
        }

        private static AbstractState BuildParallelState(StateResource resource, StateArray array)
        {
            var result = new ParallelState(resource.Children.Length) {Id = resource.Id};
            int[] children = resource.Children;

            for (int c = 0; c < children.Length; c++)
            {
                array.States[array.CurrentIndex - children[c]].ParentState = result;
            }

            return result;
        }

        private static AbstractState BuildFinalState(StateResource resource, StateArray array)
        {
            return new FinalState {Id = resource.Id};
        }

        #endregion

        #region Public methods

        /// <summary>
        /// When there are no state resources, States in the result is never assigned. The array is
        /// sized by stateIndices, which sets the order later bindings and transitions use.
        /// </summary>
        public StateBuilderResult BuildStates(int[] stateIndices, StateResource[] stateResources)
        {
            var result = new StateBuilderResult();
            
            if (stateResources != null && stateResources.Length > 0)
            {
                var array = new StateArray {States = new AbstractState[stateIndices.Length]};

                for (int s = 0; s < stateIndices.Length; s++)
                {
                    StateResource resource = stateResources[stateIndices[s]];
                    // Set before the call so the build function can resolve child offsets against
                    // this position.
                    array.CurrentIndex = s;
                    array.States[s] = StateBuildFunctions[resource.StateType](resource, array);
                }

                result.States = array.States;
            }

            return result; 
        }

        #endregion
    }
}
