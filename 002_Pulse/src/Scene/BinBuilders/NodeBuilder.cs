/*
 * Turns a flat list of serialized scene node resources into node objects and links them into a
 * tree. BuildNodes walks the requested indices in order and dispatches each resource through a
 * static table keyed by its node type code. Each build function creates the matching node class
 * and passes it to CopyFields, which applies stored property values through reflection holders and
 * attaches children built earlier in the same pass. The reflection info given to BuildNodes is
 * stored on the instance so the static build functions can read it, and the last node built
 * becomes the root.
 */
using System;
using System.Xml.Serialization;
using Pulse.Components;
using Pulse.Content;
using Pulse.Resource.SceneBin;

namespace Pulse.Scene.BinBuilders
{
	/// <summary>
	/// Shared build buffer handed to every build function so CopyFields can find already built
	/// children by relative position.
	/// </summary>
	public class NodeArray
	{
		/// <summary>
		/// One slot per entry of the index list, filled in build order; a slot is assigned only
		/// after its build function returns.
		/// </summary>
		public BaseNode[] Nodes;
		/// <summary>
		/// Slot currently being built; child offsets in a resource are subtracted from this value.
		/// </summary>
		public int CurrentIndex;
	}

	public sealed class NodeBuilder
	{
		/// <summary>
		/// Indexed by the resource's node type code; codes with no builder leave a null slot, and
		/// invoking that slot throws.
		/// </summary>
		private static readonly Func<NodeBuilder, ContainerResource, NodeArray, BaseNode>[] NodeBuildFunctions
			= CreateNodeBuildFunctions();

		private readonly Game _game;
		private readonly IContentManager _contentManager;
		/// <summary>
		/// Set at the start of each BuildNodes call and read by the static build functions through
		/// the instance argument, so it must be assigned before any node is built.
		/// </summary>
		private NodeReflectInfo[] _reflectInfos;

		public NodeBuilder(Game game, IContentManager manager)
		{
			_game = game;
			_contentManager = manager;
		}

		private static Func<NodeBuilder, ContainerResource, NodeArray, BaseNode>[] CreateNodeBuildFunctions()
		{
			// Table size 39 covers type codes 0 through 38; the highest code assigned here is
			// 0x26, which is 38.
			var functions = new Func<NodeBuilder, ContainerResource, NodeArray, BaseNode>[39];
			functions[0x10] = BuildContainerNode;
			functions[0x02] = BuildStreamingNode;
			functions[0x01] = BuildSoundNode;
			functions[0x05] = BuildSpriteNode;
			functions[0x06] = BuildTileNode;
			functions[0x07] = BuildNinePatchNode;
			functions[0x09] = BuildVideoSpriteNode;
			functions[0x0c] = BuildMultilineBitmapTextNode;
			functions[0x0d] = BuildMultilineTtfTextNode;
			functions[0x0e] = BuildParticleNode;
			functions[0x12] = BuildScreenAlignmentNode;
			functions[0x08] = BuildTextureRendererNode;
			functions[0x0a] = BuildBitmapTextNode;
			functions[0x0b] = BuildTtfTextNode;
			functions[0x1c] = BuildRenderTargetNode;
			functions[0x19] = BuildMaskTextureNode;
			functions[0x21] = BuildButtonNode;
			functions[0x22] = BuildCheckBoxNode;
			functions[0x23] = BuildTtfTextEditNode;
			functions[0x24] = BuildBitmapTextEditNode;
			functions[0x26] = BuildProgressNode;
			functions[0x1e] = BuildGlowNode;
			functions[0x1d] = BuildBlurNode;
			functions[0x18] = BuildColorCorrectionNode;

			return functions;
		}

		private static BaseNode BuildColorCorrectionNode(NodeBuilder instance, ContainerResource resource, NodeArray array)
		{
			var node = new ColorCorrectionNode(instance._game, instance._contentManager);

			return CopyFields(instance._reflectInfos, resource, node, array);
		}

		private static BaseNode BuildContainerNode(NodeBuilder instance, ContainerResource resource, NodeArray array)
		{
			var node = new Node(instance._game, instance._contentManager);

			return CopyFields(instance._reflectInfos, resource, node, array);
		}

		private static BaseNode BuildGlowNode(NodeBuilder instance, ContainerResource resource, NodeArray array)
		{
			var node = new GlowNode(instance._game, instance._contentManager);

			return CopyFields(instance._reflectInfos, resource, node, array);
		}

