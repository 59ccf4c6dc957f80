/*
 * Starts icon downloads for leaderboard or invite-friend models shown in a scroll list. Icons that
 * are already available are set at once, and only models still lacking one are turned into
 * download tasks; models whose task creator returns null are dropped. A watcher with batch size 5
 * receives the results, and any running downloader is stopped before the new one is started.
 */
using System.Collections.Generic;
using System.Linq;
using Pulse;
using BelviRen.Downloading;
using BelviRen.Downloading.Icons;
using BelviRen.Lobby.InviteFriends;
using BelviRen.Lobby.LeaderBoard;


namespace BelviRen.Common.MVC {
	public class ScrollIconDownloader {
		private readonly Game _game;
		private readonly IUserAvatarProvider _userAvatarProvider;
		private IBatchDownloader _downloader;

		private const int DefaultSize = 82;

		public ScrollIconDownloader(Game game, IUserAvatarProvider userAvatarProvider) {
			_game = game;
			_userAvatarProvider = userAvatarProvider;
		}

		public void StartIconDownloads(List<InviteFriendModel> modelsToLoadIcons, IUpdatableScrollModel scrollModel, System.Func<IconModelBase, DownloadTask> taskCreator) {
			StartIconDownloadsInternal(LoadReadyIcons(modelsToLoadIcons), scrollModel, taskCreator);
		}

		public void StartIconDownloads(List<LeaderBoardModel> modelsToLoadIcons, IUpdatableScrollModel scrollModel, System.Func<IconModelBase, DownloadTask> taskCreator) {
			StartIconDownloadsInternal(LoadReadyIcons(modelsToLoadIcons), scrollModel, taskCreator);
		}

		private void StartIconDownloadsInternal(IEnumerable<IconModelBase> friendsToLoadIcons,
			IUpdatableScrollModel scrollModel, System.Func<IconModelBase, DownloadTask> taskCreator) {
			ScrollIconDownloadWatcher watcher = new ScrollIconDownloadWatcher(_game, _userAvatarProvider, scrollModel,
				friendsToLoadIcons.Select(friend => new IconDownload(taskCreator(friend), friend))
					.Where(download => download.DownloadTask != null).ToList(), 5);

			StopDownloadsIfNeeded();

			_downloader = _userAvatarProvider.StartBatchDownloader(watcher, watcher, 3);

			_downloader.Start();
		}

		private List<LeaderBoardModel> LoadReadyIcons(List<LeaderBoardModel> models) {
			var modelsToUpdate = new List<LeaderBoardModel>();

			foreach(LeaderBoardModel model in models) {
				// Models without a social id, and bots, get no icon and are not queued; all others
				// try a cached 82×82 icon and are queued only when none is found.
				if (!string.IsNullOrEmpty(model.SocialId) && !model.IsBot) {
					model.Icon = _userAvatarProvider.TryGetIcon(model.SocialId, model.AvatarId, new Size(DefaultSize, DefaultSize));

					if (model.Icon == null) {
						modelsToUpdate.Add(model);
					}
				}
			}

			return modelsToUpdate;
		}

		private List<InviteFriendModel> LoadReadyIcons(List<InviteFriendModel> models) {
			var modelsToUpdate = new List<InviteFriendModel>();
			var readyTasksByUrl = _userAvatarProvider.GetReadyDownloadTasksByUrl();

			foreach(InviteFriendModel model in models) {
				// A model is queued when no ready task exists for its avatar URL, or when the
				// ready task yields no icon.
				if (readyTasksByUrl.ContainsKey(model.User.AvatarUrl)) {
					model.Icon = _userAvatarProvider.TryGetIcon(readyTasksByUrl[model.User.AvatarUrl]);
					if (model.Icon == null) {
						modelsToUpdate.Add(model);
					}
				}
				else {
					modelsToUpdate.Add(model);
				}
			}

			return modelsToUpdate;
		}

		public void StopDownloadsIfNeeded() {
			// A downloader that is no longer running is left in place, to be replaced by the next
			// start.
			if (_downloader != null && _downloader.IsRunning) {
				_downloader.Stop();
				_downloader = null;
			}
		}
	}
}
