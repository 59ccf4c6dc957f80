/*
 * Builds a node tree from a flat array of node resources that refer to each other by index. The
 * public BuildNodes replaces five lists held in fields, starts from the last resource as the root
 * and recurses through child indices. Each node is created from a table of factories keyed by type
 * name, then configured from its resource. Every finished node is appended to the all-nodes list
 * after its children. It is also added to the action, state machine, output and bone index lists
 * when its resource has those parts, so callers get both the tree and these lookup lists.
 */
using System;
using System.Collections.Generic;
using Pulse.Components;
using Pulse.Content;
using Pulse.Graphics.States;
using Pulse.Resource.SceneJson;

namespace Pulse.Scene.Builders
{
    public sealed class NodeBuilder
    {
        private readonly Game _game;
        private readonly IContentManager _contentManager;
        private readonly EffectBuilder _effectBuilder;

        public NodeBuilder(Game game, IContentManager manager)
        {
            _game = game;
            _contentManager = manager;
            _effectBuilder = new EffectBuilder(game.RenderSupport.EffectRegistrator);
        }

        /// <summary>
        /// Maps each resource type name to a factory that takes the game and the content manager. A
        /// few of the factories ignore the content manager.
        /// </summary>
        private static Dictionary<String, Func<Game, IContentManager, BaseNode>> CreateNodeBuildFunctions()
        {
            var dict = new Dictionary<String, Func<Game, IContentManager, BaseNode>>();

            dict.Add("baseNode", (g, cm) => new BaseNode(g));
            dict.Add("blur", (g, cm) => new BlurNode(g, cm));
            dict.Add("glow", (g, cm) => new GlowNode(g, cm));
            dict.Add("node", (g, cm) => new Node(g, cm));
            dict.Add("sprite", (g, cm) => new SpriteNode(g, cm));
            dict.Add("mask", (g, cm) => new MaskTextureNode(g, cm));
            dict.Add("ninePatch", (g, cm) => new NinePatchNode(g, cm));
            dict.Add("tile", (g, cm) => new TileNode(g, cm));
            dict.Add("button", (g, cm) => new ButtonNode(g, cm));
            dict.Add("checkbox", (g, cm) => new CheckBoxNode(g, cm));
            dict.Add("mesh", (g, cm) => new MeshNode(g, cm));
            dict.Add("skinner", (g, cm) => new SkinnerNode(g, cm));
            dict.Add("text", (g, cm) => new BitmapTextNode(g, cm));
            dict.Add("ttf", (g, cm) => new TtfTextNode(g, cm));
            dict.Add("textEdit", (g, cm) => new BitmapTextEditNode(g, cm));
            dict.Add("ttfTextEdit", (g, cm) => new TtfTextEditNode(g, cm));
            dict.Add("texture", (g, cm) => new TextureRendererNode(g, cm));
            dict.Add("multilineText", (g, cm) => new MultilineBitmapTextNode(g, cm));
            dict.Add("multilineTtf", (g, cm) => new MultilineTtfTextNode(g, cm));
            dict.Add("particles", (g, cm) => new ParticleNode(g, cm));
            dict.Add("emotion", (g, cm) => new EmotionParticleNode(g, cm));
            dict.Add("emotionResource", (g, cm) => new EmotionParticleResourceNode(g, cm));
            dict.Add("videoSprite", (g, cm) => new VideoSpriteNode(g, cm));
            dict.Add("progressBar", (g, cm) => new ProgressBarNode(g, cm));
            dict.Add("sound", (g, cm) => new SoundNode(g, cm, ComponentLifeMode.Auto));
            dict.Add("stream", (g, cm) => new StreamingNode(g, cm, ComponentLifeMode.Auto));
            dict.Add("colorCorrection", (g, cm) => new ColorCorrectionNode(g, cm));
            dict.Add("renderTarget", (g, cm) => new RenderTargetOutputNode(g, cm));
            dict.Add("screenAlignment", (g, cm) => new ScreenAlignmentNode(g, cm));
            dict.Add("culling", (g, m) => new CullingNode(g));
            dict.Add("attitude", (g, m) => new AttitudeNode(g));
            dict.Add("parallax", (g, m) => new ParallaxNode(g, 25));

            return dict;
        }

        private static readonly Dictionary<String, Func<Game, IContentManager, BaseNode>> NodeBuildFunctions = CreateNodeBuildFunctions();

