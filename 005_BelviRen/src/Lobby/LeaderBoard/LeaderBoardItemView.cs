/*
 * Displays one leaderboard row and turns clicks on it into events. The constructor looks up the
 * row's child nodes by id, hooks up the target and helmet buttons, and subscribes to the root's
 * frame pulse. SetData fills the row from a LeaderBoardModel by setting text lines and sending
 * string events to the state machines of the root, the friend circle, the target, the helmet and
 * the shared car avatar. The click handlers raise Collect or SendLife with the current model, and
 * OnUpdate counts down the model's rival animation delay. OnUpdate and both click handlers read
 * _model directly, so SetData must run before the first frame or click.
 */
using System;
using Pulse;
using Pulse.Events;
using Pulse.MVC;
using Pulse.Scene;
using Pulse.Utils;
using BelviRen.Common;
using BelviRen.Common.MVC;
using static BelviRen.Common.Profile;
using BelviRen.Lobby.Exchange;
using BelviRen.Play;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.Network.Api.Common.Dto;
using BelviRen.Social.Services;
using BelviRen.Utils;
using Vehicle = BelviRen.Social.Network.Api.Common.Dto.Vehicle;

namespace BelviRen.Lobby.LeaderBoard
{
	internal class LeaderBoardItemView : Node, IScrollItem<LeaderBoardModel>
	{
		private LeaderBoardModel _model;
		private readonly Node _root;

		private readonly AvatarHelper _avatarNode;
		private readonly TextRendererNode _name;
		private readonly TextRendererNode _level;
		private readonly TextRendererNode _score;
		private readonly TextRendererNode _highScoreEver;
		private readonly TextRendererNode _rank;
		/// <summary>
		/// Generated once in the constructor, so every BonusEvent tracked from this row carries the
		/// same token.
		/// </summary>
		private readonly string _exchangeId;
		private readonly ButtonNode _helmet;
		private readonly ButtonNode _target;
		private readonly LobbyStage _lobbyStage;
		private readonly Node _friendCircle;
		private readonly Node _carAvatar;
		private readonly GameConfig _gameConfig;
		private readonly IUserInfoHolder _userInfoHolder;
		private readonly IAnalyticsService _analyticsService;
		private readonly Node _highScoreSprite;

		public LeaderBoardItemView(Node root, Node avatarNode, Node carAvatar, GameConfig gameConfig,
			LobbyStage lobbyStage, IUserInfoHolder userInfoHolder, IAnalyticsService analyticsService) : base(root.Game, root.ContentManager)
		{
			_root = root;
			// The row exposes itself as the only node in Views.
			_views[0] = this;
			_gameConfig = gameConfig;
			_lobbyStage = lobbyStage;
            AddChild(root);
		    _analyticsService = analyticsService;
		    _userInfoHolder = userInfoHolder;
		    _name = root.FindById<TextRendererNode>("name");
		    _level = root.FindById<TextRendererNode>("level");
		    _score = root.FindById<TextRendererNode>("score");
		    _highScoreEver = root.FindById<TextRendererNode>("score2");
		    _highScoreSprite = root.FindById<Node>("score2_bg");
		    _rank = root.FindById<TextRendererNode>("rank");
		    _target = root.FindById<ButtonNode>("target");
		    _target.Clicked += OnCollect;

            _helmet = root.FindById<ButtonNode>("helmet");
            _helmet.Clicked += OnSendLife;

            _exchangeId = EventTokenGenerator.GenerateEventToken();

            _friendCircle = root.FindById("friendCircle");

			var generalAvatarPlaceholder = _root.BfSearch<Node>("avatar");
		    _avatarNode = new AvatarHelper(generalAvatarPlaceholder, avatarNode);
		    _carAvatar = carAvatar;
		    // OnUpdate then runs on every frame pulse of the root for the life of the view.
		    _root.FramePulse.FramePulsate += OnUpdate;
		}

	    public Size ListItemAvatarSize
	    {
	        // Reports the size of the avatar placeholder found by the breadth-first search in the
	        // constructor.
	        get { return _avatarNode.BoundingRect.Size; }
	    }

