/*
 * Turns a parsed scene resource into a live node hierarchy through a fixed sequence of steps.
 * Nodes come first, then texture outputs, actions, state machines, transitions, signal
 * subscriptions and rules, and bone links last. Each step reads what the earlier ones built. State
 * machines take their enter actions from each node's built actions, transitions walk the state
 * list the state machine builder gathered, and signal events need finished state machines for
 * their sources and listeners. Rules need both the transitions and the signal infos. The state
 * machine and transition builders are reused fields whose lists only grow, so each build clears
 * them first.
 */
using System;
using System.Collections.Generic;
using Pulse.Actions;
using Pulse.Actions.Interval;
using Pulse.Components;
using Pulse.Events;
using JetBrains.Annotations;
using Pulse.Fsm;
using Pulse.Resource.SceneJson;
using Pulse.Scene.Output;

namespace Pulse.Scene.Builders
{
	[PublicAPI]
	public sealed class SceneBuilder
	{
		private readonly NodeBuilder _nodeBuilder;
		private readonly ActionBuilder _actionBuilder;
		private readonly StateMachineBuilder _stateMachineBuilder;
		private readonly TransitionBuilder _transitionBuilder;
		private readonly RuleBuilder _ruleBuilder;

		public SceneBuilder(Game game, Content.IContentManager manager)
		{
			_nodeBuilder = new NodeBuilder(game, manager);
			_actionBuilder = new ActionBuilder();
			_stateMachineBuilder = new StateMachineBuilder();
			_transitionBuilder = new TransitionBuilder();
			_ruleBuilder = new RuleBuilder();
		}

		public T BuildScene<T>(SceneResource sceneResource) where T : BaseNode
		{
			return BuildScene(sceneResource) as T;
		}

		public BaseNode BuildScene(SceneResource sceneResource)
		{
			// сбрасываем статистику
			_stateMachineBuilder.ClearBuildedStates();
			// Without these two clears, a second BuildScene call would bind transitions and rules
			// for the previous scene's states again.
			_transitionBuilder.ClearBuildedRuleTransitions();

			// создаем ноды и иерархию
			var nodeBuilderResult = _nodeBuilder.BuildNodes(sceneResource.Nodes);
			// Every index stored in a resource (outputs, bones, signal sources, reference targets)
			// points into this flat list, not into the hierarchy.
			var allNodes = nodeBuilderResult.AllNodes;

			// заполняем процессоры и источники данных
			BuildOutputs(nodeBuilderResult);

			// создаем действия
			BuildActions(nodeBuilderResult, sceneResource.Actions);

			// создаем стейтмашины
			var stateBuildItems = BuildStateMachines(nodeBuilderResult, sceneResource.States);

			// Returns only rule transitions, because those are the only ones that still need a
			// rule bound to them.
			var transitions = BuildTransitions(stateBuildItems, sceneResource.Transitions);
			// May be null when the scene declares no signal events, and it is passed to the rule
			// builder as it is.
			var signalInfos = BuildSignalEvents(sceneResource.SignalEvents, allNodes);
			BuildRules(transitions, signalInfos, sceneResource.Rules);

			// Only reads each node's TransformModel reference, so it needs nothing from the state,
			// rule or signal steps.
			LinkBoneModels(nodeBuilderResult);

			return nodeBuilderResult.Hierarchy;
		}

		/// <summary>
		/// Each entry of outputs indexes AllNodes. A single output is assigned directly and
		/// anything else is wrapped in an OutputGroup. For example, {4} gives one wrapper and {4,
		/// 5} gives a group of two.
		/// </summary>
		private static void BuildTextureOutput(IOutputHolder<Graphics.Texture2D> textureOutputHolder, 
		                                       int[] outputs, 
		                                       IReadOnlyList<BuilderItem> nodeBuilderItems)
		{
			IOutput<Graphics.Texture2D>[] holderOutputs = new IOutput<Graphics.Texture2D>[outputs.Length];
			for (int i = 0; i < outputs.Length; i++)
			{
				int id = outputs[i];
				BaseNode node = nodeBuilderItems[id].Node;

				// Only TextureRendererNode and MaskTextureNode are recognised here. A node of any
				// other type leaves its slot unset.
				var rendererNode = node as TextureRendererNode;
				if (rendererNode != null)
				{
					holderOutputs[i] = new TextureRendererNodeOutput(rendererNode);
				}

				var maskTextureNode = node as MaskTextureNode;
				if (maskTextureNode != null)
				{
					holderOutputs[i] = new MaskNodeOutput(maskTextureNode);
				}
			}

			textureOutputHolder.Output = holderOutputs.Length == 1 ? holderOutputs[0] : new OutputGroup<Graphics.Texture2D>(holderOutputs);
		}

