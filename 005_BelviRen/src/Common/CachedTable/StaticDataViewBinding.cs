/*
 * Binds data objects of type TModel to TView scroll items, keeping one view per index and reusing
 * it when the same index is requested again. CreateItemContext maps the data's runtime type to
 * TView, takes the view from the per-index cache or from the child creator, and then pushes the
 * data into it through SetData. Cached views live until Dispose, which disposes each one and
 * clears the cache; Deinitialize only deinitializes their child views.
 */
using System;
using System.Collections.Generic;
using Pulse;
using Pulse.Components;
using Pulse.MVC;
using Pulse.Scene;
using BelviRen.Common.MVC;

namespace BelviRen.Common.CachedTable
{
    public class StaticDataViewBinding<TModel, TView> : IDataViewBinding, IDisposable where TView : Node, IScrollItem<TModel>
    {
        private readonly IChildViewCreator<TView> _childProvider;
        /// <summary>
        /// Holds one view per index for the life of the binding; entries are never removed before
        /// Dispose.
        /// </summary>
        private Dictionary<Index, IScrollItem> _cache = new Dictionary<Index, IScrollItem>();

        public StaticDataViewBinding(IChildViewCreator<TView> childProvider)
        {
            _childProvider = childProvider;
        }

        ~StaticDataViewBinding()
        {
            Dispose(false);
        }

        private Type DataTypeToItemType(Type type, Index index)
        {
            // This is an exact type match, so data whose runtime type derives from TModel gets
            // null and no view is created for it.
            if (type == typeof(TModel))
                return typeof(TView);
            return null;
        }

        private IScrollItem CreateItemByType(Type type)
        {
            if (type == typeof(TView))
                return _childProvider.GetChildView();
            return null;
        }

        private void SetDataInternal(IScrollItem so, Index index, object data, int role)
        {
            var typeis = so as IScrollItem<TModel>;
            if (typeis != null)
                typeis.SetData((TModel)data);
        }

        public event Action<IScrollItem, Size> ItemSizeChanged;

        public virtual Size SizeHint(Index index, Type dataType)
        {
            return Size.Empty;
        }

        public ScrollItemContext CreateItemContext(Index index, object data)
        {
            // Null data yields a null type, so the returned context carries a null item and
            // SetData is skipped.
            Type dataType = (data != null) ? data.GetType() : null;
            Type itemType = DataTypeToItemType(dataType, index);
            var context = CreateContextByType(itemType, index);
            if (context.ScrollItem != null)
                this.SetData(index, context.ScrollItem, data, 0);
            return context;
        }

        protected ScrollItemContext CreateContextByType(Type type, Index index)
        {
            IScrollItem scrollItem = null;
            if (type != null)
            {
                scrollItem = this.GetItemFromCache(index);
                if (scrollItem == null)
                {
                    scrollItem = this.CreateItemByType(type);
                    // If the index already maps to a null entry, this check keeps Add from
                    // throwing, and the newly created view is not stored.
                    if(!_cache.ContainsKey(index))
                        _cache.Add(index, scrollItem);
                }
            }
            return new ScrollItemContext(index, scrollItem);
        }

        public bool SetData(Index index, IScrollItem item, object data, int role = 0)
        {
            bool result = false;
            if (item != null && data != null)
            {
                Type dataType = data.GetType();
                // The view's exact runtime type must equal TView; an instance of a subclass makes
                // this return false without setting data.
                if (item.GetType() == this.DataTypeToItemType(dataType, index))
                {
                    this.SetDataInternal(item, index, data, role);
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// Nothing happens here, because views are cached when they are created in
        /// CreateContextByType.
        /// </summary>
        public void CacheItemContext(ScrollItemContext context)
        {
        }

        private IScrollItem GetItemFromCache(Index index)
        {
            IScrollItem result = null;
            _cache.TryGetValue(index, out result);
            return result;
        }

        protected void OnChangeContentSize(IScrollItem so, Size size)
        {
            if (this.ItemSizeChanged != null)
                this.ItemSizeChanged(so, size);
        }

        public void Deinitialize()
        {
            foreach (var item in _cache.Values)
            {
                // Each child is cast to GameComponent by the foreach, so any other kind of view
                // throws InvalidCastException.
                foreach (GameComponent child in item.Views)
                {
                    child.Deinitialize();
                }
            }
        }

        public virtual void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The finalizer passes false, so cached views are touched only on an explicit Dispose.
            if (disposing)
            {
                foreach (var item in _cache.Values)
                {
                    item.Dispose();
                }
                _cache.Clear();
            }
        }
    }
}
