namespace Pulse.Graphics
{
    /// <summary>
    /// Buffer of vertices laid out as the description says.
    /// </summary>
    public abstract class VertexBuffer : AbstractBuffer
    {
        public readonly VertexDescription Description;

        protected VertexBuffer(IGraphicsDevice device, VertexDescription description, int vertexCount, BufferUsage usage)
            : base(device, vertexCount, description.Stride, usage)
        {
            Description = description;
        }
    }
}
