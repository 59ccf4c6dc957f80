/*
 * A download history for avatars that adds a Clear operation.
 */
using Pulse.Graphics;
using Pulse.Assets;

namespace BelviRen.Downloading.Icons
{
    public interface IAvatarCache : IDownloadHistory
    {
        void Clear();
    }
}
