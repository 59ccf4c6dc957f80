/*
 * Indexed node collection that also draws, updates, listens for events and can be disposed; Count
 * and the indexer expose it, Added and Removed report changes, and both Remove and RemoveTop
 * default to ComponentRemoveMode.Deinitialize.
 */
using Pulse.Events;
using System;

namespace Pulse.Scene
{
	public interface INodeManager : IDrawable, IUpdateable, IEventListener, IDisposable
	{
		int Count { get; }

		Node this[int index] { get; }

		event Action<Node> Added;

		event Action<Node> Removed;

		void Add(Node s);

		void Add(Node s, NodeOption option);

		Node Remove(Node s, ComponentRemoveMode mode = ComponentRemoveMode.Deinitialize);

		Node Top();

		Node RemoveTop(ComponentRemoveMode mode = ComponentRemoveMode.Deinitialize);

		void RaiseToTop(Node s);

		void RaiseToBottom(Node s);

		bool Contains(Node s);
	}
}
