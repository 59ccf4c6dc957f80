/*
 * Keeps the manager's child nodes in a list whose order is their stacking order, bottom at index
 * 0, each paired with a NodeOption. Insertion places AlwaysBottom entries at the start, then
 * Normal ones, then AlwaysTop, then Modal at the very end. After every change Rearrange writes
 * each entry's index into its DrawOrder, so drawing follows the list. Events travel from the top
 * entry downward and usually stop at the first one. Add and Remove keep the list, the child
 * collection and the Added and Removed events in step.
 */
using System;
using System.Collections.Generic;
using Pulse.Components;
using Pulse.Content;
using Pulse.Events;

namespace Pulse.Scene
{
	public class NodeManager : Node, INodeManager
	{
	    /// <summary>
	    /// Order is stacking order, index 0 at the bottom; InternalAdd throws on a duplicate, so
	    /// each node appears at most once.
	    /// </summary>
	    readonly List<Tuple<Node, NodeOption>> _normalScenes = new List<Tuple<Node, NodeOption>>();

	    public NodeManager(Game game, IContentManager manager) : base(game, manager)
		{
		}

        public event Action<Node> Added;

        public event Action<Node> Removed;

        /// <summary>
        /// Walks from the top entry down. With [A normal, B normal transparent], B receives the
        /// event first; if B leaves it unaccepted the walk continues to A, which is not
        /// transparent, so the walk ends there.
        /// </summary>
        protected override void ProcessEvent(Event e)
        {
            const int bottomIndex = 0;
            int currentIndex = _normalScenes.Count;
            for(int count = currentIndex - 1; count >= bottomIndex; --count)
            {
                var current = _normalScenes[count];
                IEventListener listener = current.Item1;
                listener.SendEvent(e);

                // A modal entry ends the walk even when it is transparent; a transparent non-modal
                // entry passes on only events it did not accept.
                if(current.Item2.Mode != Mode.Modal)
                {
                    if (current.Item2.Transparent)
                    { 
                        if(!e.IsAccepted)
                            continue; //send event to the next object
                    }
                }
                break;
            }
        }

        public int Count
        {
            get
            {
                return _normalScenes.Count;
            }
        }

        public Node this[int index]
        {
            get
            {
                // An out-of-range index returns null instead of throwing.
                if (index < 0 || index >= _normalScenes.Count)
                    return null;
                return _normalScenes[index].Item1;
            }
        }

        public override bool Hidden
        {
            get
            {
                // Reports hidden only when BlockEvents and base.Hidden are both true; the setter
                // always changes the two together.
                return BlockEvents && base.Hidden;
            }
            set
            {
                BlockEvents = value;
                base.Hidden = value;
            }
        }

	    protected void InternalAdd(Node s, NodeOption option)
	    {
            // The duplicate check runs before any list change, so a rejected add leaves the order
            // untouched.
            if (Contains(s))
                throw new Exception("Scene object is already in scene manager");

	        switch(option.Mode) //specific layer
	        {
                case Mode.Modal:
	                _normalScenes.Add(new Tuple<Node, NodeOption>(s, option));
	                break;
	            case Mode.AlwaysBottom:
	                // Goes after the existing AlwaysBottom run: with [Bottom1, N1, Top1] the new
	                // entry lands at index 1.
	                int indexB = 0;
	                while(indexB < _normalScenes.Count)
	                {
                        Tuple<Node, NodeOption> ind = _normalScenes[indexB];
	                    if (ind.Item2.Mode == Mode.AlwaysBottom)
	                        ++indexB;
	                    else break;
	                }
                    _normalScenes.Insert(indexB, new Tuple<Node, NodeOption>(s, option));
	                break;
	            case Mode.AlwaysTop:
	                // Goes beneath the trailing Modal run: with [N1, Top1, M1] the index steps
	                // from 3 to 2 and stops at Top1, so the entry sits above Top1 and below M1.
	                int indexT = _normalScenes.Count;
	                while(indexT > 0)
	                {
                        Tuple<Node, NodeOption> ind = _normalScenes[indexT - 1];
                        if (ind.Item2.Mode == Mode.Modal)
	                        --indexT;
	                    else break;
	                }
                    _normalScenes.Insert(indexT, new Tuple<Node, NodeOption>(s, option));
	                 break;
	            default:
	                // Normal and any other mode go beneath trailing AlwaysTop and Modal entries:
	                // with [N1, Top1, M1] the index steps 3, 2, 1, so the entry lands just above
	                // N1.
	                int index = _normalScenes.Count;
	                while(index > 0 && (_normalScenes[index - 1].Item2.Mode == Mode.AlwaysTop || _normalScenes[index - 1].Item2.Mode == Mode.Modal))
	                     --index;
                    _normalScenes.Insert(index, new Tuple<Node, NodeOption>(s, option));
	                break;
	        }

            Rearrange();
	    }
 
