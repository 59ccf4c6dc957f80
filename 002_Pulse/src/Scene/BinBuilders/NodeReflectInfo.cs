/*
 * Arrays of property holders and method holders for one node.
 */
using Pulse.Components;

namespace Pulse.Scene.BinBuilders
{
	public struct NodeReflectInfo
	{
		public IPropertyHolder[] PropertyHolder;

		public IMethodHolder[] MethodHolder;
	}
}
