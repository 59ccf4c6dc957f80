/*
 * Virtualized scroll view that keeps view objects only for the items VisibleIndexes reports.
 * UpdateContent runs on initialize, on each scroll and after model, binding or size-mode changes.
 * It reuses the context of each item still visible, asks the binding to create contexts for newly
 * visible items, and returns the rest to the binding's cache. Subclasses supply the layout through
 * VisibleIndexes, UpdateGeometry and SetContentSize, wrapped by BeginUpdateContent and
 * EndUpdateContent. Model changes inside a range update the items in place through Binding.SetData
 * when possible.
 */
using System;
using System.Collections.Generic;
using Pulse.MVC;
using Index = Pulse.MVC.Index;

namespace Pulse.Scene
{
    /// <summary>
    /// Pairs a model index with the rectangle whose X and Y become the position of that item's
    /// views.
    /// </summary>
    public struct VisualIndex
    {
        public Index Index;
        public RectangleF VisualRect;

        public VisualIndex(Index index, RectangleF rect)
        {
            Index = index;
            VisualRect = rect;
        }
    }

    public abstract class AbstractScrollViewNode : ScrollNode
    {
        public event Action<Index> IndexTouch;
        public event Action<Index> IndexTouchUp;

        protected AbstractModel Model;

        protected SizeMode sizeMode;

        /// <summary>
        /// Contexts of the items now shown. During UpdateContent, each reused context is moved out
        /// of this list, so what remains afterwards is no longer visible.
        /// </summary>
        private LinkedList<ScrollItemContext> _currentList;
        /// <summary>
        /// Collects the new visible set during UpdateContent and is empty between calls, because
        /// the lists are swapped after FlushCache clears this one's partner.
        /// </summary>
        private LinkedList<ScrollItemContext> _tempList;

        private IDataViewBinding _binding;

        protected AbstractScrollViewNode(Game game,
                                        IDataViewBinding binding)
            : base(game, Size.Empty)
        {
            Binding = binding;
            _currentList = new LinkedList<ScrollItemContext>();
            _tempList = new LinkedList<ScrollItemContext>();
            // Each scroll step rebuilds the visible set and repositions the reused views.
            Scroll += (offset) =>
            {
                UpdateContent(true);
            };
        }

        #region Methods

        protected override void OnInitialize()
        {
            base.OnInitialize();
            UpdateGeometry();
            UpdateContent(true);
        }

        protected override void OnDeinitialize()
        {
            // Flushing before Binding.Deinitialize hands the contexts back while the binding is
            // still usable.
            FlushCache();
            if (Binding != null)
            {
                Binding.Deinitialize();
            }
            base.OnDeinitialize();
        }

        public abstract List<VisualIndex> VisibleIndexes();

        public abstract RectangleF VisualRect(Index index);

        public void AddContent(IScrollItem itemView)
        {
            if (itemView != null)
            {
                for (int a = 0; a < itemView.Views.Count; a++)
                {
                    var view = itemView.Views[a];
                    ContentView.AddChild(view);
                }
            }
        }

        public void RemoveContent(IScrollItem itemView, ComponentRemoveMode mode)
        {
            if (itemView != null)
            {
                for (int a = 0; a < itemView.Views.Count; a++)
                {
                    var view = itemView.Views[a];
                    ContentView.RemoveChild(view, mode);
                }
            }
        }

        protected abstract void BeginUpdateContent();

        protected abstract void EndUpdateContent();

        protected abstract void UpdateGeometry();

        protected abstract void SetContentSize(Size size, Index index);

        public SizeMode SizeMode
        {
            get 
            {
                return sizeMode;
            }
            set
            {
                if (sizeMode != value)
                {
                    sizeMode = value;
                    // Before initialization the new mode is only stored; OnInitialize applies it.
                    if (IsInitialized)
                    {
                        UpdateGeometry();
                        UpdateContent(true);
                    }
                }
            }
        }

        public virtual AbstractModel DataModel
        {
            get
            {
                return Model;
            }
            set
            {
                if (Model != null)
                {
                    Model.DataChanged -= OnModelChanged;
                }
                Model = value;
                if (Model != null)
                {
                    Model.DataChanged += OnModelChanged;
                }
                // Runs even when the same model is set again. Once initialized, it drops every
                // context, because their indexes may refer to the old data.
                OnModelChanged();
            }
        }

        public IDataViewBinding Binding
        {
            get
            {
                return _binding;
            }
            set
            {
                if (_binding != null)
                {
                    // Runs before _binding changes, so FlushCache returns the contexts to the
                    // binding that created them.
                    FlushCache();
                    _binding.ItemSizeChanged -= OnObjectSizeChanged;
                }
                _binding = value;
                if (_binding != null)
                {
                    _binding.ItemSizeChanged += OnObjectSizeChanged;
                }
                OnBindingChanged();
            }
        }

