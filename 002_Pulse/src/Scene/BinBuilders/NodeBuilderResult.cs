/*
 * Root node plus a flat array of the built nodes.
 */
namespace Pulse.Scene.BinBuilders
{
	public struct NodeBuilderResult
	{
		public BaseNode Root;

		public BaseNode[] Nodes;
	}
}
