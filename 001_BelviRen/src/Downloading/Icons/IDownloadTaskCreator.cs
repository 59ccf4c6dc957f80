/*
 * Builds avatar DownloadTask objects, either from an id and a direct URI or from a social id and a
 * requested Size.
 */
using Pulse;
using Pulse.Assets;

namespace BelviRen.Downloading.Icons
{
    public interface IDownloadTaskCreator
    {
        DownloadTask GetAvatarByUrlTask(string id, string uri);

		DownloadTask GetAvatarBySocialIdTask(string socialId, Size size);
    }
}
