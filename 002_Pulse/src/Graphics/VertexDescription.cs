namespace Pulse.Graphics
{
    /// <summary>
    /// Layout of one vertex: its elements and its size in bytes.
    /// </summary>
    public class VertexDescription
    {
        public readonly VertexElement[] Elements;
        public readonly int Stride;

        public VertexDescription(int stride, params VertexElement[] elements)
        {
            Stride = stride;
            Elements = elements;
        }
    }
}
