/*
 * Keeps avatars across runs instead of wiping the whole avatar cache. It overrides the base Init,
 * which the base constructor calls after assigning _bootstrapper and _localFileSystem. It purges
 * contest avatars only when their cached file count passes a configured limit. Purging walks the
 * avatar download history, deletes each contest avatar's file, then drops those records.
 */
using System.Collections.Generic;
using System.Linq;

namespace BelviRen.Common.Downloading.Icons
{
    using BelviRen.Downloading;
    using BelviRen.Downloading.Icons;
    using BelviRen.Network.Utils;
    using BelviRen.Play;
    using Pulse;
    using BelviRen.Social.Services;
    using BelviRen.Common.Portable.Social.Analytics;

    public class LanmezaUserAvatarProvider : UserAvatarProvider
	{
		public LanmezaUserAvatarProvider(Game game, Bootstrapper bootstrapper, IDownloadManager downloadManager, IAvatarCache avatarCache, ILocalFileSystem localFileSystem, IDownloadTaskCreator downloadTaskCreator, ISilentCrashTracker silentCrashTracker)
            : base(game, bootstrapper, downloadManager, avatarCache, localFileSystem, downloadTaskCreator, silentCrashTracker)
		{
		}

		protected override void Init()
		{
			var configProvider = _bootstrapper.Resolve<ConfigProvider>();
			var config = configProvider.Get<GameConfig>(KnownConfigs.Config.GetDescription());

			var avatarsContest = _localFileSystem.GetDirectory(System.IO.Path.Combine("$CACHE", "Avatars", "Contests"));
			if (avatarsContest.Exists)
			{
				var count = avatarsContest.GetFiles().ToList().Count;
				// The check is strictly greater: with ContestsAvatarCacheCount 100, a folder of
				// 100 files is kept and 101 files trigger a purge of every contest avatar.
				if (count > config.ContestsAvatarCacheCount)
				{
					ClearContestAvatars();
				}
			}
		}

		private void ClearContestAvatars()
		{
			var downloads = new List<DownloadTask>();
			foreach (var info in DownloadHistory.ListRecords())
			{
				if (info.Id.Type.Equals(AvatarType.ContestsAvatar.GetDescription()))
				{
					downloads.Add(info);
					var file = _localFileSystem.GetFile(info.Destination);
					if (file.Exists)
					{
						file.Delete();
					}
				}
			}
			// Records are removed in a second pass so the history is not changed while ListRecords
			// is being enumerated.
			foreach (var download in downloads)
			{
				DownloadHistory.RemoveRecord(download.Id);
			}
		}
	}
}
