/*
 * Keeps a stack of loaded, initialized copies of one scene so nodes can be reused instead of
 * reloaded. Initialize preloads a count, TakeNode pops the most recently returned node or loads a
 * new one when the stack is empty, and PutNode pushes a node back unchanged. Deinitialize disposes
 * only the nodes currently in the stack.
 */
using System;
using System.Collections.Generic;
using Pulse.Content;
using Pulse.Scene;

namespace BelviRen.Play
{
	internal class NodePool
	{
		private readonly IContentManager _contentManager;
		private readonly string _sceneName;

		private readonly Stack<Node> _nodes = new Stack<Node>();

		public NodePool(IContentManager contentManager, String sceneName)
		{
			_contentManager = contentManager;
			_sceneName = sceneName;
		}

		public void Initialize(int capacity)
		{
			for (int i = 0; i < capacity; i++)
			{
				_nodes.Push(CreateNodeImpl(true));
			}
		}

		public void Deinitialize()
		{
			foreach (var node in _nodes)
			{
				node.Dispose();
			}

			_nodes.Clear();
		}
	
		public Node TakeNode()
		{
			return _nodes.Count > 0 ? _nodes.Pop() : CreateNodeImpl(false);
		}

		public void PutNode(Node node)
		{
			_nodes.Push(node);
		}

		private Node CreateNodeImpl(bool initialization)
		{
			Node node = _contentManager.Load<Node>(_sceneName);
			node.Initialize();
			return node;
		}
	}
}
