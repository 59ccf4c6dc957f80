/*
 * Keeps a stack of nodes all loaded from one scene by one content manager. Initialize preloads a
 * given number of nodes, TakeNode pops one or loads a new node when the stack is empty, and
 * PutNode pushes a node back with no reset or duplicate check. Deinitialize disposes only the
 * nodes currently in the stack.
 */
using System;
using System.Collections.Generic;
using Pulse.Components;
using Pulse.Content;
using Pulse.Scene;
using BelviRen.Common;

namespace BelviRen.Play
{
	internal class NodePool
	{
		readonly IContentManager _contentManager;
		readonly string _sceneName;
		readonly Stack<Node> _nodes = new Stack<Node>();

		public NodePool(IContentManager contentManager, string sceneName)
		{
			_contentManager = contentManager;
			_sceneName = sceneName;
		}

		public void Initialize(int capacity)
		{
			for (var i = 0; i < capacity; i ++)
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
			// An empty pool grows on demand. After such extra nodes are returned, the stack holds
			// more nodes than the initial capacity.
			if (_nodes.Count <= 0)
			{
				return CreateNodeImpl(false);
			}
			else
			{
				return _nodes.Pop();
			}
		}

		public void PutNode(Node node)
		{
			_nodes.Push(node);
		}

		Node CreateNodeImpl(bool initialization)
		{
			var node = _contentManager.Load<Node>(_sceneName);
			node.Initialize();
			return node;
		}
	}
}
