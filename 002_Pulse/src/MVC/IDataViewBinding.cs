/*
 * Binds data to scroll items. It creates and caches item contexts, pushes data by index and role
 * (role defaults to 0), and reports size hints and size changes.
 */
using System;

namespace Pulse.MVC
{
    public interface IDataViewBinding : IDisposable
    {
        event Action<IScrollItem, Size> ItemSizeChanged;
        ScrollItemContext CreateItemContext(Index index, object data);
        bool SetData(Index index, IScrollItem so, object data, int role = 0); //exchange data
        void CacheItemContext(ScrollItemContext so);

        Size SizeHint(Index index, Type dataType);

        void Deinitialize();
    }
}
