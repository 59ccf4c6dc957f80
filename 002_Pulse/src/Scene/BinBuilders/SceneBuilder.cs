/*
 * Turns a deserialized SceneResource into a live node tree and returns its root. It first fills
 * the per-node-type reflection cache, then asks the node, action, state and rule builders for
 * their objects. After that it wires everything together: transitions, blend states, effects,
 * state machines, named actions, action connectors, texture outputs, enter and transition actions,
 * and signal translators. Most steps read a resource array through an array of indices, so result
 * slot i belongs to indices[i], and later steps address built objects by those slot positions.
 */
using System;
using Pulse.Actions.Interval;
using Pulse.Components;
using Pulse.Content;
using Pulse.Events;
using Pulse.Fsm;
using Pulse.Graphics;
using Pulse.Graphics.States;
using Pulse.Resource.SceneBin;
using Pulse.Rules;
using Pulse.Scene.Output;
using Pulse.Utils;

using NodeInfo = Pulse.Scene.BinBuilders.NodeReflectInfo;

namespace Pulse.Scene.BinBuilders
{
    public sealed class SceneBuilder
    {
        #region Delegates

        /// <summary>
        /// Indexed by a SignalTypeNumber value; TranslateSignals picks an entry by the signal's
        /// first parameter type. Only the Bool, Int32 and String slots are filled and the others
        /// stay null.
        /// </summary>
        private static readonly Action<object, string, IEventListener[]>[] TranslatorFunc = GetTranslatorsFunc();
        /// <summary>
        /// Indexed by NodeTypeNumber. Node types that get no assignment keep null, and
        /// ConstructReflectInfoCache then leaves that type's property holders null.
        /// </summary>
        private static readonly PropertyMap[] PropertyMaps = GetPropertyMaps();
        /// <summary>
        /// Indexed by NodeTypeNumber. Only nine types get a method map; every other slot is null,
        /// so those types get no method holders.
        /// </summary>
        private static readonly MethodMap[] MethodMaps = GetMethodMaps();

        #endregion

        #region Fields

        private readonly Game _game;
        private readonly NodeBuilder _nodeBuilder;
        private readonly EffectBuilder _effectBuilder;
        private readonly ActionBuilder _actionBuilder;
        private readonly StateBuilder _stateBuilder;
        private readonly RuleBuilder _ruleBuilder;
        /// <summary>
        /// One NodeInfo slot per node type number, shared by every step of a build and handed to
        /// NodeBuilder. It is refilled on each BuildScene call only for the types a scene lists, so
        /// other slots keep whatever an earlier build stored.
        /// </summary>
        private readonly NodeReflectInfo[] _reflectInfos;

        #endregion

        #region Constructors

