/*
 * Contest variant of the reward popup. It switches the popup's top node into its "contest" state
 * and fills the player holder with a table view whose rows are ContestsRewardItemView instances.
 * Rows are built through CreateItem, which both the scroll binding and the avatar measurement use,
 * and each built row and its avatar node are handed to the popup node's ownership.
 */
using BelviRen.Downloading.Icons;
using BelviRen.Lobby.LeaderBoard;
using BelviRen.Lobby.WeeklyReward;
using Pulse;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Common.MVC;
using BelviRen.Social;
using BelviRen.Social.Services;
using BelviRen.Social.Utils;
using BelviRen.Utils;
using StringEx = BelviRen.Utils.StringEx;

namespace BelviRen.Common.Contests
{
    class ContestsRewardPopup : RewardPopup
    {
        private readonly IUserInfoHolder _userInfoHolder;
        public ContestsRewardPopup(IUserAvatarProvider userAvatarProvider, IDownloadTaskCreator downloadTaskCreator, ScrollIconDownloader downloader,
            IUserInfoHolder userInfoHolder) : 
            base(userAvatarProvider, downloadTaskCreator, downloader)
        {
            _userInfoHolder = userInfoHolder;
        }

        protected override void InitializeControls(Node node)
        {
            base.InitializeControls(node);
            
            var top = node.FindById<Node>("top");
            top.StateMachine.SendEvent(new ParamEvent<string>("contest"));
        }

        /// <summary>
        /// Sizes the table to the playerHolder node and binds it to a RewardScrollBinding that
        /// creates rows on demand through CreateItem.
        /// </summary>
        protected override void InitTableView()
        {
            var playerHolder = _node.FindById<Node>("playerHolder");
            _tableView = new TableViewNode(_node.Game)
            {
                BoundingRect = new Rectangle(0, 0, playerHolder.BoundingRect.Width, playerHolder.BoundingRect.Height),
            };
            
            playerHolder.AddChild(_tableView);
            var childViewCreator = new ChildViewCreator<ContestsRewardItemView>(CreateItem, 4, 4);
            var scrollDataBinding = new RewardScrollBinding<ContestsRewardItemView>(childViewCreator);
            _tableView.Binding = scrollDataBinding;
            
            // One temporary row is built only to read the avatar size into _listItemAvatarSize,
            // then disposed by the using block.
            using (var item = CreateItem())
            {
                _listItemAvatarSize = item.ListItemAvatarSize;
            }
        }

        private ContestsRewardItemView CreateItem()
        {
            var node = _menuNodesFactory.CreateContestRewardItemView();
            var icon = _menuNodesFactory.CreateFriendAvatarNode();
            var item = new ContestsRewardItemView(node, icon, _userInfoHolder);

            _node.AddOwnerhip(item);
            _node.AddOwnerhip(icon);
            return item;
        }        
    }
}