		private static void BuildOutputs(NodeBuilderResult nodeBuilderResult)
		{
			var nodes = nodeBuilderResult.NodeWithOutputs;
			for (int i = 0; i < nodes.Count; i++)
			{
				BuilderItem item = nodes[i];
				// Only holders of Texture2D outputs are handled, and other entries in
				// NodeWithOutputs are passed over.
				var node = item.Node as IOutputHolder<Graphics.Texture2D>;
				if (node != null)
				{
					BuildTextureOutput(node, item.NodeResource.Outputs, nodeBuilderResult.AllNodes);
				}
			}
		}

		/// <summary>
		/// Gives each skinned renderer its bones' transform models in the order of BoneIndices. For
		/// example, {2, 7} yields the models of AllNodes[2] and AllNodes[7]. Every entry in
		/// NodeWithBoneIndices must be a SkinnerNode or the cast throws.
		/// </summary>
		private static void LinkBoneModels(NodeBuilderResult nodeBuilderResult)
		{
			var nodes = nodeBuilderResult.NodeWithBoneIndices;
			for (int i = 0; i < nodes.Count; i++)
			{
				BuilderItem item = nodes[i];
				int[] boneIndices = item.NodeResource.BoneIndices;
				var boneModels = new TransformModel[boneIndices.Length];
				for (int j = 0; j < boneModels.Length; j++)
				{
					boneModels[j] = nodeBuilderResult.AllNodes[boneIndices[j]].Node.TransformModel;
				}
				var skinnerNode = (SkinnerNode)item.Node;
				skinnerNode.SkinnedMeshRenderer.BoneModels = boneModels;
			}
		}

		/// <summary>
		/// The returned array runs parallel to the resources, so signal info i describes resource
		/// i.
		/// </summary>
		private static SignalEventInfo[] BuildSignalEvents(SignalEventResource[] signalEventResources, IReadOnlyList<BuilderItem> nodeBuilderItems)
		{
			SignalEventInfo[] signalInfos = null;
			if (signalEventResources != null)
			{
				signalInfos = new SignalEventInfo[signalEventResources.Length];
				for (int i = 0; i < signalEventResources.Length; i++)
				{
					SignalEventResource signalEventResource = signalEventResources[i];
					string signalName = signalEventResource.SignalName;
					BaseNode sourceNode = nodeBuilderItems[signalEventResource.SignalSource].Node;
					object signalSource = sourceNode;
					// When a state id is given, the signal comes from that state inside the source
					// node's state machine instead of from the node itself. This needs the source
					// to be a Node with a built StateMachine.
					if (signalEventResource.SignalSourceState != null)
					{
						signalSource = ((Node)sourceNode).StateMachine.FindStateById<object>(signalEventResource.SignalSourceState);
					}

					// The target node's state machine receives the event, so the target must also
					// be a Node whose machine is already built.
					IEventListener eventListener = ((Node)nodeBuilderItems[signalEventResource.EventTarget].Node).StateMachine;
					SignalEventBuilder.Build(signalName, signalSource, eventListener);

					signalInfos[i] = new SignalEventInfo
					{
						SignalName = signalName,
						Source = signalSource
					};
				}
			}
			return signalInfos;
		}

		private IReadOnlyList<StateBuildItem> BuildStateMachines(NodeBuilderResult nodeBuilderResult, BaseStateResource[] stateResources)
		{
			// Must be set before any machine is built, because child states are looked up in this
			// array by index.
			_stateMachineBuilder.StateResources = stateResources;

			var nodes = nodeBuilderResult.NodeWithStateMachine;
			for (int i = 0; i < nodes.Count; i++)
			{
				BuilderItem item = nodes[i];
				var node = (Node)item.Node;
				int stateMachine = item.NodeResource.StateMachine;
				// The node's StateMachine index picks its root state resource. Its built actions
				// are passed along so that action indices in the states resolve within this node's
				// own list.
				node.StateMachine = _stateMachineBuilder.BuildStateMachine(stateResources[stateMachine], item.BuildedActions);
			}

			return _stateMachineBuilder.AllBuildedStates;
		}

