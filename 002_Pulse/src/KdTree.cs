/*
 * Packs rectangles of given sizes into a growing area using a tree of KdNode regions. KdNode
 * reports free regions back through AddFreeKdNode and RemoveFreeKdNode. The tree keeps these in a
 * list ordered by area, largest first. Insert only tries the current frame and returns null when
 * the size does not fit. Append grows the root instead, then places the size in the new space.
 */
using System.Collections.Generic;
using System;

namespace Pulse
{
    /// <summary>
    /// Orders nodes by descending area, so a 10x10 frame sorts before a 5x5 one.
    /// </summary>
    internal class KdNodeSquareComparer : IComparer<KdNode>
    {
        public int Compare(KdNode x, KdNode y)
        {
            return (y.Frame.Width * y.Frame.Height) - (x.Frame.Width * x.Frame.Height);
        }
    }

    public class KdTree
    {
        private readonly List<KdNode> _sortedBySquareList;
        private KdNode _root;
        private static readonly KdNodeSquareComparer Comparer = new KdNodeSquareComparer(); 

        public KdTree(Rectangle frame)
        {
            _sortedBySquareList = new List<KdNode>();

            _root = new KdNode(this, frame);
        }

        public Rectangle FrameRectangle
        {
            get
            {
                return _root.Frame;
            }
        }

        public Rectangle MaxFreeNodeFrame
        {
            get
            {
                // The largest free frame is always at index 0; an empty list makes this throw.
                return _sortedBySquareList[0].Frame;
            }
        }

        public KdNode Insert(Size rect)
        {
            return _root.Insert(rect);
        }

        public KdNode Append(Size rect)
        {
            KdNode node = _root.Insert(rect);
            if (node == null)
            {
                KdNode newRoot;
                KdNode newSubNode;
                // Compares stacking the new size below the old root with placing it to the right,
                // each with a gap of one unit, and keeps the layout of smaller area. For a 100x50
                // root and a 30x40 size, right gives 131x50 = 6550 and below gives 100x91 = 9100,
                // so the frame becomes 131x50.
                int horz = _root.Frame.Width + rect.Width + 1;
                int horzHeight = Math.Max(_root.Frame.Height, rect.Height);

                int vert = Math.Max(_root.Frame.Width, rect.Width);
                int vertWidth = _root.Frame.Height + rect.Height + 1;
                if (vert * vertWidth < horz*horzHeight)
                {
                    newRoot = new KdNode(this, new Rectangle(0, 0, vert, vertWidth));
                    newSubNode = new KdNode(this, new Rectangle(0, _root.Frame.Height + 1, vert, rect.Height));
                    newRoot.Child1St = _root;
                    newRoot.Child2Nd = newSubNode;
                    _root = newRoot;
                    return newSubNode.Insert(rect);
                }
                else
                {
                    newRoot = new KdNode(this, new Rectangle(0, 0, horz, horzHeight));
                    newSubNode = new KdNode(this, new Rectangle(_root.Frame.Width + 1, 0, rect.Width, horzHeight));
                    newRoot.Child1St = _root;
                    newRoot.Child2Nd = newSubNode;
                    _root = newRoot;
                    return newSubNode.Insert(rect);
                }
            }
            else
            {
                return node;
            }
        }


        internal void AddFreeKdNode(KdNode node)
        {
            // A negative result is the complement of the insertion point, which keeps the list
            // sorted.
            int index = _sortedBySquareList.BinarySearch(node, Comparer);
            if (index < 0)
                index = ~index;

            _sortedBySquareList.Insert(index, node);
        }

        internal void RemoveFreeKdNode(KdNode node)
        {
            _sortedBySquareList.Remove(node);
        }
    }
}
