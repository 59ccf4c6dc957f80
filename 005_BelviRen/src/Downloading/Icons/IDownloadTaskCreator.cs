/*
 * Builds avatar DownloadTasks, either from a direct uri or from a social id, an avatar id and a
 * Size.
 */
using Pulse;

namespace BelviRen.Downloading.Icons
{
    public interface IDownloadTaskCreator
    {
        DownloadTask GetAvatarByUrlTask(string socialId, string uri, AvatarType avatarType);

        DownloadTask GetAvatarBySocialIdTask(string socialId, string avatarId, Size size, AvatarType avatarType);
    }
}