		private IReadOnlyList<RuleTransitionBuilderItem> BuildTransitions(IReadOnlyList<StateBuildItem> stateBuildItems, BaseTransitionResource[] transitionResources)
		{
			int itemsCount = stateBuildItems.Count;
			for (int i = 0; i < itemsCount; i++)
			{
				StateBuildItem stateBuildItem = stateBuildItems[i];
				StateResource stateResource = stateBuildItem.StateResource;
				BaseState buildedState = stateBuildItem.State;

				int[] transitions = stateResource.Transitions;
				if (transitions != null)
				{
					// Transitions and Targets are parallel arrays, so Targets must be at least as
					// long as Transitions.
					int[] targets = stateResource.Targets;
					for (int j = 0; j < transitions.Length; j++)
					{
						// определяем ресурсы между которыми надо создать переход
						int transition = transitions[j];
						int target = targets[j];
						BaseState parentState = buildedState.ParentState;
						// Targets index the parent's children, so a transition can only lead to a
						// sibling state. A state that declares transitions therefore needs a
						// parent. For example, Targets {0} leads to the parent's first child.
						AbstractState targetState = parentState.Children[target];
						BaseTransitionResource transitionResource = transitionResources[transition];
                        
						// создаем базовый переход
						AbstractTransition buildedTransition = _transitionBuilder.BuildTransition(transitionResource, targetState, stateBuildItem.Actions);

						// привязываем переход к состоянию в котором он будет работать
						buildedState.AddTransition(buildedTransition);
					}
				}
			}

			return _transitionBuilder.BuildedRuleTransitions;
		}

		private void BuildRules(IReadOnlyList<RuleTransitionBuilderItem> transitions, SignalEventInfo[] signalInfos, BaseRuleResource[] ruleResources)
		{
			_ruleBuilder.SignalEventInfos = signalInfos;
			_ruleBuilder.RuleResources = ruleResources;

			// собираем правила
			int itemsCount = transitions.Count;
			for (int i = 0; i < itemsCount; i++)
			{
				RuleTransitionBuilderItem transitionBuilderItem = transitions[i];
				RuleTransitionResource transitionResource = transitionBuilderItem.TransitionResource;
				// Each rule transition's resource names its rule by index into ruleResources.
				transitionBuilderItem.Transition.Rule = _ruleBuilder.BuildRule(ruleResources[transitionResource.Rule]);
			}
		}

		private void BuildActions(NodeBuilderResult nodeBuilderResult, BaseActionResource[] actionResources)
		{	
			// The lambda captures this call's actionResources and node list, so reference actions
			// resolve against the scene being built.
			_actionBuilder.RegisterFunction(typeof(ReferenceActionResource), (resource, component) => BuildReferenceAction(resource, component, actionResources, nodeBuilderResult.AllNodes));

			_actionBuilder.ActionResources = actionResources;

			// создаем сами действия
			IReadOnlyList<BuilderItem> nodes = nodeBuilderResult.NodeWithActions;
			int nodesCount = nodes.Count;
			for (int i = 0; i < nodesCount; i++)
			{
				BuilderItem item = nodes[i];
				BaseNode node = item.Node;

				int[] actionIndices = item.NodeResource.Actions;
				for (int j = 0; j < actionIndices.Length; j++)
				{
					// A slot may already be filled, because an earlier reference action built it
					// on demand. Skipping it keeps a single instance per slot.
					if (item.BuildedActions[j] == null)
					{
						int actionIndex = actionIndices[j];
						item.BuildedActions[j] = _actionBuilder.BuildAction(actionResources[actionIndex], node);
					}
				}

				// именованные действия
				Dictionary<string, int> namedActions = item.NodeResource.NamedActions;
				if (namedActions != null)
				{
					var n = (Node)node;
					foreach (string actionName in namedActions.Keys)
					{
						// The dictionary values are positions in the node's local action list, not
						// indices into actionResources.
						AbstractAction action = item.BuildedActions[namedActions[actionName]];
						n.Actions.Add(actionName, action);
					}
				}
			}
		}

		/// <summary>
		/// Resolves a reference to another node's action, building that action on demand if needed
		/// and caching it in the target's slot. For example, Target 3 and Action 1 with node 3's
		/// Actions {7, 9} builds actionResources[9]. The result is null when the action is not an
		/// interval action.
		/// </summary>
		private AbstractIntervalAction BuildReferenceAction(BaseActionResource resource, IReflectComponent component, BaseActionResource[] actionResources, IReadOnlyList<BuilderItem> nodeBuilderItems)
		{
			var referenceActionResource = (ReferenceActionResource)resource;
			int targetIndex = referenceActionResource.Target;
			int actionIndex = referenceActionResource.Action;
			BuilderItem item = nodeBuilderItems[targetIndex];
			AbstractAction action = item.BuildedActions[actionIndex];
			if (action == null)
			{
				int[] indices = item.NodeResource.Actions;
				int absoluteIndex = indices[actionIndex];

				action = _actionBuilder.BuildAction(actionResources[absoluteIndex], item.Node);
				item.BuildedActions[actionIndex] = action;
			}
			return action as AbstractIntervalAction;
		}
	}
}
