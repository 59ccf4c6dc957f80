namespace BelviRen.Social.Operations
{
    /// <summary>
    /// The operation the game starts once at launch; each platform registers its own.
    /// </summary>
    public interface IStartUpOperation : IAsyncOperation
    {
    }
}
