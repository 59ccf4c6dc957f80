/*
 * Binds a scroll list whose rows hold TModel data to TView items: TModel maps to the TView item
 * type, new items come from the child view creator, and each item receives its row's data through
 * SetData.
 */
using System;
using Pulse.MVC;
using Pulse.Scene;

namespace BelviRen.Common.MVC
{
    public class CachedScrollBindingBase<TModel, TView> : DataViewBinding
        where TView : Node, IScrollItem<TModel>
    {
        private readonly IChildViewCreator<TView> _childProvider;

        public CachedScrollBindingBase(IChildViewCreator<TView> childProvider)
        {
            _childProvider = childProvider;
        }

        /// <summary>
        /// Any other data type gets null; the index is not consulted.
        /// </summary>
        protected override Type DataTypeToItemType(Type type, Index index)
        {
            if (type == typeof(TModel))
                return typeof(TView);

            return null;
        }

        protected override IScrollItem CreateItemByType(Type type)
        {
            if (type == typeof(TView))
                return _childProvider.GetChildView();
            return null;
        }

        protected override void SetDataInternal(IScrollItem so, Index index, object data, int role)
        {
            var scrollItem = so as IScrollItem<TModel>;
            // Items not typed for TModel are skipped, and data that is not a TModel makes the cast
            // throw.
            if(scrollItem != null)
            {
                scrollItem.SetData((TModel)data);
            }
        }
    }
}
