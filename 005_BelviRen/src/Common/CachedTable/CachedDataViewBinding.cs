/*
 * Creates and fills scroll-list views for one model type: CreateItemContext maps the data's
 * runtime type to TView, takes a new view from the child creator, and passes it through SetData.
 * SetData only fills a view after checking that both the data type and the view type match
 * exactly, then casts the data and calls the view's own SetData. Sizing hints, caching and
 * disposal do nothing here, but the virtual ones can be overridden.
 */
using System;
using Pulse.Collections;
using Pulse.Scene;
using Pulse.MVC;
using Pulse;
using BelviRen.Common.MVC;

namespace BelviRen.Common.CachedTable
{
    public class CachedDataViewBinding<TModel, TView> : IDataViewBinding, IDisposable
        where TView : Node, IScrollItem<TModel>
    {
        public CachedDataViewBinding(IChildViewCreator<TView> childProvider)
        {
            _childProvider = childProvider;
        }

        ~CachedDataViewBinding()
        {
            Dispose(false);
        }


        readonly IChildViewCreator<TView> _childProvider;

        #region Public events

        public event Action<IScrollItem, Size> ItemSizeChanged;

        #endregion // Public events

        #region Protected methods

        /// <summary>
        /// Matching uses exact type equality, so data whose runtime type derives from TModel maps
        /// to null, as does a null type. The index is ignored.
        /// </summary>
        Type DataTypeToItemType(Type type, Index index)
        {
            if (type == typeof(TModel))
                return typeof (TView);

            return null;
        }

        IScrollItem CreateItemByType(Type type)
        {
            if (type == typeof(TView))
            {
                return _childProvider.GetChildView() as IScrollItem;
            }
            return null;
        }

        void SetDataInternal(IScrollItem so, Index index, object data, int role)
        {
            IScrollItem<TModel> item = so as IScrollItem<TModel>;
            if (item != null)
            {
                item.SetData((TModel) data);
            }
        }

        #endregion // Protected methods

        #region IDataViewBinding impl

        /// <summary>
        /// Every index and type gets Size.Empty unless a subclass overrides this.
        /// </summary>
        public virtual Size SizeHint(Index index, Type dataType)
        {
            return Size.Empty;
        }

        public ScrollItemContext CreateItemContext(Index index, object data)
        {
            // Null data gives a null type, so no view is created and the returned context carries
            // a null item.
            Type dataType = data != null ? data.GetType() : null;

            Type itemType = DataTypeToItemType(dataType, index);
            
            ScrollItemContext newContext = CreateContextByType(itemType, index);
            if (newContext.ScrollItem != null)
            {
                SetData(index, newContext.ScrollItem, data, 0);
            }
            
            return newContext;
        }
        
        protected ScrollItemContext CreateContextByType(Type type, Index index)
        {
            IScrollItem lastScrollItem = null;
            if (type != null)
            {
                lastScrollItem = CreateItemByType(type);
                
            }
            return new ScrollItemContext(index, lastScrollItem);
        }


        public bool SetData(Index index, IScrollItem item, object data, int role = 0)
        {
            bool result = false;
            if (item != null && data != null)
            {
                Type dataType = data.GetType();
                
                Type itemType = DataTypeToItemType(dataType, index);

                // The view's exact runtime type is compared with TView, so a view derived from
                // TView is rejected. SetData then returns false and the view keeps its old data.
                if (item.GetType() == itemType)
                {
                    SetDataInternal(item, index, data, role);
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Returned contexts are not stored, so every CreateItemContext call asks the child creator
        /// for a new view.
        /// </summary>
        public void CacheItemContext(ScrollItemContext context)
        { }
        
        protected void OnChangeContentSize(IScrollItem so, Size size)
        {
            // With no subscribers the size change is dropped.
            if (ItemSizeChanged != null)
            {
                ItemSizeChanged(so, size);
            }
        }

        #endregion // IDataViewBinding impl

        #region IDisposable impl

        public void Deinitialize()
        {
        }

        public virtual void Dispose()
        {
            // Suppressing finalization first means the finalizer will not call Dispose(false)
            // after an explicit Dispose.
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        { }
        #endregion
    }
}
