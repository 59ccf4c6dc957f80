/*
 * Provides user avatars by social id and size. Each overload asks the task creator for the
 * matching avatar download task and passes it to the base provider, which uses the avatar cache as
 * its download history. Construction empties that cache and recreates the "$CACHE/Avatars"
 * directory, so each new instance starts with no records and an empty directory.
 */
using System.IO;
using System.Threading.Tasks;
using Pulse;
using Pulse.Graphics;
using BelviRen.Common.Portable.Social.Analytics;
using BelviRen.Social.FileSystem;
using BelviRen.Social.Network.Api.Common.Dto;
using BelviRen.Social.Services;

namespace BelviRen.Downloading.Icons
{
	public class UserAvatarProvider : IconProviderBase, IUserAvatarProvider
	{
		private readonly IAvatarCache _avatarCache;
		/// <summary>
		/// Kept here as well because the base class holds its own file system reference privately.
		/// </summary>
		private readonly ILocalFileSystem _localFileSystem;
		private readonly IDownloadTaskCreator _downloadTaskCreator;

		public UserAvatarProvider(Game game, IDownloadManager downloadManager, IAvatarCache avatarCache, ILocalFileSystem localFileSystem, IDownloadTaskCreator downloadTaskCreator, ISilentCrashTracker silentCrashTracker) : base(game, downloadManager, localFileSystem, silentCrashTracker)
		{
			_avatarCache = avatarCache;
			_localFileSystem = localFileSystem;
			_downloadTaskCreator = downloadTaskCreator;
			ClearCache();
		}

		private void ClearCache()
		{
			_avatarCache.Clear();
			// Records are cleared before files are deleted. Delete(true) removes the directory's
			// contents recursively, and then the directory is recreated empty.
			IDirectory directory = _localFileSystem.GetDirectory(Path.Combine("$CACHE", "Avatars"));
			if (directory.Exists)
			{
				directory.Delete(true);
			}
			directory.Create();
		}

		protected override IDownloadHistory DownloadHistory
		{
			get { return _avatarCache; }
		}

		public Task<Texture2D> GetIcon(User user, Size size)
		{
			return GetIcon(_downloadTaskCreator.GetAvatarBySocialIdTask(user.SocialId, size));
		}

		public bool IsIconReady(User user, Size size)
		{
			return IsIconReady(_downloadTaskCreator.GetAvatarBySocialIdTask(user.SocialId, size));
		}

		public bool IsIconReady(string socialId, Size size)
		{
			return IsIconReady(_downloadTaskCreator.GetAvatarBySocialIdTask(socialId, size));
		}

		public Task<Texture2D> GetIcon(string socialId, Size size)
		{
			return GetIcon(_downloadTaskCreator.GetAvatarBySocialIdTask(socialId, size));
		}

		public Texture2D TryGetIcon(string socialId, Size avatarSize)
		{
			return TryGetIcon(_downloadTaskCreator.GetAvatarBySocialIdTask(socialId, avatarSize));
		}
	}
}