		private static BaseNode BuildBlurNode(NodeBuilder instance, ContainerResource resource, NodeArray array)
		{
			var node = new BlurNode(instance._game, instance._contentManager);

			return CopyFields(instance._reflectInfos, resource, node, array);
		}

		private static BaseNode BuildTtfTextEditNode(NodeBuilder instance, ContainerResource resource, NodeArray array)
		{
			var node = new TtfTextEditNode(instance._game, instance._contentManager);

			return CopyFields(instance._reflectInfos, resource, node, array);
		}

		private static BaseNode BuildBitmapTextEditNode(NodeBuilder instance, ContainerResource resource, NodeArray array)
		{
			var node = new BitmapTextEditNode(instance._game, instance._contentManager);

			return CopyFields(instance._reflectInfos, resource, node, array);
		}

		private static BaseNode BuildCheckBoxNode(NodeBuilder instance, ContainerResource resource, NodeArray array)
		{
			var node = new CheckBoxNode(instance._game, instance._contentManager);

			return CopyFields(instance._reflectInfos, resource, node, array);
		}

		private static BaseNode BuildButtonNode(NodeBuilder instance, ContainerResource resource, NodeArray array)
		{
			var node = new ButtonNode(instance._game, instance._contentManager);

			return CopyFields(instance._reflectInfos, resource, node, array);
		}

		private static BaseNode BuildProgressNode(NodeBuilder instance, ContainerResource resource, NodeArray array)
		{
			var node = new ProgressBarNode(instance._game, instance._contentManager);

			return CopyFields(instance._reflectInfos, resource, node, array);
		}

		private static BaseNode BuildMaskTextureNode(NodeBuilder instance, ContainerResource resource, NodeArray array)
		{
			var node = new MaskTextureNode(instance._game, instance._contentManager);

			return CopyFields(instance._reflectInfos, resource, node, array);
		}

		private static BaseNode BuildRenderTargetNode(NodeBuilder instance, ContainerResource resource, NodeArray array)
		{
			var node = new RenderTargetOutputNode(instance._game, instance._contentManager);

			return CopyFields(instance._reflectInfos, resource, node, array);
		}

		private static BaseNode BuildScreenAlignmentNode(NodeBuilder instance, ContainerResource resource, NodeArray array)
		{
			var node = new ScreenAlignmentNode(instance._game, instance._contentManager);

			return CopyFields(instance._reflectInfos, resource, node, array);
		}

		private static BaseNode BuildParticleNode(NodeBuilder instance, ContainerResource resource, NodeArray array)
		{
			var node = new EmotionParticleNode(instance._game, instance._contentManager);

			return CopyFields(instance._reflectInfos, resource, node, array);
		}

		private static BaseNode BuildVideoSpriteNode(NodeBuilder instance, ContainerResource resource, NodeArray array)
		{
			var node = new VideoSpriteNode(instance._game, instance._contentManager);

			return CopyFields(instance._reflectInfos, resource, node, array);
		}

		private static BaseNode BuildBitmapTextNode(NodeBuilder instance, ContainerResource resource, NodeArray array)
		{
			var node = new BitmapTextNode(instance._game, instance._contentManager);

			return CopyFields(instance._reflectInfos, resource, node, array);
		}

		private static BaseNode BuildTtfTextNode(NodeBuilder instance, ContainerResource resource, NodeArray array)
		{
			var node = new TtfTextNode(instance._game, instance._contentManager);

			return CopyFields(instance._reflectInfos, resource, node, array);
		}

		private static BaseNode BuildTextureRendererNode(NodeBuilder instance, ContainerResource resource, NodeArray array)
		{
			var node = new TextureRendererNode(instance._game, instance._contentManager);

			return CopyFields(instance._reflectInfos, resource, node, array);
		}

		private static BaseNode BuildNinePatchNode(NodeBuilder instance, ContainerResource resource, NodeArray array)
		{
			var node = new NinePatchNode(instance._game, instance._contentManager);

			return CopyFields(instance._reflectInfos, resource, node, array);
		}

		private static BaseNode BuildTileNode(NodeBuilder instance, ContainerResource resource, NodeArray array)
		{
			var node = new TileNode(instance._game, instance._contentManager);

			return CopyFields(instance._reflectInfos, resource, node, array);
		}