        public void Add(Node s)
        {
            Add(s, NodeOption.Normal);
        }

	    public void Add(Node s, NodeOption option)
	    {
	        // The list insert comes first, so a duplicate throws before AddChild runs or Added
	        // fires.
	        InternalAdd(s, option);
            AddChild(s);

            if (Added != null)
                Added(s);
	    }

        protected Node InternalRemove(Node s)
        {
            if (s == null)
                return null;

            if (!Contains(s))
                throw new Exception("Scene object isn't in scene manager");

            Tuple<Node, NodeOption> found = _normalScenes.Find(a => a.Item1 == s);
            _normalScenes.Remove(found);
            Rearrange();
            return s;
        }

        public Node Remove(Node s, ComponentRemoveMode mode)
	    {
            // Unlike InternalRemove, which throws for a non-member, this returns null and leaves
            // everything unchanged.
            if (!Contains(s))
                return null;

	        InternalRemove(s);
            RemoveChild(s, mode);

            if (Removed != null)
                Removed(s);
            return s;
	    }

	    public Node Top()
	    {
	        return _normalScenes.Count == 0 ? null : _normalScenes[_normalScenes.Count - 1].Item1;
	    }

	    public Node RemoveTop(ComponentRemoveMode mode)
	    {
	        // The top entry is the last in the list, which may be a modal node.
	        Node top = Top();
	        if (top != null)
	            Remove(top, mode);
	        return top;
	    }

	    public void RaiseToTop(Node s)
	    {
            if (!IsNormal(s))
                return;

            Tuple<Node, NodeOption> normal = FindInNormal(s);
            // Only Normal entries move; re-inserting through InternalAdd puts the node above the
            // other Normal entries but still below AlwaysTop and Modal ones.
            if (normal.Item2.Mode == Mode.Normal)
            {
                _normalScenes.Remove(normal);
                InternalAdd(normal.Item1, normal.Item2);
                Rearrange();
            }
	    }

	    public void RaiseToBottom(Node s)
	    {
            if (!IsNormal(s))
                return;

            Tuple<Node, NodeOption> normal = FindInNormal(s);
            if (normal.Item2.Mode == Mode.Normal)
            {
                _normalScenes.Remove(normal);
                // The node lands just above the AlwaysBottom run, below every other Normal entry.
                int index = 0;
                while (index < _normalScenes.Count)
                {
                    if (_normalScenes[index].Item2.Mode == Mode.AlwaysBottom)
                        ++index;
                    else break;
                }
                _normalScenes.Insert(index, normal);
                Rearrange();
            }
	    }

	    public bool Contains(Node s)
	    {
            return _normalScenes.Exists(o => o.Item1 == s);
	    }

        bool IsNormal(GameComponent s)
        {
            // Matches by reference and only for entries in Normal mode.
            return _normalScenes.Exists(o => o.Item1 == s && o.Item2.Mode == Mode.Normal);
        }

        Tuple<Node, NodeOption> FindInNormal(Node s)
        {
            Tuple<Node, NodeOption>  normal = _normalScenes.Find(o => o.Item1 == s);
            return normal;
        }

        void Rearrange()
        {
            // DrawOrder becomes the list index, so three entries get 0, 1 and 2; none is negative,
            // so Node.DrawInOrder draws them after the manager's own DrawSelf.
            for (int i = 0; i < _normalScenes.Count; ++i)
            {
                Tuple<Node, NodeOption> p = _normalScenes[i];
                p.Item1.DrawOrder = i;
            }
        }
	}
}
