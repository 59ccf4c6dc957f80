/*
 * Shares its name with the BinBuilders struct; code that imports both namespaces must qualify
 * which one it means. Holds a hierarchy root and read-only BuilderItem lists, one with every node
 * and four named for actions, state machines, outputs and bone indices.
 */
using Pulse.Scene.BinBuilders;
using System.Collections.Generic;

namespace Pulse.Scene.Builders
{
	public struct NodeBuilderResult
	{
		public BaseNode Hierarchy;

		public IReadOnlyList<BuilderItem> AllNodes;

		public IReadOnlyList<BuilderItem> NodeWithActions;

		public IReadOnlyList<BuilderItem> NodeWithStateMachine;

		public IReadOnlyList<BuilderItem> NodeWithOutputs;

		public IReadOnlyList<BuilderItem> NodeWithBoneIndices;
	}
}
