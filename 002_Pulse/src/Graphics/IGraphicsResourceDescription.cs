namespace Pulse.Graphics
{
    /// <summary>
    /// Marks a value that describes a device resource (a state, texture or program); managers
    /// cache one resource per equal description.
    /// </summary>
    public interface IGraphicsResourceDescription
    {
    }
}
