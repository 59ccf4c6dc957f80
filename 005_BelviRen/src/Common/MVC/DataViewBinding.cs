using System;
using Pulse;
using Pulse.MVC;

namespace BelviRen.Common.MVC
{
	/// <summary>
	/// Base of a scroll binding: a derived class maps a data type to the view type that shows it,
	/// creates that view and fills it with the data. A view is filled only when its runtime type is
	/// the one mapped for the data.
	/// </summary>
	public abstract class DataViewBinding : IDataViewBinding
	{
		public event Action<IScrollItem, Size> ItemSizeChanged;

		protected abstract Type DataTypeToItemType(Type type, Index index);

		protected abstract IScrollItem CreateItemByType(Type type);

		protected abstract void SetDataInternal(IScrollItem so, Index index, object data, int role);

		public virtual Size SizeHint(Index index, Type dataType)
		{
			return Size.Empty;
		}

		/// <summary>
		/// Data with no mapped view gives a context with no scroll item.
		/// </summary>
		public ScrollItemContext CreateItemContext(Index index, object data)
		{
			Type itemType = DataTypeToItemType(data != null ? data.GetType() : null, index);
			IScrollItem item = itemType != null ? CreateItemByType(itemType) : null;
			if (item != null)
			{
				SetData(index, item, data);
			}
			return new ScrollItemContext(index, item);
		}

		public bool SetData(Index index, IScrollItem so, object data, int role = 0)
		{
			if (so == null || data == null || so.GetType() != DataTypeToItemType(data.GetType(), index))
			{
				return false;
			}
			SetDataInternal(so, index, data, role);
			return true;
		}

		public virtual void CacheItemContext(ScrollItemContext context)
		{
		}

		public virtual void Deinitialize()
		{
		}

		public virtual void Dispose()
		{
		}
	}
}
