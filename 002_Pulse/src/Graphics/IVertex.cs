/*
 * Vertex type that reports its own VertexDescription.
 */
namespace Pulse.Graphics
{
    public interface IVertex
    {
        VertexDescription GetDescription();
    }
}