        private void OnUpdate(float dt)
	    {
            if (_model.ShowRivalAnimationDelay > 0f)
            {
                // dt is scaled by 0.001, so a dt of 16 takes 0.016 off the delay.
                _model.ShowRivalAnimationDelay -= dt * 0.001f;
                if (_model.ShowRivalAnimationDelay <= 0f)
                {
                    // This fires only once per delay, because once the delay is at or below zero
                    // the outer check fails on later frames.
                    _target.StateMachine.SendEvent(new ParamEvent<string>("show"));
                }
            }
	    }

	    private void OnSendLife()
	    {
	        SoundsCommon.PlayButtonClick();
            SendLife(_model);
	    }

		private void OnCollect()
		{
            SoundsCommon.PlayButtonClick();
			_lobbyStage.DestroyOnBoarding();
			// Bots are identified by their BotId as text and other users by UserId.
			var id = _model.IsBot ? _model.BotId.ToString() : _model.UserId;
			_analyticsService.TrackEvent(new BonusEvent(_userInfoHolder, _exchangeId, BonusEvent.Category.ScoreBoard,
				BonusEvent.Type.Gems.ToString(), _gameConfig.ScoreboardRivalReward, 0, id, null));
			Collect(_model);
		}

		/// <summary>
		/// Both events start with an empty handler, so invoking them works even when nothing has
		/// subscribed.
		/// </summary>
		public event Action<LeaderBoardModel> Collect = a => { };
        public event Action<LeaderBoardModel> SendLife = a => { };

		private readonly Node[] _views = new Node[1];
		
