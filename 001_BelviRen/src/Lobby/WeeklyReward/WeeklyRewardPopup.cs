/*
 * Shows a popup listing weekly reward entries in a scrollable table placed inside the
 * "playerHolder" node, and closes when OK is pressed. The rewards list has to be stored by the
 * three-argument Create before InitializeControls runs, because InitializeControls ranks and binds
 * that list. Ranks are assigned in the order the entries were passed in. An avatar already
 * available from the provider is attached to its entry straight away, and the remaining entries go
 * to the shared downloader along with the scroll model. Every download task is built from the
 * avatar size measured on a temporary item view.
 */
using Pulse;
using Pulse.Scene;

namespace BelviRen.Lobby.WeeklyReward
{
	class WeeklyRewardPopup:Menu.Screen
	{
		readonly Downloading.Icons.IUserAvatarProvider _userAvatarProvider;
		readonly Downloading.Icons.IDownloadTaskCreator _downloadTaskCreator;
		readonly Common.MVC.ScrollIconDownloader _downloader;
		ButtonNode _ok;
		System.Collections.Generic.List<LeaderBoard.LeaderBoardModel> _rewards;
		TableViewNode _tableView;
		LeaderBoard.LeaderBoardScrollModel _model;
		Size _listItemAvatarSize;

		public WeeklyRewardPopup(Downloading.Icons.IUserAvatarProvider userAvatarProvider, 
			Downloading.Icons.IDownloadTaskCreator downloadTaskCreator, 
			Common.MVC.ScrollIconDownloader downloader)
		{
			_userAvatarProvider = userAvatarProvider;
			_downloadTaskCreator = downloadTaskCreator;
			_downloader = downloader;
		}

		protected override Node CreateNode(Menu.MenuNodesFactory menuNodesFactory)
		{
			return menuNodesFactory.CreateWeeklyRewardsNode();
		}

		protected override void DestroyNode(Menu.MenuNodesFactory menuNodesFactory, Node node)
		{
			menuNodesFactory.DestroyWeeklyRewardsNode(node);
		}

		protected override void InitializeControls(Node node)
		{
			base.InitializeControls(node);

			var holderNode = node.FindById<Node>("playerHolder");
			_tableView = new TableViewNode(node.Game)
			{
				BoundingRect = new Rectangle(0, 0, holderNode.BoundingRect.Width, holderNode.BoundingRect.Height),
			};
			holderNode.AddChild(_tableView);
			// The factory builds each row view through CreateRewardItemView, so rows get the same
			// node ownership as the temporary view below.
			var factory = new Common.MVC.ChildViewCreator<RewardItemView>(CreateRewardItemView, 4, 4);
			var binding = new RewardScrollBinding(factory);
			_tableView.Binding = binding;

			// Ranks are 1-based and follow list order, so the third entry gets Rank 3.
			for (int i = 0; i < _rewards.Count; i++) {
				_rewards [i].Rank = i + 1;
			}

			_model = new LeaderBoard.LeaderBoardScrollModel();
			_model.SetData(_rewards);

			// A throwaway view is built only to read the avatar size. This has to happen before
			// LoadReadyIcons, because CreateDownloadTask passes _listItemAvatarSize and would
			// otherwise send the default size.
			using (var tempView = CreateRewardItemView()) {
				_listItemAvatarSize = tempView.ListItemAvatarSize;
			}

			// Entries already given an icon are excluded, so only entries without an icon are
			// handed to the downloader together with the scroll model.
			var friendsToReload = LoadReadyIcons(_rewards);
			StartIconDownloads(friendsToReload, _model);		

			// The model is assigned after the ready icons are set, so the first rows drawn already
			// carry them.
			_tableView.DataModel = _model;

			_ok = node.FindById<ButtonNode>("okBtn");
			_ok.Clicked += OnOk;
		}

		protected override void DeinitializeControls(Node node)
		{
			// Mirrors the subscription made in InitializeControls.
			_ok.Clicked -= OnOk;
			base.DeinitializeControls(node);
		}

		/// <summary>
		/// The item node and the icon node are both registered on the popup's node, which ties
		/// their lifetime to the popup's node.
		/// </summary>
		RewardItemView CreateRewardItemView()
		{
			var node = _menuNodesFactory.CreateRewardItemView();
			var iconNode = _menuNodesFactory.CreateFriendAvatarNode();
			var view = new RewardItemView(node, iconNode);
			_node.AddOwnerhip(view);
			_node.AddOwnerhip(iconNode);
			return view;
		}

		void OnOk()
		{
			Common.SoundsCommon.PlayButtonClick();
			FireClose();
		}

		public void Create(Menu.MenuNodesFactory menuNodesFactory,
			TopPanel topPanel,
			System.Collections.Generic.List<LeaderBoard.LeaderBoardModel> rewards)
		{
			// InitializeControls reads _rewards, so it must be set before the base Create; a null
			// list would throw at Count.
			_rewards = rewards;
			Create(menuNodesFactory, topPanel);
		}

		/// <summary>
		/// Returns the entries that have no ready icon. The cache lookup uses the same task that a
		/// download would use, so the lookup and the download share the same URL and size.
		/// </summary>
		System.Collections.Generic.List<LeaderBoard.LeaderBoardModel> LoadReadyIcons(System.Collections.Generic.List<LeaderBoard.LeaderBoardModel> models)
		{
			var friendsToLoadIcons = new System.Collections.Generic.List<LeaderBoard.LeaderBoardModel>();
			foreach (var model in models)
			{
				var icon = _userAvatarProvider.TryGetIcon(
					CreateDownloadTask(model));
				if (icon != null)
				{
					model.Icon = icon;
				}
				else
				{
					friendsToLoadIcons.Add(model);
				}
			}
			return friendsToLoadIcons;
		}

		void StartIconDownloads(System.Collections.Generic.IEnumerable<Common.MVC.IconModelBase> friendsToLoadIcons,
			Common.MVC.IUpdatableScrollModel scrollModel)
		{
			_downloader.StartIconDownloads(friendsToLoadIcons, scrollModel, CreateDownloadTask);
		}

		Downloading.DownloadTask CreateDownloadTask(Common.MVC.IconModelBase model)
		{
			// The cast expects every model to be a LeaderBoardModel. A null AvatarId falls back to
			// SocialId, but an empty AvatarId is kept as it is.
			var leaderBoardModel = (LeaderBoard.LeaderBoardModel)model;
			var url = leaderBoardModel.AvatarId ?? leaderBoardModel.SocialId;
			var task= _downloadTaskCreator.GetAvatarBySocialIdTask(url, _listItemAvatarSize);
			return task;
		}
	}

}
