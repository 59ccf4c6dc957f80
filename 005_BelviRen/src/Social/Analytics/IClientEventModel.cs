namespace BelviRen.Social.Analytics
{
    /// <summary>
    /// The data of a client event as the formatters serialize it.
    /// </summary>
    public interface IClientEventModel
    {
    }
}
