/*
 * Shows one row of the contest rewards list. The constructor finds the avatar, gems and crown
 * holder nodes inside a template node and adopts that node as a child, and SetData pushes a
 * LeaderBoardModel into labels and state machines. The row is its own single view for the scroll
 * list, and its size comes from the template's bounding rectangle. SetData sends state events in a
 * fixed order, so a later event such as "me" or a crown state overrides an earlier one on the same
 * state machine.
 */
using BelviRen.Lobby.LeaderBoard;
using Pulse.MVC;
using BelviRen.Common.MVC;
using BelviRen.Social;
using BelviRen.Social.Services;
using BelviRen.Utils;
using Pulse;
using Pulse.Scene;
using Pulse.Events;

namespace BelviRen.Common.Contests
{
    class ContestsRewardItemView : Node, IScrollItem<LeaderBoardModel>
    {
        private readonly AvatarHelper _avatarNode;
        private readonly Node _stateHolder;
        private readonly Node _gems;
        private readonly Node _root;
        private readonly IUserInfoHolder _userInfoHolder;
        /// <summary>
        /// Indexed by zero-based rank: rank 0 gets gold_king, 1 gets silver_king and 2 gets
        /// bronze_king, while higher ranks keep the "passed" state.
        /// </summary>
        private readonly string[] _crownStates = new string[] {"gold_king", "silver_king", "bronze_king"};

        /// <summary>
        /// Holds only this item, so Views exposes the row itself as its one view.
        /// </summary>
        private readonly Node[] _views = new Node[1];

        public ContestsRewardItemView(Node root, Node avatarNode, IUserInfoHolder userInfoHolder) : base(root.Game, root.ContentManager)
        {
            _root = root;
            _userInfoHolder = userInfoHolder;
            _views[0] = this;

            var avatar = _root.BfSearch<Node>("avatar");
            _avatarNode = new AvatarHelper(avatar, avatarNode);
            _gems = _root.FindById("gems");
            _stateHolder = _root.FindById("king_ring");

            AddChild(root);
        }

        public System.Collections.Generic.IReadOnlyList<Node> Views { get { return _views; } }
        
        public Size ItemSize { get { return _root.BoundingRect.Size; } }
        public Size ListItemAvatarSize { get { return _avatarNode.BoundingRect.Size; } }

        public void SetData(LeaderBoardModel model)
        {
            // Restarting first clears states left over from an earlier SetData call on the same
            // item.
            _root.StateMachine.Restart();

            _avatarNode.SetTexture(model.Icon);

            var nameLabel = _root.FindById<TextRendererNode>("name");
            var levelLabel = _root.FindById<TextRendererNode>("level");
            var rankLabel = _root.FindById<TextRendererNode>("rank");
            // Rank is zero-based in the model, so rank 0 is shown as 1.
            rankLabel.EditedLine.Text = (model.Rank + 1).ToString();

            _gems.StateMachine.SendEvent(new ParamEvent<string>("empty"));
            _root.StateMachine.SendEvent(new ParamEvent<string>("friend"));
            
            if (model.IsPlayer)
            {
                _root.StateMachine.SendEvent(new ParamEvent<string>("me"));
            }

            // An empty or null name leaves the label's previous text unchanged.
            if (!string.IsNullOrEmpty(model.Name))
            {
                nameLabel.EditedLine.Text = model.Name.ReversHebrew();
            }

            _stateHolder.StateMachine.SendEvent(new ParamEvent<string>("passed"));
            // Crowns go only to rewarded rows; an unrewarded player row gets the "me" ring
            // instead.
            if (model.Reward > 0)
            {
                _gems.StateMachine.SendEvent(new ParamEvent<string>("gems"));
                levelLabel.EditedLine.Text = model.Reward.ToCommaSeparatedString();
                if (model.Rank < _crownStates.Length)
                {
                    var state = _crownStates[model.Rank];
                    _stateHolder.StateMachine.SendEvent(new ParamEvent<string>(state));
                }
            }
            else
            {
                _gems.StateMachine.SendEvent(new ParamEvent<string>("empty"));

                if (model.IsPlayer)
                {
                    _stateHolder.StateMachine.SendEvent(new ParamEvent<string>("me"));
                }
            }

            // Outside social mode the player shows the MaleMe avatar, even when an icon texture
            // was set above.
            if (model.IsPlayer && _userInfoHolder.IsSocialMode == false)
            {
                _avatarNode.SetState(AvatarHelper.State.MaleMe);
                return;
            }

            // With an icon present, the texture set at the top stays; without one, the player gets
            // MaleMe and others get a bot avatar chosen from UserId.
            if (model.Icon == null)
            {
                if (model.IsPlayer)
                {
                    _avatarNode.SetState(AvatarHelper.State.MaleMe);
                }
                else
                {
                    _avatarNode.SetBotAvatarByUserId(model.UserId);
                }
            }
        }
    }
}