        /// <summary>
        /// When the array is null or empty, the result comes back with no lists set and the fields
        /// are left untouched. Otherwise the fields get new lists, so results from earlier calls
        /// keep their own lists.
        /// </summary>
        public NodeBuilderResult BuildNodes(NodeResource[] nodeResources)
        {
            var result = new NodeBuilderResult();

            if (nodeResources != null && nodeResources.Length > 0)
            {
                // These capacities are only initial sizes, and the lists grow as needed.
                result.AllNodes = _allNodes = new List<BuilderItem>(500);
                result.NodeWithOutputs = _nodeWithOutputs = new List<BuilderItem>(10);
                result.NodeWithActions = _nodeWithActions = new List<BuilderItem>(100);
                result.NodeWithStateMachine = _nodeWithStateMachine = new List<BuilderItem>(50);
                result.NodeWithBoneIndices = _nodeWithBoneIndices = new List<BuilderItem>(10);

                // The root must be the last resource. The other resources are reached only through
                // child indices, so a resource not linked from the root is never built.
                result.Hierarchy = BuildNodes(nodeResources[nodeResources.Length - 1], nodeResources);
            }

            return result;
        }

        private List<BuilderItem> _allNodes;
        private List<BuilderItem> _nodeWithOutputs;
        private List<BuilderItem> _nodeWithActions;
        private List<BuilderItem> _nodeWithStateMachine;
        private List<BuilderItem> _nodeWithBoneIndices;

        /// <summary>
        /// Builds depth-first in post-order. The node is created and configured first, then its
        /// children are built and attached in array order, and only then is the node appended to
        /// the lists. For a root with children 0 and 1, _allNodes ends as child 0's subtree, then
        /// child 1's subtree, then the root.
        /// </summary>
        private BaseNode BuildNodes(NodeResource nodeResource, NodeResource[] nodeResources)
        {
            var thisNode = BuildSingleNode(nodeResource);

            if (thisNode == null)
            {
                // CreateNode returns null for an unknown type name, so one bad resource stops the
                // whole build here.
                throw new InvalidOperationException();
            }

            var children = nodeResource.Children;

            if (children != null)
            {
                for (int i = 0; i < children.Length; i++)
                {
                    // Child entries are indices into nodeResources, not into _allNodes.
                    BaseNode childNode = BuildNodes(nodeResources[children[i]], nodeResources);
                    thisNode.AddChild(childNode);
                }
            }

            // The same BuilderItem is shared by every list the node goes into.
            var builderItem = new BuilderItem(thisNode, nodeResource);
            _allNodes.Add(builderItem);

            if (nodeResource.Actions != null)
                _nodeWithActions.Add(builderItem);
            // A negative StateMachine value keeps the node out of the state machine list.
            if (nodeResource.StateMachine >= 0)
                _nodeWithStateMachine.Add(builderItem);
            if (nodeResource.Outputs != null)
                _nodeWithOutputs.Add(builderItem);
            if (nodeResource.BoneIndices != null)
                _nodeWithBoneIndices.Add(builderItem);

            return thisNode;
        }

        private BaseNode BuildSingleNode(NodeResource nodeResource)
        {
            BaseNode thisNode = CreateNode(nodeResource.Type);
            if (thisNode != null)
            {
                if (nodeResource.Blend != null)
                {
                    // Blend, projection and effect settings require the created node to be a Node,
                    // because the casts throw InvalidCastException for any other BaseNode.
                    // Disabled is passed as the default blend description.
                    var blendState = ResourceConverter.Convert(nodeResource.Blend, BlendDescription.Disabled);
                    ((Node)thisNode).BlendState = _game.RenderSupport.BlendStatesManager.GetResource(blendState);
                }

                if (nodeResource.Projection != null)
                {
                    var projectionDesc = ResourceConverter.Convert(nodeResource.Projection, ProjectionDescription.Parallel);
                    ((Node)thisNode).ProjectionState = _game.GraphicsDevice.CreateState<ProjectionState>(projectionDesc);
                }

                if (nodeResource.Effect != null)
                {
                    ((Node)thisNode).Effect = _effectBuilder.BuildEffect(nodeResource.Effect);
                }

                if (nodeResource.TransformParent != -1)
                {
                    // TransformParent indexes _allNodes, which holds nodes in build order. It must
                    // therefore name a node that was finished before this one began, since neither
                    // this node nor its children are in the list yet. A value of -1 means there is
                    // no transform parent.
                    thisNode.ParentTransformModel = _allNodes[nodeResource.TransformParent].Node.TransformModel;
                }

                var properties = nodeResource.Properties;
                if (properties != null)
                {
                    PropertyMap propertyMap = thisNode.GetPropertyMap();

                    // A property name with no holder in the node's property map is skipped without
                    // error.
                    foreach (var pName in properties.Keys)
                    {
                        IPropertyHolder pHolder = propertyMap.GetPropertyHolder(pName);
                        if (pHolder != null)
                        {
                            ResourceConverter.SetObject(thisNode, pHolder, properties[pName]);
                        }
                    }
                }
            }
            return thisNode;
        }

        private BaseNode CreateNode(string type)
        {
            BaseNode node = null;

            Func<Game, IContentManager, BaseNode> factory;
            NodeBuildFunctions.TryGetValue(type, out factory);

            if (factory != null)
            {
                node = factory.Invoke(_game, _contentManager);
            }

            return node;
        }
    }
}
