/*
 * One row of the weekly rewards list. It wraps a prebuilt root node and an avatar helper, and
 * SetData fills the row from a LeaderBoardModel. The player, bots and friends each get their own
 * states and avatar fallback, and the reward slot switches between a gem amount and empty. Views
 * hands the row itself to the scroll binding as its single node.
 */
using System.Collections.Generic;

using Pulse;
using Pulse.Events;
using Pulse.Scene;
using Pulse.Graphics;
using Pulse.Components;
using Pulse.MVC;

using BelviRen.Common;
using BelviRen.Lobby.LeaderBoard;

using BelviRen.Utils;


namespace BelviRen.Lobby.WeeklyReward
{
	class RewardItemView : Node, IScrollItem<LeaderBoardModel>
	{
		private readonly Node _root;
		private readonly AvatarHelper _avatarNode;
		private readonly Node _gems;
		private readonly Node _stateHolder;

		public RewardItemView(Node root, Node avatarNode) : base(root.Game, root.ContentManager)
		{
			_root = root;
			// The _views array is a field initializer, so it already exists when the constructor
			// body runs.
			_views[0] = this;
			AddChild (root);

			Node avatar = _root.BfSearch<Node> ("avatar");

			// The avatar helper joins the "avatar" node found in the root with the separately
			// built avatarNode.
			_avatarNode = new AvatarHelper (avatar, avatarNode);

			_gems = _root.FindById ("gems");
			_stateHolder = _root.FindById ("circle");


		}
		public Size ListItemAvatarSize
		{
			get{ return _avatarNode.BoundingRect.Size; }
		}

		public void SetData (LeaderBoardModel model)
		{
			_avatarNode.SetTexture (model.Icon);

			TextRendererNode nameControl = _root.FindById<TextRendererNode> ("name");
			TextRendererNode levelControl = _root.FindById<TextRendererNode> ("level");
			TextRendererNode scoreControl = _root.FindById<TextRendererNode> ("score");
			TextRendererNode rank = _root.FindById<TextRendererNode> ("rank");

			// Rank is zero-based in the model; rank 0 is shown as "1".
			int rankToDisplay = model.Rank + 1;


			scoreControl.EditedLine.Text = model.Score.ToCommaSeparatedString();
			rank.EditedLine.Text = rankToDisplay.ToString();
			if (model.IsPlayer) 
			{
				_root.StateMachine.SendEvent(new ParamEvent<string>("me"));
				_stateHolder.StateMachine.SendEvent (new ParamEvent<string> ("me"));
				// For the player the "circle" node gets "me", then "passed_me", and then "rank"
				// below, in that order.
				_stateHolder.StateMachine.SendEvent (new ParamEvent<string> ("passed_me"));
				if (model.Icon == null)
				{
					// The default avatar is used only when the model has no icon; a downloaded
					// icon set above is left in place.
					_avatarNode.SetState(AvatarHelper.State.MaleMe);
				}
			}
			else 
			{
                _root.StateMachine.SendEvent(new ParamEvent<string>("friend"));
                if (model.IsBot)
                {
					// Bots get a bot avatar by id whether or not they have an icon.
					_avatarNode.SetBotAvatar(model.BotId);
                }
				else if (model.Icon == null)
				{
					_avatarNode.SetState(model.Passed ? AvatarHelper.State.MaleFbFriendFinished : AvatarHelper.State.MaleFbFriendNotFinished);
				} 
			}
			_stateHolder.StateMachine.SendEvent(new ParamEvent<string>("rank"));

			// With a null or empty name the label is not written, so it keeps whatever text it
			// had.
			if (!string.IsNullOrEmpty(model.Name))
				nameControl.EditedLine.Text = model.Name.ReversHebrew();
			
			// A reward of 0 or less shows the "empty" state and leaves the level label unwritten.
			// For example, 1500 shows "gems" and "1,500", assuming ToCommaSeparatedString groups
			// thousands.
			if (model.Reward > 0) 
			{
				_gems.StateMachine.SendEvent(new ParamEvent<string>("gems"));
				levelControl.EditedLine.Text = model.Reward.ToCommaSeparatedString();
			} 
			else 
			{
				_gems.StateMachine.SendEvent(new ParamEvent<string>("empty"));
			}
		}

		private readonly Node[] _views = new Node[1];

		public IReadOnlyList<Node> Views
		{
			get{ return _views; }
		}

		public Size ItemSize
		{
			get{ return _root.BoundingRect.Size; }
		}
	}
}
