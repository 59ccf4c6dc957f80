using Pulse.Json;
using Pulse.Scene;

namespace Pulse.Resource.SceneJson
{
	/// <summary>
	/// Контейнер ресурсов сцены.
	/// </summary>
    public class SceneResource
    {
        /// <summary>
        /// Массив ресурсов узлов.
        /// </summary>
        public readonly NodeResource[] Nodes;
        /// <summary>
        /// Массив ресурсов действий.
        /// </summary>
        public readonly BaseActionResource[] Actions;
        /// <summary>
        /// Массив ресурсов состояний.
        /// </summary>
        public readonly BaseStateResource[] States;
        /// <summary>
        /// Массив ресурсов переходов.
        /// </summary>
        public readonly BaseTransitionResource[] Transitions;
        /// <summary>
        /// Массив ресурсов правил.
        /// </summary>
        public readonly BaseRuleResource[] Rules;
        /// <summary>
        /// Массив ресурсов сигнальных событий.
        /// </summary>
        public readonly SignalEventResource[] SignalEvents;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="nodes">Массив ресурсов узлов.</param>
        /// <param name="actions">Массив ресурсов действий.</param>
        /// <param name="states">Массив ресурсов состояний.</param>
        /// <param name="transitions">Массив ресурсов переходов.</param>
        /// <param name="rules">Массив ресурсов правил.</param>
        /// <param name="signalEvents">Массив ресурсов сигнальных событий.</param>
        public SceneResource(
            NodeResource[] nodes, 
            BaseActionResource[] actions, 
            BaseStateResource[] states,
            BaseTransitionResource[] transitions,
            BaseRuleResource[] rules,
            SignalEventResource[] signalEvents
        ) {
            // The arrays are stored by reference, not copied, so later changes to a caller's array
            // show through this container.
            Nodes = nodes;
            Actions = actions;
            States = states;
            Transitions = transitions;
            // SignalEvents is assigned before Rules here; the order has no effect since each field
            // is set once from its own argument.
            SignalEvents = signalEvents;
            Rules = rules;
        }
    }
}
