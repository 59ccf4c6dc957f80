/*
 * Screen listing weekly reward rows, each with an avatar fetched on demand. Create must be given
 * the rewards; they are stored before the base Create. On initialization it builds a table view in
 * "playerHolder" and wraps the rewards in a scroll model. It then starts avatar downloads for
 * them, attaches the model and wires OK to close. Avatar requests use a size measured from a
 * sample row, so InitTableView has to run before the downloads start.
 */
using System.Collections.Generic;

using Pulse;
using Pulse.Scene;
using Pulse.Components;

using BelviRen.Common;
using BelviRen.Common.MVC;
using BelviRen.Menu;
using BelviRen.Downloading;
using BelviRen.Downloading.Icons;
using BelviRen.Lobby.LeaderBoard;
using BelviRen.Utils;


namespace BelviRen.Lobby.WeeklyReward
{
    class RewardPopup : Screen
    {
        private readonly IUserAvatarProvider _userAvatarProvider;
        private readonly IDownloadTaskCreator _downloadTaskCreator;
		private readonly ScrollIconDownloader _downloader;
        private ButtonNode _ok;
        private List<LeaderBoardModel> _rewards;
        protected TableViewNode _tableView;
        private LeaderBoardScrollModel _model;
        protected Size _listItemAvatarSize;



		public RewardPopup(IUserAvatarProvider userAvatarProvider, IDownloadTaskCreator downloadTaskCreator, ScrollIconDownloader downloader)
		{
            _userAvatarProvider = userAvatarProvider;
            _downloadTaskCreator = downloadTaskCreator;
			_downloader = downloader;

		}

		protected override Node CreateNode(MenuNodesFactory menuNodesFactory)
		{
			return menuNodesFactory.CreateWeeklyRewardsNode();
		}

		protected override void DestroyNode(MenuNodesFactory menuNodesFactory, Node node)
		{
			menuNodesFactory.DestroyWeeklyRewardsNode (node);
		}

		protected override void InitializeControls (Node node)
		{
			base.InitializeControls (node);
			InitTableView ();
			_model = new LeaderBoardScrollModel ();
			// _rewards must already hold the list passed to Create; the model and the download run
			// both read it.
			_model.SetData (_rewards);
			StartIconDownloads (_rewards, _model);
			_tableView.DataModel = _model;
			_ok = node.FindById<ButtonNode> ("okBtn");
            _ok.Clicked += OnOk;
		}

		protected virtual void InitTableView ()
		{
			var parentNode = _node.FindById<Node> ("playerHolder");
			// The table fills the "playerHolder" node exactly, starting at its local origin.
			_tableView = new TableViewNode (this._node.Game)  { BoundingRect = new Rectangle(0, 0, parentNode.BoundingRect.Width, parentNode.BoundingRect.Height)};
			parentNode.AddChild (_tableView);
			var creator = new ChildViewCreator<RewardItemView> (CreateRewardItemView, 4, 4);
			var binding = new RewardScrollBinding<RewardItemView> (creator);
			_tableView.Binding = binding;

			// A throwaway row is built only to measure its avatar size, then disposed. The size is
			// later sent with every avatar download request.
			using (var view = CreateRewardItemView ())
			{
				_listItemAvatarSize = view.ListItemAvatarSize;
			}

		}

		protected override void DeinitializeControls (Node node)
		{
            _ok.Clicked -= OnOk;
			base.DeinitializeControls (node);

		}

		private RewardItemView CreateRewardItemView()
		{
			Node root = _menuNodesFactory.CreateRewardItemView ();
			Node avatarNode = _menuNodesFactory.CreateFriendAvatarNode ();

			var avatar = new RewardItemView (root, avatarNode);

			// The screen node takes ownership of both the row and its avatar node through
			// AddOwnerhip.
			this._node.AddOwnerhip (avatar);
			this._node.AddOwnerhip (avatarNode);

			return avatar;
		}

        private void OnOk()
        {
            SoundsCommon.PlayButtonClick();
            FireClose();
        }

		public void Create(MenuNodesFactory menuNodesFactory, TopPanel topPanel, List<LeaderBoardModel> rewards)
		{
			// Rewards are stored first so they are in place when the base Create sets up the
			// controls.
			_rewards = rewards;
			Create (menuNodesFactory, topPanel);
		}

		#region Icon loader

		private void StartIconDownloads(List<LeaderBoardModel> modelsToLoadIcons, IUpdatableScrollModel scrollModel)
		{
			_downloader.StartIconDownloads (modelsToLoadIcons, scrollModel, CreateDownloadTask);
		}

		private DownloadTask CreateDownloadTask(IconModelBase model)
		{
			// The cast holds because the downloader is started with the list of LeaderBoardModel.
			LeaderBoardModel currentUser = (LeaderBoardModel)model;

			if (string.IsNullOrEmpty (currentUser.SocialId))
			{
				// A row without a social id gets no download task, and it keeps the avatar SetData
				// gave it.
				return null;
			}

			return _downloadTaskCreator.GetAvatarBySocialIdTask (currentUser.SocialId, currentUser.AvatarId, _listItemAvatarSize, AvatarType.ContestsAvatar);
		}

		#endregion


    }
}
