/*
 * List row for weekly rewards, fed LeaderBoardModel entries. The view wraps a root node, is its
 * own only item in Views, and sizes itself from the root's bounds. SetData picks the player or
 * friend variant of each text, sets the avatar and switches both gem nodes between "gems" and
 * "empty" depending on the reward.
 */
using System.Collections.Generic;
using Pulse;
using Pulse.Events;
using Pulse.MVC;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Lobby.LeaderBoard;
using BelviRen.Utils;

namespace BelviRen.Lobby.WeeklyReward
{
	class RewardItemView : Node, IScrollItem <LeaderBoardModel>
	{
		LeaderBoardModel _model;
		readonly Node _root;
		readonly AvatarHelper _avatarNode;
		readonly Node _userAva;
		readonly Node _gems;
		readonly Node _gemsMe;

		public Size ListItemAvatarSize
		{
			get { return _avatarNode.BoundingRect.Size; }
		}

		readonly Node[] _views = new Node [1];

		public RewardItemView (Node root, Node avatarNode) : base (root.Game, root.ContentManager)
		{
			_root = root;
			// The row is its own and only view, so Views always holds exactly this node.
			_views [0] = this;

			this.AddChild (root);
			var userAvatar = _root.BfSearch<Node> ("avatar");
			_avatarNode = new AvatarHelper (userAvatar, avatarNode);
			_gems = _root.FindById ("gems");
			_gemsMe = _root.FindById ("gemsMe");
		}

		public void SetData (LeaderBoardModel model)
		{
			_model = model;
			_avatarNode.SetTexture (model.Icon);
			// The player's row writes to the "_me" variants of each text node; other rows use the
			// plain ids.
			var name = _root.FindById<TextRendererNode> (model.IsPlayer ? "name_me" : "name");
			var level = _root.FindById<TextRendererNode> (model.IsPlayer ? "level_me" : "level");
			var score = _root.FindById<TextRendererNode> (model.IsPlayer ? "score_me" : "score");
			var rank = _root.FindById<TextRendererNode> (model.IsPlayer ? "rank_me" : "rank");
			score.EditedLine.Text = model.Score.ToCommaSeparatedString();
			rank.EditedLine.Text = model.Rank.ToString(); 

			if (model.IsPlayer)
			{
				_root.StateMachine.SendEvent(new ParamEvent<string>("me")); 
				if (model.Icon == null)
				{
					// A player row with no icon falls back to the MaleMe avatar state.
					_avatarNode.SetState (AvatarHelper.State.MaleMe);
				}
			}
			else
			{
				_root.StateMachine.SendEvent(new ParamEvent<string> ("friend"));

				if (model.IsBot)
				{
					// Bots get their avatar from BotId and never use the level fallback below,
					// even without an icon.
					_avatarNode.SetBotAvatar (model.BotId);
				}
				else if (model.Icon == null)
				{
					// A non-bot without an icon shows LevelMaleFemale when Passed is set,
					// otherwise LevelBoy.
					_avatarNode.SetState (model.Passed ? AvatarHelper.State.LevelMaleFemale : AvatarHelper.State.LevelBoy);
				}
			}

			// With an empty or null name the text keeps what it had before.
			if (!string.IsNullOrEmpty (model.Name))
			{
				name.EditedLine.Text = StringEx.ReversHebrew (model.Name);
			}

            if (model.Reward > 0)
            {
                _gems.StateMachine.SendEvent(new ParamEvent<string>("gems"));
                _gemsMe.StateMachine.SendEvent(new ParamEvent<string>("gems"));
                // The reward amount is written into the level text; with no reward that text is
                // left as it was.
                level.EditedLine.Text = model.Reward.ToCommaSeparatedString();
            }
            else
            {
                _gems.StateMachine.SendEvent(new ParamEvent<string>("empty"));
                _gemsMe.StateMachine.SendEvent(new ParamEvent<string>("empty"));
            }
		}

		public IReadOnlyList<Node> Views { get { return _views; }}
		public Size ItemSize { get { return _root.BoundingRect.Size; } }
	}
}
