/*
 * Abstract index buffer that records its IndexSize and hands the count, the size's integer value
 * and the usage to AbstractBuffer.
 */
namespace Pulse.Graphics
{
    public abstract class IndexBuffer : AbstractBuffer
    {
        public readonly IndexSize IndexSize;

        protected IndexBuffer(IGraphicsDevice device, IndexSize size, int indexCount, BufferUsage bufferUsage)
            : base(device, indexCount, (int)size, bufferUsage)
        {
            IndexSize = size;
        }
    }
}
