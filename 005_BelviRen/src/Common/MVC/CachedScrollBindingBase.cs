/*
 * Binds scroll data of type TModel to views of type TView. The data type is mapped to the view
 * type, views are taken from the child view creator, and each view receives its data through
 * SetData; any other type maps to null.
 */
using System;
using Pulse.MVC;
using Pulse.Scene;

namespace BelviRen.Common.MVC {
	public class CachedScrollBindingBase<TModel, TView> : DataViewBinding where TView : Node, IScrollItem<TModel> {
		private readonly IChildViewCreator<TView> _childProvider;

		public CachedScrollBindingBase(IChildViewCreator<TView> childProvider) {
			_childProvider = childProvider;
		}

		protected override Type DataTypeToItemType(Type type, Index index) {
			if (type == typeof (TModel))
				return typeof (TView);

			return null;
		}

		protected override IScrollItem CreateItemByType(Type type) {
			if (type == typeof (TView)) {
				return _childProvider.GetChildView();
			}

			return null;
		}

		protected override void SetDataInternal(IScrollItem so, Index index, object data, int role) {
			IScrollItem<TModel> item = so as IScrollItem<TModel>;
			if (item != null) {
				item.SetData((TModel) data);
			}
		}
	}
}