		public void SetData(LeaderBoardModel model)
		{
		    // Restarting the root's state machine clears states left by whatever model this row
		    // showed before.
		    _root.StateMachine.Restart();
            // keep the pending rival animation delay of the previous model
		    var delay = 0f;
		    if (_model != null)
		    {
		        if (_model.ShowRivalAnimationDelay > 0f)
		        {
                    delay = _model.ShowRivalAnimationDelay;
		        }
		    }

            _model = model;
            // The new model takes over the previous model's pending delay, or zero, and any delay
            // it already had is overwritten; for example, a previous delay of 0.4 makes the new
            // model wait 0.4 as well.
            _model.ShowRivalAnimationDelay = delay;

            // Scores at or below the configured reset value show the configured text, but only
            // when that text is non-null.
            if (model.Score <= _gameConfig.ScoreboardResetValue && _gameConfig.ScoreboardTextResetValue != null)
            {
                _score.EditedLine.Text = _gameConfig.ScoreboardTextResetValue;   
            }
            else
            {
                _score.EditedLine.Text = model.Score.ToCommaSeparatedString();
            } 

		    if (model.HighScoreEver > 0)
		    {
                _highScoreEver.Visible = true;
                _highScoreSprite.Visible = true;
                _highScoreEver.EditedLine.Text = model.HighScoreEver.ToCommaSeparatedString();
                _highScoreEver.EditedLine.Format = model.HighScoreEver.ToCommaSeparatedString(); // This is done to trigger a _highScoreEver.EditedLine.Changed event so text is resized
            }
            else
            {
                _highScoreSprite.Visible = false;
                _highScoreEver.Visible = false;
            }

            // With a delay pending, the target is set to "empty" now and OnUpdate sends "show"
            // when the delay runs out; the rival state string comes from Rival.RivalStates at the
            // index of the RivalState value.
            if (model.RivalEnabled && _model.ShowRivalAnimationDelay <= 0f)
            {
                _target.StateMachine.SendEvent(new ParamEvent<string>(Rival.RivalStates[(int)model.RivalState]));
            }
            else
            {
                _target.StateMachine.SendEvent(new ParamEvent<string>("empty"));
            }

			// The root and friend circle are first set to "friend" and "notPassed", and the
			// branches below override these only where needed.
			_root.StateMachine.SendEvent(new ParamEvent<string>("friend"));
			_friendCircle.StateMachine.SendEvent(new ParamEvent<string>("notPassed"));
            if (model.IsPlayer)
            {			// highlight player with a different avatar
				_root.StateMachine.SendEvent(new ParamEvent<string>("me"));
                _avatarNode.SetState(AvatarHelper.State.MaleMe);
				_friendCircle.StateMachine.SendEvent(new ParamEvent<string>("me"));
				// For the player, "king_me" is sent after "me".
				if (model.KingOfRoad) {
					_friendCircle.StateMachine.SendEvent(new ParamEvent<string>("king_me"));
				}
			}
            else
			{
                if (model.IsBot)
                {
                    _avatarNode.SetBotAvatar(model.BotId);
                }
                else
                {
					_avatarNode.SetState(model.Passed ? AvatarHelper.State.MaleFriend : AvatarHelper.State.MaleRival);
				}
				// King takes precedence over passed; if neither applies, the circle stays at
				// "notPassed".
				if (model.KingOfRoad) {
					_friendCircle.StateMachine.SendEvent(new ParamEvent<string>("king"));
				} else if (model.Passed) {
					_friendCircle.StateMachine.SendEvent(new ParamEvent<string>("passed"));
				}
            }
            
		    // An empty name leaves the text of the previous model in place, and a null icon
		    // likewise leaves the previous texture.
		    if (!String.IsNullOrEmpty(model.Name)) _name.EditedLine.Text = model.Name.ReversHebrew();
            _level.EditedLine.Text = model.Level.ToCommaSeparatedString();
            if (model.Icon != null) _avatarNode.SetTexture(model.Icon);

			_rank.EditedLine.Text = model.Rank.ToString();
            // The helmet is disabled while LifeSent holds, meaning less than one day since
            // LifeSendTime.
            _helmet.StateMachine.SendEvent(new ParamEvent<string>(_model.LifeSent ? "disabled" : "up"));

		    // The car avatar is hidden first; a non-player with no VehicleWon leaves it hidden.
		    _carAvatar.StateMachine.SendEvent(new ParamEvent<string>("hide"));

            if (model.IsPlayer)
            {
                // The player's vehicle state name is "player" plus the current index, so index 2
                // gives "player2"; for others it is "bot" or "player" plus the won vehicle's Id,
                // so a bot with vehicle Id 3 gives "bot3".
                SetCarAvatarState("player" + model.CurrentVehicleIndex,
                    model.CurrentVehicle.MachineGunLevel, model.CurrentVehicle.ShieldLevel);
            }
            else
            {
                Vehicle vehicleWon = model.VehicleWon;
                string prefix =  model.IsBot ? "bot" : "player";
                if (vehicleWon != null)
                {
                    SetCarAvatarState(prefix + vehicleWon.Id, vehicleWon.MachineGun, vehicleWon.ShieldLevel);
                }
            }
		}

		public ButtonNode ReturnTargetButton()
		{
			return _target;
		}

		/// <summary>
		/// Sends the vehicle name to the car avatar's state machine. If a child with that id
		/// exists, it restarts that child and sends "armor_" plus the shield level (level 2 gives
		/// "armor_2"), then sends "weapon" when the machine gun level is above zero.
		/// </summary>
		private void SetCarAvatarState(string vehicleName, int vehicleWonHighScoreMachineGun, int vehicleWonHighScoreShieldLevel)
        {
            var vehicle = _carAvatar.FindById<Node>(vehicleName);
            _carAvatar.StateMachine.SendEvent(new ParamEvent<string>(vehicleName));
            if (vehicle != null)
            {
                vehicle.StateMachine.Restart();
                vehicle.StateMachine.SendEvent(new ParamEvent<string>("armor_" + vehicleWonHighScoreShieldLevel));
                if (vehicleWonHighScoreMachineGun > 0)
                {
                    vehicle.StateMachine.SendEvent(new ParamEvent<string>("weapon"));
                }
            }
        }

        public System.Collections.Generic.IReadOnlyList<Node> Views
        {
            get { return _views; }
        }

        /// <summary>
        /// The row's size is the bounding size of its root node.
        /// </summary>
        public Size ItemSize
        {
            get { return _root.BoundingRect.Size; }
        }
	}
}
