namespace Pulse
{
    /// <summary>
    /// Area of a KdTree. A leaf is free until a rectangle takes it whole; a larger leaf is split in
    /// two, along the side with more room left, keeping a 1-pixel gap between the parts. Free
    /// leaves are listed in the tree.
    /// </summary>
    public class KdNode
    {
        private readonly KdTree _tree;
        private KdNode _child1St;
        private KdNode _child2Nd;
        private bool _used;

        public readonly Rectangle Frame;

        public KdNode(KdTree tree, Rectangle frame)
        {
            _tree = tree;
            Frame = frame;
            _tree.AddFreeKdNode(this);
        }

        /// <summary>
        /// A node with children is no longer free.
        /// </summary>
        public KdNode Child1St
        {
            get { return _child1St; }
            set
            {
                _child1St = value;
                _tree.RemoveFreeKdNode(this);
            }
        }

        public KdNode Child2Nd
        {
            get { return _child2Nd; }
            set
            {
                _child2Nd = value;
                _tree.RemoveFreeKdNode(this);
            }
        }

        /// <summary>
        /// The leaf that now holds the rectangle, or null when it fits nowhere under this node.
        /// </summary>
        public KdNode Insert(Size rect)
        {
            if (_child1St != null || _child2Nd != null)
            {
                KdNode node = _child1St != null ? _child1St.Insert(rect) : null;
                return node ?? (_child2Nd != null ? _child2Nd.Insert(rect) : null);
            }

            if (_used || rect.Width > Frame.Width || rect.Height > Frame.Height)
                return null;

            if (rect.Width == Frame.Width && rect.Height == Frame.Height)
            {
                _used = true;
                _tree.RemoveFreeKdNode(this);
                return this;
            }

            int restWidth = Frame.Width - rect.Width;
            int restHeight = Frame.Height - rect.Height;
            if (restWidth > restHeight)
            {
                Child1St = new KdNode(_tree, new Rectangle(Frame.X, Frame.Y, rect.Width, Frame.Height));
                if (restWidth > 1)
                    Child2Nd = new KdNode(_tree, new Rectangle(Frame.X + rect.Width + 1, Frame.Y, restWidth - 1, Frame.Height));
            }
            else
            {
                Child1St = new KdNode(_tree, new Rectangle(Frame.X, Frame.Y, Frame.Width, rect.Height));
                if (restHeight > 1)
                    Child2Nd = new KdNode(_tree, new Rectangle(Frame.X, Frame.Y + rect.Height + 1, Frame.Width, restHeight - 1));
            }
            return _child1St.Insert(rect);
        }
    }
}
