/*
 * Update hint passed when index and vertex buffers are created: static or dynamic.
 */
namespace Pulse.Graphics
{
    public enum BufferUsage
    {
        Static,
        Dynamic
    }
}
