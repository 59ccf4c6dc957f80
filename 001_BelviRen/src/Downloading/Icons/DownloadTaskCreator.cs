/*
 * Builds avatar download tasks of type AVATAR, each saved as a .png under $CACHE/Avatars.
 */
using System.IO;
using System.Security.Cryptography;
using Pulse;

namespace BelviRen.Downloading.Icons
{
    public class DownloadTaskCreator : IDownloadTaskCreator
    {
        private const string TypeAvatar = "AVATAR";

        public DownloadTask GetAvatarByUrlTask(string id, string uri)
        {
            return new DownloadTask(new DownloadId(TypeAvatar, id), uri, Path.Combine("$CACHE", "Avatars", id + ".png"));
        }

        /// <summary>
        /// The file name and id combine the social id with the requested size, e.g. socialId 42 at
        /// 100x100 becomes 42_100x100.png, so each size is cached separately, and the same width
        /// and height go into the picture URL.
        /// </summary>
        public DownloadTask GetAvatarBySocialIdTask(string socialId, Size size)
        {
            string uri = string.Format("https://graph.facebook.com/{0}/picture?type=normal&width={1}&height={2}", socialId,
                size.Width, size.Height);
            string id = string.Concat(socialId, "_", size.Width, "x", size.Height);
            string path = string.Format(Path.Combine("$CACHE", "Avatars", id + ".png"));

            return new DownloadTask(new DownloadId(TypeAvatar, id), uri, path);
        }
    }
}
