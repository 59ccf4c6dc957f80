using System;

namespace Pulse.Graphics
{
    /// <summary>
    /// Hands out consecutive pieces of a mapped buffer. Writes go on after an UnMap and Map, and
    /// start from the beginning again after Remap.
    /// </summary>
    public class StreamingBuffer : Disposable
    {
        public readonly AbstractBuffer Buffer;
        private IntPtr _data;
        private int _position;
        private bool _mapped;

        public StreamingBuffer(IGraphicsDevice device, AbstractBuffer buffer)
        {
            Buffer = buffer;
        }

        public void Map()
        {
            if (_mapped)
                return;
            _data = Buffer.Map(BufferMapMode.Write);
            _mapped = true;
        }

        public void UnMap()
        {
            if (!_mapped)
                return;
            Buffer.UnMap();
            _mapped = false;
        }

        public void Remap()
        {
            UnMap();
            _position = 0;
            Map();
        }

        /// <summary>
        /// True when count more elements fit behind the ones handed out.
        /// </summary>
        public bool CheckCapacity(int count)
        {
            return _position + count <= Buffer.ElementsCount;
        }

        /// <summary>
        /// Memory for the next count elements.
        /// </summary>
        public IntPtr Alloc(int count)
        {
            var result = IntPtr.Add(_data, _position * Buffer.Stride);
            _position += count;
            return result;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Buffer.Dispose();
        }
    }
}
