/*
 * Serves user avatar textures by trying each avatar type for a user in turn and returning the
 * first icon the base provider can supply. It uses the avatar cache as its download history. The
 * constructor assigns its fields, then calls the virtual Init. By default Init empties the avatar
 * cache and deletes and recreates the avatars folder, so an override runs before any subclass
 * constructor body.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BelviRen.Social.Network.Api.Common.Dto;
using BelviRen.Social.Services;
using BelviRen.Common.Portable.Social.Analytics;
using Pulse;
using Pulse.Graphics;

namespace BelviRen.Downloading.Icons
{
    public class UserAvatarProvider : IconProviderBase, IUserAvatarProvider, IImageLoader
    {
        /// <summary>
        /// This is the lookup order: friend avatars are tried before contest avatars, and the first
        /// hit wins.
        /// </summary>
        private readonly AvatarType[] _avatarTypes = {AvatarType.FriendAvatar, AvatarType.ContestsAvatar};
		protected readonly ILocalFileSystem _localFileSystem;
        protected readonly Bootstrapper _bootstrapper;
        private readonly IAvatarCache _avatarCache;
        private readonly IDownloadTaskCreator _downloadTaskCreator;
        
        public UserAvatarProvider(Game	game, Bootstrapper bootstrapper, IDownloadManager downloadManager, IAvatarCache avatarCache, ILocalFileSystem localFileSystem, IDownloadTaskCreator downloadTaskCreator, ISilentCrashTracker silentCrashTracker)
            :base(game, downloadManager, localFileSystem, silentCrashTracker)
        {
            _avatarCache = avatarCache;
            _localFileSystem = localFileSystem;
            _downloadTaskCreator = downloadTaskCreator;
            _bootstrapper = bootstrapper;

            Init();
        }

        protected virtual void Init()
		{
			ClearCache();
        }
        
        private void ClearCache()
		{
			_avatarCache.Clear();
			var folder = _localFileSystem.GetDirectory(System.IO.Path.Combine("$CACHE", "Avatars"));
			if (folder.Exists)
			{
				// A recursive delete followed by Create leaves an empty avatars folder whether or
				// not one existed.
				folder.Delete(true);
			}
			folder.Create();
		}
        
        protected override IDownloadHistory DownloadHistory
		{
			get { return _avatarCache; }
        }

        public Task<Texture2D> GetIcon(User user, Size avatarSize)
		{
			// If neither avatar type yields an icon, the result is a null Task rather than a task
			// holding null, so callers must check before awaiting.
			foreach (var downloadTask in GetDownloadTask(user.SocialId, user.Avatar, avatarSize))
			{
				var icon = GetIcon(downloadTask);
				if (icon != null)
					return icon;
			}

			return null;
		}

		public bool IsIconReady(User user, Size avatarSize)
		{
			foreach (var downloadTask in GetDownloadTask(user.SocialId, user.Avatar, avatarSize))
			{
				var isReady = IsIconReady(downloadTask);
				if (isReady)
					return isReady;
			}
		
			return false;
		}

        public bool IsIconReady(string socialId, string avatarId, Size avatarSize)
        {
            foreach (var downloadTask in GetDownloadTask(socialId, avatarId, avatarSize))
            {
                var isReady = IsIconReady(downloadTask);
                if (isReady)
                    return isReady;
            }
            return false;
        }

        public Task<Texture2D> GetIcon(string socialId, string avatarId, Size avatarSize)
        {
            foreach (var downloadTask in GetDownloadTask(socialId, avatarId, avatarSize))
            {
                var icon = GetIcon(downloadTask);
                if (icon != null)
                    return icon;
            }
            return null;
        }

        /// <summary>
        /// Uses the same fallback as GetIcon but returns a texture directly, or null when neither
        /// type has one available.
        /// </summary>
        public Texture2D TryGetIcon(string socialId, string avatarId, Size avatarSize)
        {
            foreach (var downloadTask in GetDownloadTask(socialId, avatarId, avatarSize))
            {
                var icon = TryGetIcon(downloadTask);
                if (icon != null)
                    return icon;
            }

            return null;
        }

        private IEnumerable<DownloadTask> GetDownloadTask(string socialId, string avatarId, Size avatarSize)
		{
			// Tasks are built lazily, so the loops above stop creating them once one avatar type
			// succeeds.
			foreach (var avatarType in _avatarTypes)
			{
                yield return _downloadTaskCreator.GetAvatarBySocialIdTask(socialId, avatarId, avatarSize, avatarType);
			}
		}
    }
}
