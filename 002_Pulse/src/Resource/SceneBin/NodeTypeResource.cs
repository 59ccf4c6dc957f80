/*
 * A node type code together with arrays of its property and method type descriptions.
 */
using System;

namespace Pulse.Resource.SceneBin
{
	public struct NodeTypeResource
	{
		public int Type;

		public PropertyTypeResource[] PropertyTypes;

		public MethodTypeResource[] MethodTypes;
	}
}