        public SceneBuilder(Game game, IContentManager manager)
        {
            // Sized by NodeTypeNumber.Count so the type number read from the binary can index it
            // directly.
            _reflectInfos = new NodeInfo[NodeTypeNumber.Count];

            _game = game;
            _nodeBuilder = new NodeBuilder(game, manager);
            _effectBuilder = new EffectBuilder(game.RenderSupport.EffectRegistrator);
            _actionBuilder = new ActionBuilder();
            _stateBuilder = new StateBuilder();
            _ruleBuilder = new RuleBuilder();
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Stores closed generic Register&lt;T&gt; methods as delegates, so a type number read at
        /// runtime can select the right generic overload without reflection.
        /// </summary>
        private static Action<object, string, IEventListener[]>[] GetTranslatorsFunc()
        {
            var result = new Action<object, string, IEventListener[]>[SignalTypeNumber.Count];

            result[SignalTypeNumber.Bool] = SignalEventTranslator.Register<bool>;
            result[SignalTypeNumber.Int32] = SignalEventTranslator.Register<int>;
            result[SignalTypeNumber.String] = SignalEventTranslator.Register<string>;

            return result;
        }

        /// <summary>
        /// Connects each node type number to the static PropertyMap of the class that implements
        /// it. The sound and streaming entries use SoundNode and StreamingNode, while their method
        /// maps use SoundPlayerNode.
        /// </summary>
        private static PropertyMap[] GetPropertyMaps()
        {
            var result = new PropertyMap[NodeTypeNumber.Count];

            result[NodeTypeNumber.Node] = Node.PropertyMap;
            result[NodeTypeNumber.SimpleSoundNode] = SoundNode.PropertyMap;
            result[NodeTypeNumber.StreamingSoundNode] = StreamingNode.PropertyMap;
            result[NodeTypeNumber.MultilineBitmapTextNode] = MultilineBitmapTextNode.PropertyMap;
            result[NodeTypeNumber.MultilineTtfTextNode] = MultilineTtfTextNode.PropertyMap;
            result[NodeTypeNumber.SpriteNode] = SpriteNode.PropertyMap;
            result[NodeTypeNumber.TileNode] = TileNode.PropertyMap;
            result[NodeTypeNumber.NinePatchNode] = NinePatchNode.PropertyMap;
            result[NodeTypeNumber.VideoSpriteNode] = VideoSpriteNode.PropertyMap;
            result[NodeTypeNumber.EmotionParticleNode] = EmotionParticleNode.PropertyMap;
            result[NodeTypeNumber.ScreenAlignmentNode] = ScreenAlignmentNode.PropertyMap;
            result[NodeTypeNumber.TextureRendererNode] = TextureRendererNode.PropertyMap;
            result[NodeTypeNumber.BitmapTextNode] = BitmapTextNode.PropertyMap;
            result[NodeTypeNumber.TTFTextNode] = TtfTextNode.PropertyMap;
            result[NodeTypeNumber.RenderTargetNode] = RenderTargetNode.PropertyMap;
            result[NodeTypeNumber.MaskNode] = MaskTextureNode.PropertyMap;
            // ButtonNode and ImageButtonNode share the AbstractButtonNode map, so both resolve
            // property names against the same holders.
            result[NodeTypeNumber.ButtonNode] = AbstractButtonNode.PropertyMap;
            result[NodeTypeNumber.ImageButtonNode] = AbstractButtonNode.PropertyMap;
            result[NodeTypeNumber.TtfTextEditNode] = TtfTextEditNode.PropertyMap;
            result[NodeTypeNumber.BitmapTextEditNode] = BitmapTextEditNode.PropertyMap;
            result[NodeTypeNumber.ProgressBarNode] = ProgressBarNode.PropertyMap;
            result[NodeTypeNumber.GlowNode] = GlowNode.PropertyMap;
            result[NodeTypeNumber.BlurNode] = BlurNode.PropertyMap;
            result[NodeTypeNumber.ColorCorrectionNode] = ColorCorrectionNode.PropertyMap;
            
            return result;
        }

        /// <summary>
        /// Screen alignment, both button types and both text-edit types reuse the base Node method
        /// map, so only Node-level methods resolve for them. Both sound node types share
        /// SoundPlayerNode's map.
        /// </summary>
        private static MethodMap[] GetMethodMaps()
        {
            var result = new MethodMap[NodeTypeNumber.Count];

            result[NodeTypeNumber.Node] = Node.MethodMap;
            result[NodeTypeNumber.SimpleSoundNode] = SoundPlayerNode.MethodMap;
            result[NodeTypeNumber.ScreenAlignmentNode] = Node.MethodMap;
            result[NodeTypeNumber.StreamingSoundNode] = SoundPlayerNode.MethodMap;
            result[NodeTypeNumber.EmotionParticleNode] = EmotionParticleRendererNode.MethodMap;
            result[NodeTypeNumber.ButtonNode] = Node.MethodMap;
            result[NodeTypeNumber.ImageButtonNode] = Node.MethodMap;
            result[NodeTypeNumber.TtfTextEditNode] = Node.MethodMap;
            result[NodeTypeNumber.BitmapTextEditNode] = Node.MethodMap;

            return result;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// The cast throws InvalidCastException when the built root is not a T.
        /// </summary>
        public T BuildScene<T>(SceneResource sceneResource) where T : BaseNode
        {
            return (T) BuildScene(sceneResource);
        }

        /// <summary>
        /// The order of steps matters. The cache is needed by NodeBuilder and ConnectActions,
        /// transitions need both states and rules, and ConnectOnTransition indexes the transition
        /// array that BuildTransitions returns.
        /// </summary>
        public BaseNode BuildScene(SceneResource sceneResource)
        {
            // Must run before BuildNodes because the node builder receives _reflectInfos.
            ConstructReflectInfoCache(sceneResource.NodeTypes);

            NodeBuilderResult nodeResult = _nodeBuilder.BuildNodes(_reflectInfos, sceneResource.NodesIndices, sceneResource.Nodes);

            ActionBuilderResult actionResult = _actionBuilder.BuildActions(sceneResource.ActionIndices, 
                sceneResource.Actions);

            StateBuilderResult stateResult = _stateBuilder.BuildStates(sceneResource.StatesIndices, 
                sceneResource.States);

            RuleBuilderResult ruleResult = _ruleBuilder.BuildRules(sceneResource.RulesIndices, sceneResource.Rules);

            // Keeps the returned array, because OnTransition connections refer to transitions by
            // their position in it rather than by resource index.
            AbstractTransition[] transitions = BuildTransitions(stateResult.States, ruleResult.Rules, 
                sceneResource.TransitionIndices, sceneResource.Transitions);

            // Blend state slots follow BlendIndices order, which is the order that StateIndex in
            // the binding resources refers to.
            BlendState[] blendStates = BuildBlendStates(sceneResource.BlendIndices,
                sceneResource.BlendDescriptions);

            BindBlendStates(nodeResult.Nodes, blendStates, sceneResource.BlendBindingIndices,
                sceneResource.GpuStateBindingResources);

            BindEffects(nodeResult.Nodes, sceneResource.EffectBindingIndices, sceneResource.EffectBindingResources);

            BindStates(nodeResult.Nodes, stateResult.States, sceneResource.StateBindingsIndices, 
                sceneResource.StateBindings);

            BindActions(nodeResult.Nodes, actionResult.Actions, sceneResource.ActionBindingIndices, 
                sceneResource.ActionBindings);

            ConnectActions(sceneResource, nodeResult.Nodes, actionResult);

            ConnectOutputs(nodeResult.Nodes, sceneResource.OutputsIndices, sceneResource.Outputs);

            ConnectOnEnter(stateResult.States, actionResult.Actions, sceneResource.OnEnterConnectionIndices, 
                sceneResource.OnEnterConnections);

            ConnectOnTransition(transitions, actionResult.Actions, sceneResource.OnTransitionConnectionIndices, 
                sceneResource.OnTransitionConnections);

            // Node translators use nodes as signal sources. The next call reuses the same routine
            // with states as sources. Both calls target the same states and rules.
            TranslateSignals<BaseNode>(nodeResult.Nodes, stateResult.States, ruleResult.Rules, 
                sceneResource.NodeSignalTranslatorIndices, sceneResource.NodeSignalTranslators);

            TranslateSignals<AbstractState>(stateResult.States, stateResult.States, ruleResult.Rules, 
                sceneResource.StateSignalTranslatorIndices, sceneResource.StateSignalTranslators);

            // The root comes from the node builder; the wiring steps above only change the nodes,
            // states and transitions in place.
            return nodeResult.Root;
        }

        /// <summary>
        /// For each node type listed in the scene, builds holder arrays in the same order as the
        /// resource's property and method lists, so a member index from the binary selects a holder
        /// directly. For example, PropertyTypes [A, B] gives PropertyHolder[1] = the holder named
        /// B.
        /// </summary>
        private void ConstructReflectInfoCache(NodeTypeResource[] nodeTypeResources)
        {
            for (int i = 0; i < nodeTypeResources.Length; i++)
            {
                NodeTypeResource nodeTypeResource = nodeTypeResources[i];
                PropertyTypeResource[] propTypeResources = nodeTypeResource.PropertyTypes;
                MethodTypeResource[] methodTypeResources = nodeTypeResource.MethodTypes;

                // Arrays are sized from the resource even when no map exists, so their length
                // always matches the resource lists and unmatched entries stay null.
                var nodeInfo = new NodeInfo
                {
                    MethodHolder = new IMethodHolder[methodTypeResources.Length],
                    PropertyHolder = new IPropertyHolder[propTypeResources.Length]
                };

                if (propTypeResources.Length > 0)
                {
                    PropertyMap propMap = PropertyMaps[nodeTypeResource.Type];

                    if (propMap != null)
                    {
                        for (int p = 0; p < propTypeResources.Length; p++)
                        {
                            IPropertyHolder holder = propMap.GetPropertyHolder(propTypeResources[p].Name);
                            nodeInfo.PropertyHolder[p] = holder;
                        }
                    }
                }

                if (methodTypeResources.Length > 0)
                {
                    MethodMap methodMap = MethodMaps[nodeTypeResource.Type];

                    if (methodMap != null)
                    {
                        for (int p = 0; p < methodTypeResources.Length; p++)
                        {
                            IMethodHolder methodHolder = methodMap.GetMethodHolder(methodTypeResources[p].Name);
                            nodeInfo.MethodHolder[p] = methodHolder;
                        }
                    }
                }

                // If two resources share a type number, the later one overwrites the earlier one.
                _reflectInfos[nodeTypeResource.Type] = nodeInfo;
            }
        }

        /// <summary>
        /// For each translator resource, gives the targeted signal rules their source and signal
        /// name, then registers that signal on the source with the target states as listeners. T
        /// only fixes the element type of the source array; the source is then handled as object.
        /// </summary>
        private void TranslateSignals<T>(T[] sources, AbstractState[] states, AbstractRule[] rules,
            int[] signalIndices, SignalEventTranslatorResource[] resources) 
        {
            for (int s = 0; s < signalIndices.Length; s++)
            {
                SignalEventTranslatorResource resource = resources[signalIndices[s]];
                object source = sources[resource.SourceIndex];
                int[] targetRuleIndices = resource.TargetRules;

                // Every targeted rule must implement ISignalRule, otherwise the cast throws
                // InvalidCastException.
                for (int r = 0; r < targetRuleIndices.Length; r++)
                {
                    ((ISignalRule) rules[targetRuleIndices[r]]).SetContext(source, resource.SignalName);
                }

                int[] targetIndices = resource.TargetStates;
                var targets = new IEventListener[targetIndices.Length];

                for (int t = 0; t < targetIndices.Length; t++)
                {
                    // Listener targets must be BaseState instances; the cast throws for any other
                    // AbstractState.
                    targets[t] = (BaseState) states[targetIndices[t]];
                }

                int[] paramTypesIndices = resource.ParameterTypes;

                // A signal without parameters uses the non-generic Register. Otherwise only the
                // first parameter type selects the generic overload, and any further types are not
                // consulted here. For example, ParameterTypes [SignalTypeNumber.Int32] calls
                // Register<int>.
                if (paramTypesIndices.Length == 0)
                {
                    SignalEventTranslator.Register(source, resource.SignalName, targets);
                }
                else
                {
                    TranslatorFunc[paramTypesIndices[0]](source, resource.SignalName, targets);
                }
            }
        }

        /// <summary>
        /// Attaches a state as a node's state machine; the node must be a Node. If a node is bound
        /// more than once, the last binding wins.
        /// </summary>
        private void BindStates(BaseNode[] nodes, AbstractState[] states, int[] bindIndices, 
            StateBindingResource[] resources)
        {
            for (int b = 0; b < bindIndices.Length; b++)
            {
                StateBindingResource bindingResource = resources[bindIndices[b]];
                ((Node)nodes[bindingResource.NodeIndex]).StateMachine = (BaseState) states[bindingResource.StateIndex];
            }
        }

        /// <summary>
        /// Registers each action on its node's Actions collection under the binding's name, so
        /// several actions can be attached to one node.
        /// </summary>
        private void BindActions(BaseNode[] nodes, AbstractIntervalAction[] actions, int[] bindIndices, 
            ActionBindingResource[] resources)
        {
            for (int b = 0; b < bindIndices.Length; b++)
            {
                ActionBindingResource bindingResource = resources[bindIndices[b]];

                ((Node)nodes[bindingResource.NodeIndex]).Actions.Add(
                    bindingResource.Name, actions[bindingResource.ActionIndex]);
            }
        }

        /// <summary>
        /// Sets the action a state runs on entry; if a state has several connections, the last one
        /// is kept.
        /// </summary>
        private void ConnectOnEnter(AbstractState[] states, AbstractIntervalAction[] actions, int[] connectIndices, 
            OnEnterConnectionResource[] resources)
        {
            for (int c = 0; c < connectIndices.Length; c++)
            {
                OnEnterConnectionResource connectionResource = resources[connectIndices[c]];

                states[connectionResource.StateIndex].EnterAction = actions[connectionResource.ActionIndex];
            }
        }

        /// <summary>
        /// TransitionIndex is a position in the array returned by BuildTransitions, which follows
        /// the TransitionIndices order.
        /// </summary>
        private void ConnectOnTransition(AbstractTransition[] transitions, AbstractIntervalAction[] actions,
            int[] connectIndices, OnTransitionConnectionResource[] resources)
        {
            for (int c = 0; c < connectIndices.Length; c++)
            {
                OnTransitionConnectionResource connectionResource = resources[connectIndices[c]];

                transitions[connectionResource.TransitionIndex].Action = actions[connectionResource.ActionIndex];
            }
        }

        /// <summary>
        /// Only allows transitions between states that share a ParentState; two states that both
        /// have no parent also qualify. Any other pair throws ArgumentException, which ends the
        /// whole scene build.
        /// </summary>
        private AbstractTransition[] BuildTransitions(AbstractState[] states, AbstractRule[] rules, 
            int[] transitionIndices, TransitionResource[] resources) 
        {
            var result = new AbstractTransition[transitionIndices.Length];

            for (int t = 0; t < transitionIndices.Length; t++)
            {
                TransitionResource resource = resources[transitionIndices[t]];
                AbstractRule rule = rules[resource.RuleIndex];
                AbstractState source = states[resource.SourceStateIndex];
                AbstractState target = states[resource.TargetStateIndex];

                if (source.ParentState == target.ParentState)
                {
                    // Each transition is a RuleTransition to the target, guarded by the resolved
                    // rule and added to the source state, which must be a BaseState.
                    var transition = new RuleTransition(target) { Rule = rule};
                    result[t] = transition;
                    ((BaseState)source).AddTransition(transition);
                }
                else
                {
                    throw new ArgumentException("source and target state parent not equal");
                }
            }

            return result;
        }

        /// <summary>
        /// Connects built actions to node members. con.NodeIndex is both a slot in the nodes array
        /// and a position in NodesIndices, which leads back to the node's resource and its type
        /// number. con.ActionIndex indexes Connectors and Actions as parallel arrays.
        /// </summary>
        private void ConnectActions(SceneResource sceneResource, BaseNode[] nodes, ActionBuilderResult action)
        {
            int[] connIndices = sceneResource.ConnectionIndices;
            ActionConnectionResource[] attachmCons = sceneResource.Connections;
            int[] nodesIndices = sceneResource.NodesIndices;
            NodeResource[] nodeResources = sceneResource.Nodes;

            for (int i = 0; i < connIndices.Length; i++)
            {
                ActionConnectionResource con = attachmCons[connIndices[i]];
                IConnector connector = action.Connectors[con.ActionIndex];
                NodeResource nodeRes = nodeResources[nodesIndices[con.NodeIndex]];
                // Looking up the node's type in the cache gives the connector the holder table
                // that con.MemberIndex indexes into.
                NodeInfo nodeInfo = _reflectInfos[nodeRes.NodeType.Type];

                connector.Connect(action.Actions[con.ActionIndex], nodes[con.NodeIndex], nodeInfo, con.MemberIndex);
            }
        }

        /// <summary>
        /// The renderer node named by each resource must implement IOutputHolder&lt;Texture2D&gt;.
        /// More than one output type yields an OutputGroup holding one output per entry, while
        /// exactly one output is assigned directly.
        /// </summary>
        private void ConnectOutputs(BaseNode[] nodes, int[] outputsIndices, TextureOutputResource[] outputResources)
        {
            for (int o = 0; o < outputsIndices.Length; o++)
            {
                TextureOutputResource outputResource = outputResources[outputsIndices[o]];
                var outputHolder = (IOutputHolder<Texture2D>) nodes[outputResource.TargetRendererNodeIndex];
                
                if (outputResource.OutputTypes.Length > 1)
                {
                    var outputs = new IOutput<Texture2D>[outputResource.OutputTypes.Length];

                    for (int t = 0; t < outputResource.OutputTypes.Length; t++)
                    {
                        outputs[t] = CreateTextureOutput(nodes, outputResource, t);
                    }
                    outputHolder.Output = new OutputGroup<Texture2D>(outputs);
                }
                else
                {
                    outputHolder.Output = CreateTextureOutput(nodes, outputResource, 0);
                }
            }
        }

        /// <summary>
        /// OutputTypes and OutputNodeIndices are parallel arrays read at the same position. A type
        /// number not covered by the switch returns null, and a node that does not match its
        /// declared type makes the cast throw.
        /// </summary>
        private static IOutput<Texture2D> CreateTextureOutput(BaseNode[] nodes, TextureOutputResource resource,
            int outputIndex)
        {
            IOutput<Texture2D> output = null;
            int type = resource.OutputTypes[outputIndex];
            BaseNode node = nodes[resource.OutputNodeIndices[outputIndex]];

            switch (type)
            {
                case OutputNodeType.TextureRendererNode:
                    output = new TextureRendererNodeOutput((TextureRendererNode) node);
                    break;
                case OutputNodeType.MaskNode:
                    output = new MaskNodeOutput((MaskTextureNode) node);
                    break;
            }

            return output;
        }

        /// <summary>
        /// Asks the blend states manager for one state per indexed description; result slot i
        /// matches blendIndices[i].
        /// </summary>
        public BlendState[] BuildBlendStates(int[] blendIndices, BlendDescription[] descriptions)
        {
            var result = new BlendState[blendIndices.Length];

            for (int i = 0; i < blendIndices.Length; i++)
            {
                result[i] = _game.RenderSupport.BlendStatesManager.GetResource(descriptions[blendIndices[i]]);
            }

            return result;
        }

        /// <summary>
        /// StateIndex is a slot in the array from BuildBlendStates, not a description index; the
        /// target node must be a Node.
        /// </summary>
        public void BindBlendStates(BaseNode[] nodes, BlendState[] states, int[] blendBindingIndices, 
            GpuStateBindingResource[] resources)
        {
            for (int b = 0; b < blendBindingIndices.Length; b++)
            {
                GpuStateBindingResource bindingResource = resources[blendBindingIndices[b]];
                ((Node)nodes[bindingResource.NodeIndex]).BlendState = states[bindingResource.StateIndex];
            }
        }

        /// <summary>
        /// Calls the effect builder once per binding with that binding's effect list and assigns
        /// the result to the node, which must be a Node.
        /// </summary>
        public void BindEffects(BaseNode[] nodes, int[] effectBindingIndices, EffectBindingResource[] resources)
        {
            for (int b = 0; b < effectBindingIndices.Length; b++)
            {
                EffectBindingResource bindingResource = resources[effectBindingIndices[b]];

                ((Node)nodes[bindingResource.NodeIndex]).Effect = _effectBuilder.BuildEffect(bindingResource.Effects);
            }
        }

        #endregion
    }
}
