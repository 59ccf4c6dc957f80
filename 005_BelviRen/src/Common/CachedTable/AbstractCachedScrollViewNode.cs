/*
 * Shows item views only for the visible cells of a scroll view and recycles them through a pool
 * keyed by cell index. Each UpdateContent pass asks the subclass for the visible cells and frees
 * the pool entries of cells that are no longer visible. For each visible cell it then reuses the
 * view already shown there, or the view pooled under that index, or a free pooled view, or a new
 * view from the binding. FlushCache removes views that no visible cell took from ContentView with
 * Dispose. The two linked lists are then swapped, so _currentList describes the last pass.
 * Subclasses supply the layout through the abstract members, and BeginUpdateContent and
 * EndUpdateContent bracket a pass so that a size change can trigger a relayout.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Pulse;
using Pulse.Scene;
using Pulse.MVC;

namespace BelviRen.Common.CachedTable
{
    /// <summary>
    /// Scroll view that reuses the item views in itemPool and gives them only to the
    /// cells that are visible. In each pool entry, Item2 true means the view is free to reuse and
    /// false means it is bound to the cell at its key.
    /// </summary>
    public abstract class AbstractCachedScrollViewNode : ScrollNode
    {
        protected AbstractModel Model;
        protected SizeMode sizeMode;

        public event Action<Index> IndexTouch;
        public event Action<Index> IndexTouchUp;

        /// <summary>
        /// Holds the ItemSize of the last view created by the DataModel setter; OnModelChanged()
        /// applies it to every row of column 0.
        /// </summary>
        private Size _itemSize = Size.Empty;
        /// <summary>
        /// _currentList holds the contexts shown after the last UpdateContent pass. _tempList
        /// collects the contexts of the pass in progress and is empty between passes, because
        /// FlushCache clears _currentList before the two are swapped.
        /// </summary>
        private LinkedList<ScrollItemContext> _currentList;
        private LinkedList<ScrollItemContext> _tempList;
        private IDataViewBinding _binding;
        private Dictionary<Index, Tuple<IScrollItem, bool>> itemPool = new Dictionary<Index, Tuple<IScrollItem, bool>>();

        /// <summary>
        /// Caps only the prefill in the DataModel setter; UpdateContent can add more entries when
        /// more cells are visible than this.
        /// </summary>
        private readonly int _cacheSize;

        protected AbstractCachedScrollViewNode(Game game, IDataViewBinding binding, int cacheSize)
            : base(game, Size.Empty)
        {
            // The property setter runs here, so ItemSizeChanged is subscribed at construction and
            // OnBindingChanged is called, which does nothing until initialized.
            Binding = binding;
            _cacheSize = cacheSize;
            _currentList = new LinkedList<ScrollItemContext>();
            _tempList = new LinkedList<ScrollItemContext>();

            // Every scroll rebuilds the visible set and moves each kept view to its new rectangle.
            Scroll += offset => { UpdateContent(true); };
        }

        #region AbstractCachedView

        protected override void OnInitialize()
        {
            base.OnInitialize();
            // Geometry comes first so that VisibleIndexes sees the content size before any view is
            // placed.
            UpdateGeometry();
            UpdateContent(true);
        }

        protected override void OnDeinitialize()
        {
            // Between passes _tempList is empty, so this removes every current view from
            // ContentView with Dispose before the binding is deinitialized.
            FlushCache();
            if (Binding != null)
                Binding.Deinitialize();
            base.OnDeinitialize();
        }

        /// <summary>
        /// Adds each scene node of the item to ContentView; a null item adds nothing.
        /// </summary>
        public void AddContent(IScrollItem itemView)
        {
            if (itemView == null)
                return;
            for (int i = 0; i < itemView.Views.Count; i++)
            {
                Node view = itemView.Views[i];
                ContentView.AddChild(view);
            }
        }

        /// <summary>
        /// Detaches each scene node of the item from ContentView using the given mode; a null item
        /// is ignored.
        /// </summary>
        public void RemoveContent(IScrollItem itemView, ComponentRemoveMode mode)
        {
            if (itemView == null)
                return;
            for (int i = 0; i < itemView.Views.Count; i++)
            {
                Node view = itemView.Views[i];
                ContentView.RemoveChild(view, mode);
            }
        }

        public SizeMode SizeMode
        {
            get { return sizeMode; }
            set
            {
                // Only a real change triggers work, and before initialization the new mode is just
                // stored.
                if (sizeMode != value)
                {
                    sizeMode = value;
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
            get { return Model; }
            set
            {
                // The old model is unsubscribed first so that a replaced model no longer drives
                // this view.
                if (Model != null)
                {
                    Model.DataChanged -= OnModelChanged;
                }
                Model = value;
                if (Model != null)
                {
                    Model.DataChanged += OnModelChanged;
                }
                // The pool is filled from the first rows of column 0 only, up to _cacheSize views.
                // When there are fewer rows than that, or no model, the pool stays smaller.
                for (int i = 0; DataModel != null && i < DataModel.RowsCount; i++)
                {
                    if (itemPool.Count < _cacheSize)
                    {
                        var currentIndex = new Index(i, 0);
                        // Entries that are already pooled are kept, so setting a model while the
                        // pool is full creates no views.
                        if (!itemPool.ContainsKey(currentIndex))
                        {
                            var item = Binding.CreateItemContext(currentIndex, DataModel.Data(currentIndex)).ScrollItem;
                            itemPool.Add(currentIndex, new Tuple<IScrollItem, bool>(item, true));
                            // If no view is created here, _itemSize keeps its previous value.
                            _itemSize = itemPool[currentIndex].Item1.ItemSize;
                        }
                    }
                    else
                        break;
                }
                // Runs even for a null model; once initialized, that flushes all current views.
                OnModelChanged();
            }
        }

        public IDataViewBinding Binding
        {
            get { return _binding; }
            set
            {
                if (_binding != null)
                {
                    // Current views are flushed while the old binding is still attached, before
                    // the new binding can create any.
                    FlushCache();
                    _binding.ItemSizeChanged -= OnObjectSizeChanged;
                }
                _binding = value;
                if (_binding != null)
                    _binding.ItemSizeChanged += OnObjectSizeChanged;
                OnBindingChanged();
            }
        }

        /// <summary>
        /// Marks as free every bound pool entry whose index is not in visibleList; the views stay
        /// in the pool and keep their parent. Example: with (0,0) and (1,0) bound and only (1,0)
        /// visible, (0,0) becomes free. Changes are gathered in cacheSurface first so that itemPool
        /// is not changed while it is being enumerated.
        /// </summary>
        private void ReturnNodes(List<VisualIndex> visibleList)
        {
            var cacheSurface = new Dictionary<Index, IScrollItem>();
            var visibleListIndexes = visibleList.Select(x => x.Index);
            foreach (var keyValuePair in itemPool)
            {
                if (!keyValuePair.Value.Item2 && !visibleListIndexes.Contains(keyValuePair.Key))
                {
                    cacheSurface.Add(keyValuePair.Key, keyValuePair.Value.Item1);
                }
            }
            foreach (var kayValuePair in cacheSurface)
            {
                itemPool[kayValuePair.Key] = new Tuple<IScrollItem, bool>(kayValuePair.Value, true);
            }
        }

        /// <summary>
        /// With setNewPositions false, views of cells that were already shown stay where they are;
        /// views newly given to a cell are placed either way.
        /// </summary>
        protected void UpdateContent(bool setNewPositions)
        {
            if (DataModel == null || Binding == null)
                return;

            BeginUpdateContent();

            var visibleList = VisibleIndexes();
            // Freeing first lets the lookups below take views from cells that have scrolled out.
            ReturnNodes(visibleList);

            var count = visibleList.Count;
            for (int i = 0; i < count; i++)
            {
                var value = visibleList[i];

                // A cell that was shown in the last pass keeps its context and view.
                var node = _currentList.First;
                for (; node != null; node = node.Next)
                    if (node.Value.Index == value.Index)
                        break;

                ScrollItemContext nodeItem;

                if (node == null)
                {
                    var index = value.Index;

                    Tuple<IScrollItem, bool> item;
                    // A pool entry under this exact index, free or bound, is reused, so the cell
                    // gets back the view it had before.
                    itemPool.TryGetValue(index, out item);
                    IScrollItem view;
                    if (item != null)
                    {
                        view = item.Item1;
                        // apply old association
                        itemPool[index] = new Tuple<IScrollItem, bool>(view, false);
                        Binding.SetData(index, view, DataModel.Data(index));
                    }
                    else
                    {
                        // No view was bound to this cell, so the first free entry is taken from
                        // the pool. When no entry is free, for example when more cells are
                        // visible than the pool holds, a new view is created.
                        var cachedItem = itemPool.Where(itemP => itemP.Value.Item2).ToDictionary(itemP => itemP.Key, itemP => itemP.Value).FirstOrDefault();
                        // FirstOrDefault on an empty sequence gives a pair whose Value is null,
                        // and that case creates a new view.
                        view = cachedItem.Value != null ? cachedItem.Value.Item1 : Binding.CreateItemContext(index, DataModel.Data(index)).ScrollItem;
                        if (view != null)
                        {
                            // A free entry that is taken gets a new key. Example: a free view
                            // under (5,0) taken for (12,0) leaves a single entry, keyed (12,0) and
                            // marked bound.
                            if (cachedItem.Value != null)
                                itemPool.Remove(cachedItem.Key);
                            itemPool.Add(index, new Tuple<IScrollItem, bool>(view, false));
                        }
                        Binding.SetData(index, view, DataModel.Data(index));
                    }

                    nodeItem = new ScrollItemContext(index, view);

                    if (nodeItem.ScrollItem != null)
                    {
                        nodeItem.SetOrder(Model.OrderRole(index));

                        for (int j = 0; j < nodeItem.ScrollItem.Views.Count; j++)
                        {
                            var childView = nodeItem.ScrollItem.Views[j];
                            // Each node is placed at the top-left corner of the cell's rectangle
                            // from VisibleIndexes.
                            childView.TransformModel.Position = new Vector2D(value.VisualRect.X, value.VisualRect.Y);
                        }

                        // In Static size mode the view's own ItemSize decides the cell size.
                        // SetContentSize then resizes only rows and columns set to Content.
                        if(sizeMode == SizeMode.Static)
                        {
                            var wt = nodeItem.ScrollItem.ItemSize;
                            SetContentSize(wt, index);
                        }
                    }
                }
                else
                {
                    nodeItem = node.Value;
                    if (nodeItem.ScrollItem != null)
                        if (setNewPositions)
                        {
                            for (int j = 0; j < nodeItem.ScrollItem.Views.Count; j++)
                            {
                                var childView = nodeItem.ScrollItem.Views[j];
                                childView.TransformModel.Position = new Vector2D(value.VisualRect.X, value.VisualRect.Y);
                            }
                        }

                    // Taking the node out of _currentList keeps FlushCache from disposing it, so
                    // whatever remains there belongs to cells that are no longer visible.
                    _currentList.Remove(node);
                }

                _tempList.AddLast(nodeItem);
            }

            FlushCache();

            foreach (var nc in _tempList)
            {
                if (nc.ScrollItem != null)
                    if (nc.ScrollItem.Views.All(x => x.Parent == null))
                        AddContent(nc.ScrollItem);
            }
            // The swap makes this pass's contexts current and hands the cleared list back as the
            // next _tempList.
            var tl = _tempList;
            _tempList = _currentList;
            _currentList = tl;

            // May relayout and start another pass if a size changed during this one.
            EndUpdateContent();
        }

        /// <summary>
        /// Resizes the cell of the first current context that holds this view; a view that is not
        /// shown is ignored. The Begin and End calls let the subclass relayout when the size really
        /// changed.
        /// </summary>
        protected void OnObjectSizeChanged(IScrollItem so, Size size)
        {
            LinkedListNode<ScrollItemContext> node = null;
            node = _currentList.First;
            for (; node != null; node = node.Next)
            {
                var currentSo = node.Value.ScrollItem;

                // currentSo is null for a context that has no view; such a node is skipped.
                if (currentSo != null && currentSo.Equals(so))
                {
                    BeginUpdateContent();
                    SetContentSize(size, node.Value.Index);
                    EndUpdateContent();
                    break;
                }
            }
        }

        protected virtual void OnModelChanged(Index leftTop, Index rightBottom, int role)
        {
            // Ignored before initialization and for ranges that are invalid, span two models or
            // come from a model other than DataModel.
            if (!IsInitialized || !leftTop.IsValid || !rightBottom.IsValid || leftTop.Model != rightBottom.Model ||
                               leftTop.Model != DataModel)
                return;

            LinkedListNode<ScrollItemContext> node = null;
            var removeList = new List<LinkedListNode<ScrollItemContext>>();

            node = _currentList.First;
            for (; node != null; node = node.Next)
            {
                var index = node.Value.Index;
                var ctx = node.Value;
                var value = ctx.ScrollItem;
                // Both corners are inclusive: leftTop at row 2, column 1 and rightBottom at row 3,
                // column 1 cover rows 2 and 3 of column 1.
                if (index.Column >= leftTop.Column && index.Column <= rightBottom.Column &&
                    index.Row >= leftTop.Row && index.Row <= rightBottom.Row)
                {
                    // When the binding cannot update the view in place, the context goes back to
                    // the binding, its nodes are removed with Dispose and its pool entry is
                    // dropped, so UpdateContent below builds a new view for the cell.
                    if (value == null || !Binding.SetData(index, value, DataModel.Data(index), role))
                    {
                        Binding.CacheItemContext(ctx);
                        RemoveContent(value, ComponentRemoveMode.Dispose);
                        itemPool.Remove(index);
                        // Removal from _currentList waits until after the loop, because removing a
                        // node clears its Next link and would end the walk.
                        removeList.Add(node);
                    }
                    else
                    {
                        if (sizeMode == SizeMode.Static)
                        {
                            var wt = value.ItemSize;
                            SetContentSize(wt, index);
                        }
                    }
                }
            }

            var count = removeList.Count;

            for (int i = 0; i < count; i++)
                _currentList.Remove(removeList[i]);

            // With false, unchanged cells stay where they are while the removed cells get new
            // views.
            UpdateContent(false);
        }

        protected virtual void DoIndexTouch(Index index)
        {
            if (IndexTouch != null)
                IndexTouch(index);
        }

        protected virtual void DoIndexTouchUp(Index index)
        {
            if (IndexTouchUp != null)
                IndexTouchUp(index);
        }

        protected virtual void OnBindingChanged()
        {
            if (IsInitialized)
            {
                UpdateGeometry();
                UpdateContent(true);
            }
        }

        /// <summary>
        /// Drops all current views, passes _itemSize to SetContentSize for every row of column 0,
        /// and then rebuilds. Example: with 3 rows and _itemSize 100x40, cells (0,0), (1,0) and
        /// (2,0) get that size, and the subclass decides which sections change.
        /// </summary>
        protected virtual void OnModelChanged()
        {
            if (IsInitialized)
            {
                FlushCache();
                var rc = DataModel != null ? DataModel.RowsCount : 0;
                for (int i = 0; i < rc; i++)
                {
                    var index = new Index(i, 0);
                    SetContentSize(_itemSize, index);
                }

                UpdateGeometry();
                UpdateContent(true);
            }
        }

        /// <summary>
        /// Disposes the scene nodes of the current views that no visible cell has taken, and frees
        /// the pool entries that are not visible. Pool entries of the disposed views are removed.
        /// </summary>
        private void FlushCache()
        {
            LinkedListNode<ScrollItemContext> node = null;
            // Outside UpdateContent, _tempList is empty, so every current view is removed here.
            node = _currentList.First;
            for (; node != null; node = node.Next)
            {
                ScrollItemContext itemView = node.Value;
                // A view that UpdateContent has just handed to a visible cell stays alive.
                if (itemView.ScrollItem != null && _tempList.Any(c => c.ScrollItem == itemView.ScrollItem))
                    continue;
                RemoveContent(itemView.ScrollItem, ComponentRemoveMode.Dispose);
                Tuple<IScrollItem, bool> pooled;
                // The pool entry is dropped only while it still holds this same view; an entry
                // whose index now holds another view stays.
                if (itemPool.TryGetValue(itemView.Index, out pooled) && pooled.Item1 == itemView.ScrollItem)
                    itemPool.Remove(itemView.Index);
            }

            // Pool entries of cells that are not visible become free for reuse.
            var visibleList = VisibleIndexes();
            ReturnNodes(visibleList);

            _currentList.Clear();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_binding != null)
                    _binding.Dispose();

                if (itemPool != null)
                {
                    foreach (var item in itemPool) {
                        // Views disposed through RemoveContent are taken out of the pool, so
                        // the views left here are disposed once.
                        item.Value.Item1.Dispose();
                    }
                    itemPool = null;
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns each visible cell with its rectangle in content coordinates; both UpdateContent
        /// and FlushCache call it.
        /// </summary>
        public abstract List<VisualIndex> VisibleIndexes();

        public abstract RectangleF VisualRect(Index index);

        /// <summary>
        /// BeginUpdateContent and EndUpdateContent bracket each UpdateContent pass and each resize
        /// from OnObjectSizeChanged.
        /// </summary>
        protected abstract void BeginUpdateContent();

        protected abstract void EndUpdateContent();

        protected abstract void UpdateGeometry();

        /// <summary>
        /// Receives a view's size for a cell; the subclass decides whether the cell's row or column
        /// changes.
        /// </summary>
        protected abstract void SetContentSize(Size size, Index index);

        #endregion

    }
}
