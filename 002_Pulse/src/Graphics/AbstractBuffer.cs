using System;
using System.Runtime.InteropServices;

namespace Pulse.Graphics
{
    /// <summary>
    /// Device buffer of ElementsCount elements of Stride bytes each. Counts and offsets given to
    /// its methods are in elements.
    /// </summary>
    public abstract class AbstractBuffer : GraphicsResource
    {
        public readonly int ElementsCount;
        public readonly int Stride;
        public readonly BufferUsage Usage;

        protected AbstractBuffer(IGraphicsDevice device, int elementsCount, int stride, BufferUsage usage)
            : base(device)
        {
            ElementsCount = elementsCount;
            Stride = stride;
            Usage = usage;
        }

        /// <summary>
        /// Uploads the first count elements of the array.
        /// </summary>
        public void SetData<T>(T[] data, int count) where T : struct
        {
            var handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                SetData(handle.AddrOfPinnedObject(), count);
            }
            finally
            {
                handle.Free();
            }
        }

        /// <summary>
        /// Maps the buffer into memory; writes through the pointer reach the buffer at UnMap.
        /// </summary>
        public IntPtr Map(BufferMapMode mode)
        {
            return MapInternal(mode);
        }

        public void UnMap()
        {
            UnMapInternal();
        }

        protected abstract void SetData(IntPtr data, int count);

        protected abstract void SetSubData(IntPtr data, int offset, int count);

        protected abstract IntPtr MapInternal(BufferMapMode mapMode);

        protected abstract void UnMapInternal();
    }
}
