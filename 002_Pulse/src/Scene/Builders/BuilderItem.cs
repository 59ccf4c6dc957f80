/*
 * Pairs a scene node with its resource and allocates one empty slot per resource action for the
 * built actions, leaving the array null when the resource lists no actions.
 */
using Pulse.Actions;
using Pulse.Rules;
using Pulse.Resource.SceneJson;


namespace Pulse.Scene.Builders
{
	 public struct BuilderItem
	{
		public BaseNode Node;
		public AbstractAction[] BuildedActions;
		public NodeResource NodeResource;

		public BuilderItem(BaseNode node, NodeResource nodeResource)
		{
			BuildedActions=null;
			Node=node;
			NodeResource=nodeResource;
			if(nodeResource.Actions!=null)
				BuildedActions=new AbstractAction[nodeResource.Actions.Length];
		}
	}
}
