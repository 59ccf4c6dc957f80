namespace Pulse.Graphics
{
    /// <summary>
    /// One field of a vertex: its meaning, its data format and its byte offset in the vertex.
    /// </summary>
    public struct VertexElement
    {
        public VertexUsage Usage;
        public VertexFormat Format;
        public int Offset;

        public VertexElement(VertexUsage usage, VertexFormat format, int offset)
        {
            Usage = usage;
            Format = format;
            Offset = offset;
        }
    }
}
