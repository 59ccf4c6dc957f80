/*
 * Builds avatar download tasks that save PNG files into an Avatars folder under the $CACHE path
 * variable, either from a caller-supplied URL or from a Graph API picture URL built from a social
 * id and pixel size.
 */
using System.IO;
using Pulse;

namespace BelviRen.Downloading.Icons
{
    public class DownloadTaskCreator : IDownloadTaskCreator
    {
        private const string TypeAvatar = "AVATAR";
        private const string FacebookMobileAvatarUri = "https://graph.facebook.com/{0}/picture?type=normal&width={1}&height={2}";

        public DownloadTaskCreator()
        {
        }

        public DownloadTask GetAvatarByUrlTask(string socialId, string uri, AvatarType avatarType)
        {
            // The id and file name depend only on socialId, so a new URL for the same user maps to
            // the same id and the same file.
            return new DownloadTask(new DownloadId(TypeAvatar, socialId), uri, Path.Combine("$CACHE", "Avatars", socialId + ".png"));
        }

        public DownloadTask GetAvatarBySocialIdTask(string socialId, string avatarId, Size size, AvatarType avatarType)
        {
            var facebookProfileUri = string.Format(FacebookMobileAvatarUri, socialId, size.Width, size.Height);
            // Example: id 42 at 100x100 gives 42_100x100, so each size gets its own id and its own
            // file.
            var taskName = socialId + "_" + size.Width + "x" + size.Height;
            var avatarDestination = string.Format(Path.Combine("$CACHE", "Avatars", taskName + ".png"));
            return new DownloadTask(new DownloadId(TypeAvatar, taskName), facebookProfileUri, avatarDestination);
        }
    }
}