        /// <summary>
        /// setNewPositions false keeps the current positions of reused items and positions only the
        /// new ones, as used after a model range update.
        /// </summary>
        protected void UpdateContent(bool setNewPositions)
        {
            if (DataModel != null && Binding != null)
            {
                BeginUpdateContent();

                List<VisualIndex> visibleIndices = VisibleIndexes();

                int visContentSize = visibleIndices.Count;

                for (int i = 0; i < visContentSize; i++)
                {
                    VisualIndex visibleItem = visibleIndices[i];

                    var currentItem = _currentList.First;
                    // Linear search of the shown items by index; a miss means the item has just
                    // become visible.
                    for (; currentItem != null; currentItem = currentItem.Next)
                    {
                        if (currentItem.Value.Index == visibleItem.Index)
                        {
                            break;
                        }
                    }

                    ScrollItemContext context;
                    if (currentItem == null)
                    {
                        Index itemIndex = visibleItem.Index;
                        var item = DataModel.Data(itemIndex);
                        context = Binding.CreateItemContext(itemIndex, item);
                        IScrollItem views = context.ScrollItem;
                        if (views != null)
                        {
                            // Order, position and, in AutoSize, the content size are all set
                            // before the views join ContentView.
                            context.SetOrder(Model.OrderRole(itemIndex));
                            for (int w = 0; w < views.Views.Count; w++)
                            {
                                var part = views.Views[w];
                                part.TransformModel.Position = new Vector2D(visibleItem.VisualRect.X, visibleItem.VisualRect.Y);
                            }
                            // get item size from item's view
                            if (sizeMode == SizeMode.AutoSize)
                            {
                                Size size = context.ScrollItem.ItemSize;
                                SetContentSize(size, itemIndex);
                            }
                            AddContent(context.ScrollItem);
                        }
                    }
                    else
                    {
                        context = currentItem.Value;
                        IScrollItem views = context.ScrollItem;
                        if (views != null)
                        {
                            if (setNewPositions)
                            {
                                for (int w = 0; w < views.Views.Count; w++)
                                {
                                    var part = views.Views[w];
                                    part.TransformModel.Position = new Vector2D(visibleItem.VisualRect.X, visibleItem.VisualRect.Y);
                                }
                            }
                        }
                        // Taking the context out of _currentList protects it from the FlushCache
                        // below.
                        _currentList.Remove(currentItem);
                    }
                    _tempList.AddLast(context);
                }

                // What is left in _currentList scrolled out of view, so its views are removed and
                // its contexts cached.
                FlushCache();

                // After the swap, _currentList holds the new visible set and _tempList is the list
                // that FlushCache just emptied.
                var tmp = _tempList;
                _tempList = _currentList;
                _currentList = tmp;

                EndUpdateContent();
            }
        }

        /// <summary>
        /// Only acts when the resized item is shown now; the first context whose ScrollItem equals
        /// so is resized and the search stops.
        /// </summary>
        protected void OnObjectSizeChanged(IScrollItem so, Size size)
        {
            var currentItem = _currentList.First;
            for (; currentItem != null; currentItem = currentItem.Next)
            {
                IScrollItem current = currentItem.Value.ScrollItem;
                if (current != null && current.Equals(so))
                {

                    BeginUpdateContent();
                    SetContentSize(size, currentItem.Value.Index);
                    EndUpdateContent();

                    break;
                }                
            }
        }

        protected virtual void OnModelChanged(Index leftTop, Index rightBottom, int role)
        {
            if (IsInitialized)
            {
                // Updates only for a valid range from this view's own model, with both corners
                // from the same model.
                if (leftTop.IsValid
                    && rightBottom.IsValid
                    && leftTop.Model == rightBottom.Model
                    && leftTop.Model == DataModel)
                {
                    var currentItem = _currentList.First;
                    var removeList = new List<LinkedListNode<ScrollItemContext>>();

                    for (; currentItem != null; currentItem = currentItem.Next)
                    {
                        Index index = currentItem.Value.Index;
                        ScrollItemContext context = currentItem.Value;
                        IScrollItem views = context.ScrollItem;

                        // Both bounds are inclusive: rows 2 to 4 in column 0 match three items.
                        if (index.Column >= leftTop.Column && index.Column <= rightBottom.Column
                            && index.Row >= leftTop.Row && index.Row <= rightBottom.Row)
                        {
                            // If SetData cannot update the views in place, or the context has
                            // none, the item is dropped here and rebuilt by the UpdateContent
                            // below, since it is no longer in _currentList.
                            if (views == null || !Binding.SetData(index, views, DataModel.Data(index), role))
                            {
                                Binding.CacheItemContext(context);
                                RemoveContent(views, ComponentRemoveMode.Remove);
                                removeList.Add(currentItem);
                            }
                            else if (sizeMode == SizeMode.AutoSize)
                            {
                                Size size = views.ItemSize;
                                SetContentSize(size, index);
                            }
                        }
                    }

                    // Removal happens after the walk so the linked-list iteration is not
                    // disturbed.
                    for (int i = 0, count = removeList.Count; i < count; i++)
                    {
                        _currentList.Remove(removeList[i]);
                    }

                    UpdateContent(false);
                }
            }
        }

        protected virtual void DoIndexTouch(Index index)
        {
            if (IndexTouch != null)
            {
                IndexTouch(index);
            }
        }

        protected virtual void DoIndexTouchUp(Index index)
        {
            if (IndexTouchUp != null)
            {
                IndexTouchUp(index);
            }
        }

        protected virtual void OnBindingChanged()
        {
            if (IsInitialized)
            {
                UpdateGeometry();
                UpdateContent(true);
            }
        }

        protected virtual void OnModelChanged()
        {
            if (IsInitialized)
            {
                // Every shown context is released before geometry is recomputed for the new model.
                FlushCache();

                UpdateGeometry();
                UpdateContent(true);
            }
        }

        /// <summary>
        /// Removes the views of every shown item and gives each context back to the current
        /// binding, leaving _currentList empty.
        /// </summary>
        private void FlushCache()
        {
            var currentItem = _currentList.First;
            for (; currentItem != null; currentItem = currentItem.Next)
            {
                var item = currentItem.Value;
                RemoveContent(item.ScrollItem, ComponentRemoveMode.Remove);
                Binding.CacheItemContext(item);
            }
            _currentList.Clear();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && _binding != null)
            {
                _binding.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
    }
}
