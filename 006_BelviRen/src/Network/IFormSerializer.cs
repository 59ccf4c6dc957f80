namespace BelviRen.Network
{
    /// <summary>
    /// Writes a request as a multipart form built from the FormProperty attributes of its type.
    /// </summary>
    public interface IFormSerializer : ISerializer
    {
    }
}
