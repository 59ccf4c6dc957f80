/*
 * Builds download tasks for avatar images, each pairing a download id, a source URL and a cache
 * path under the literal "$CACHE" root. URL-based avatars become PNG files named by the escaped
 * social id; id-based ones use the configured URL template and a size-tagged JPEG name. Contest
 * avatars go in their own subfolder.
 */
using System.IO;
using Pulse;
using BelviRen.Downloading;
using BelviRen.Downloading.Icons;
using BelviRen.Network.Utils;
using BelviRen.Utils;

namespace BelviRen.Lanmeza
{
    public class LanmezaDownloadTaskCreator : IDownloadTaskCreator
    {
        /// <summary>
        /// Holds the avatar URL template, which only GetAvatarBySocialIdTask reads.
        /// </summary>
        private readonly LanmezaAuthConfig _lanmezaAuthConfig;

        public LanmezaDownloadTaskCreator(LanmezaAuthConfig lanmezaAuthConfig)
        {
            _lanmezaAuthConfig = lanmezaAuthConfig;
        }

        public DownloadTask GetAvatarByUrlTask(string socialId, string uri, AvatarType avatarType)
        {
            var downloadId = new DownloadId(avatarType.GetDescription(), socialId.EscapeBase64());
            var filepath = Path.Combine("$CACHE", GetAvatarFolderByType(avatarType), socialId.EscapeBase64() + ".png");
            return new DownloadTask(downloadId, uri, filepath);
        }

        public DownloadTask GetAvatarBySocialIdTask(string socialId, string avatarId, Size size,
            AvatarType avatarType)
        {
            // A null or empty avatar id falls back to the social id when filling the template.
            if (string.IsNullOrEmpty(avatarId))
                avatarId = socialId;
            var uri = string.Format(_lanmezaAuthConfig.AvatarUrl, avatarId);
            // Adding the size keeps each size cached separately, e.g. escaped id abc at 64x64
            // gives abc_64x64.
            var name = socialId.EscapeBase64() + "_" + size.Width + "x" + size.Height;
            var filepath =
                string.Format(Path.Combine("$CACHE", GetAvatarFolderByType(avatarType), name + ".jpg"));
            var downloadId = new DownloadId(avatarType.GetDescription(), name);
            return new DownloadTask(downloadId, uri, filepath);
        }

        private string GetAvatarFolderByType(AvatarType avatarType)
        {
            var avatarsFolder = "Avatars";
            return avatarType == AvatarType.ContestsAvatar ? Path.Combine(avatarsFolder, "Contests") : avatarsFolder;
        }
    }
}
