/*
 * A download history that can also be cleared as a whole.
 */
namespace BelviRen.Downloading.Icons
{
    public interface IAvatarCache : IDownloadHistory
    {
        void Clear();
    }
}