		private static BaseNode BuildSpriteNode(NodeBuilder instance, ContainerResource resource, NodeArray array)
		{
			var node = new SpriteNode(instance._game, instance._contentManager);

			return CopyFields(instance._reflectInfos, resource, node, array);
		}

		private static BaseNode BuildMultilineBitmapTextNode(NodeBuilder instance, ContainerResource resource, NodeArray array)
		{
			var node = new MultilineBitmapTextNode(instance._game, instance._contentManager);

			return CopyFields(instance._reflectInfos, resource, node, array);
		}

		private static BaseNode BuildMultilineTtfTextNode(NodeBuilder instance, ContainerResource resource, NodeArray array)
		{
			var node = new MultilineTtfTextNode(instance._game, instance._contentManager);

			return CopyFields(instance._reflectInfos, resource, node, array);
		}

		private static BaseNode BuildStreamingNode(NodeBuilder instance, ContainerResource resource, NodeArray array)
		{
			// Streaming and sound nodes are the only ones built here with an explicit
			// ComponentLifeMode, set to Auto.
			var node = new StreamingNode(instance._game, instance._contentManager, ComponentLifeMode.Auto);

			return CopyFields(instance._reflectInfos, resource, node, array);
		}

		private static BaseNode BuildSoundNode(NodeBuilder instance, ContainerResource resource, NodeArray array)
		{
			var node = new SoundNode(instance._game, instance._contentManager, ComponentLifeMode.Auto);

			return CopyFields(instance._reflectInfos, resource, node, array);
		}

		/// <summary>
		/// nodeIndices gives the build order as positions in nodeResources, and every resource
		/// reached must be a ContainerResource or the cast throws.
		/// </summary>
		public NodeBuilderResult BuildNodes(NodeReflectInfo[] reflectInfos, int[] nodeIndices, NodeResource[] nodeResources)
		{
			// Stored before the early return so the instance always holds the latest reflection
			// info.
			_reflectInfos = reflectInfos;
			var result = new NodeBuilderResult();
			// With no resources the result comes back with Nodes and Root left unset.
			if (nodeResources == null || nodeResources.Length <= 0)
				return result;

			var array = new NodeArray
				{
					Nodes = new BaseNode[nodeIndices.Length]
				};
			for (int i = 0; i < nodeIndices.Length; i++)
			{
				// Indirection lets the build order differ from the storage order of resources.
				var nodeResource = (ContainerResource)nodeResources[nodeIndices[i]];

				// Must be set before dispatch because CopyFields resolves child offsets against
				// it.
				array.CurrentIndex = i;
				array.Nodes[i] = NodeBuildFunctions[nodeResource.NodeType.Type](this,
				                                                                 nodeResource,
				                                                                 array);
			}
			result.Nodes = array.Nodes;
			// Children always point backward, so the tree is built bottom up and the final entry
			// is taken as the root.
			result.Root = array.Nodes[array.Nodes.Length - 1];

			return result;
		}

		/// <summary>
		/// Applies serialized property values to a fresh node and attaches its children, returning
		/// the same node.
		/// </summary>
		private static BaseNode CopyFields(NodeReflectInfo[] reflectInfos, ContainerResource nodeResource, BaseNode node, NodeArray array)
		{
			var nodeType = nodeResource.NodeType;
			// Reflection info is selected by the same type code used to pick the build function,
			// so both tables share one numbering.
			var propertyHolderArray = reflectInfos[nodeType.Type].PropertyHolder;
			var propertyIndices = nodeResource.PropertiesIndices;
			var propertyValues = nodeResource.PropertiesValue;
			// PropertiesIndices and PropertiesValue are read as parallel arrays; the value count
			// sets the loop length.
			for (int i = 0; i < propertyValues.Length; i++)
			{
				var propertyHolder = propertyHolderArray[propertyIndices[i]];

				// A null holder makes that property be skipped silently instead of failing the
				// build.
				if (propertyHolder != null)
					propertyHolder.SetObject(node, propertyValues[i]);
			}

			var children = nodeResource.Children;
			// Each child is stored as a backward offset from the current slot: with CurrentIndex 5
			// and an offset of 2, Nodes[3] is attached, so children must precede their parent in
			// the build order.
			for (int i = 0; i < children.Length; i++)
				node.AddChild(array.Nodes[array.CurrentIndex - children[i]]);

			return node;
		}
	}
}
