/*
 * Renders one recycled leaderboard row. SetData copies a LeaderBoardModel into the row's text,
 * avatar, friend circle, life helmet and car avatar nodes, mostly by sending named events to their
 * state machines. The view keeps a reference to the current model and writes to it: each frame
 * OnUpdate counts down ShowRivalAnimationDelay and fires the target's "show" event when it runs
 * out. Clicks on the target and helmet buttons play a click sound and raise Collect or SendLife
 * with the current model. Collecting also removes onboarding and logs a bonus analytics event.
 * SetData must run before the first frame pulse and before any click, since those handlers read
 * the model.
 */
using System;
using System.Collections.Generic;
using Pulse;
using Pulse.Events;
using Pulse.MVC;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Common.MVC;
using BelviRen.Play;
using BelviRen.Social.Analytics;
using BelviRen.Social.Analytics.Events;
using BelviRen.Social.Network.Api.Common.Dto;
using BelviRen.Social.Services;
using BelviRen.Utils;

namespace BelviRen.Lobby.LeaderBoard
{
    class LeaderBoardItemView : Node, IScrollItem<LeaderBoardModel>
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
        /// Generated once per view and reused as the exchange token for every collect event this
        /// row logs.
        /// </summary>
        private readonly String _exchangeId;
        private readonly ButtonNode _helmet;
        private readonly ButtonNode _target;
        private readonly LobbyStage _lobbyStage;
        private readonly Node _friendCircle;
        private readonly Node _carAvatar;
        private readonly GameConfig _gameConfig;
        private readonly IUserInfoHolder _userInfoHolder;
        private readonly IAnalyticsService _analyticsService;
        private readonly Node _highScoreSprite;
        /// <summary>
        /// Holds only this view, so the scroll list sees each item as a single node through Views.
        /// </summary>
        private readonly Node[] _views = new Node[1];

        /// <summary>
        /// Both events start with an empty delegate so they can be raised with no subscribers.
        /// </summary>
        public event Action<LeaderBoardModel> Collect = delegate {};
        public event Action<LeaderBoardModel> SendLife = delegate {};

        public Pulse.Size ListItemAvatarSize
        {
            get { return _avatarNode.BoundingRect.Size; }
        }

        public LeaderBoardItemView(Node root, Node avatarNode, Node carAvatar, GameConfig gameConfig,
            LobbyStage lobbyStage, IUserInfoHolder userInfoHolder, IAnalyticsService analyticsService)
            : base(root.Game, root.ContentManager)
        {
            _root = root;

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
            _exchangeId = ClientEventsSender.GenerateEventToken();
            _friendCircle = root.FindById("friendCircle");
            var avatar = _root.BfSearch<Node>("avatar");
            _avatarNode = new AvatarHelper(avatar, avatarNode);
            _carAvatar = carAvatar;

            // Ticks every frame for the view's lifetime to run the rival animation countdown.
            _root.FramePulse.FramePulsate += OnUpdate;
        }

        private void OnUpdate(Single dt)
        {
            if (_model.ShowRivalAnimationDelay > 0)
            {
                // The delay drops by dt/1000 per frame and "show" fires once, on the frame that
                // crosses zero. For example, a delay of 0.5 with dt 16 each frame reaches zero on
                // the 32nd frame.
                _model.ShowRivalAnimationDelay -= dt * 0.001f;

                if (_model.ShowRivalAnimationDelay <= 0)
                {
                    _target.StateMachine.SendEvent(new ParamEvent<String>("show"));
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
            
            // Bots have no user id, so their numeric bot id is logged as the object instead.
            var objectId = (_model.IsBot) ? _model.BotId.ToString() : _model.UserId;
            _analyticsService.TrackEvent(
                new BonusEvent(_userInfoHolder, _exchangeId, BonusEvent.Category.ScoreBoard,
                    BonusEvent.Type.Gems.ToString(), _gameConfig.ScoreboardRivalReward, 0, objectId));

            Collect(_model);
        }

        public void SetData(LeaderBoardModel model)
        {
            // The pending delay belongs to the row, not the data. When the row is rebound, an
            // unfinished countdown moves to the new model and replaces whatever delay that model
            // carried. If no countdown was pending, the new model's delay is set to 0.
            Single delay = 0;

            if (_model != null && _model.ShowRivalAnimationDelay > 0)
            {
                delay = _model.ShowRivalAnimationDelay;
            }

            _model = model;

            _model.ShowRivalAnimationDelay = delay;

            // Scores at or below the configured reset value show the reset text instead of a
            // number, but only when that text is configured.
            if (model.Score <= _gameConfig.ScoreboardResetValue && _gameConfig.ScoreboardTextResetValue != null)
            {
                _score.EditedLine.Text = _gameConfig.ScoreboardTextResetValue;
            }
            else
            {
                _score.EditedLine.Text = model.Score.ToCommaSeparatedString();
            }

            // A best score of zero or less hides both the value and its background sprite.
            if (model.HighScoreEver > 0)
            {
                _highScoreEver.Visible = true;
                _highScoreSprite.Visible = true;
                _highScoreEver.EditedLine.Text = model.HighScoreEver.ToCommaSeparatedString();
                _highScoreEver.EditedLine.Format = model.HighScoreEver.ToCommaSeparatedString();
            }
            else
            {
                _highScoreSprite.Visible = false;
                _highScoreEver.Visible = false;
            }

            // The rival state enum value indexes RivalStates, so the enum order must match that
            // table.
            var eventName = Rival.RivalStates[(Int32) model.RivalState]; 

            // While a countdown is pending the target is set to "empty"; OnUpdate later sends
            // "show" rather than the state event.
            if (model.RivalEnabled && _model.ShowRivalAnimationDelay <= 0)
            {
                _target.StateMachine.SendEvent(new ParamEvent<String>(eventName));
            }
            else
            {
                _target.StateMachine.SendEvent(new ParamEvent<String>("empty"));                
            }

            if (model.IsPlayer)
            {
                _root.StateMachine.SendEvent(new ParamEvent<String>("me"));
                _avatarNode.SetState(AvatarHelper.State.MaleMe);
            }
            else
            {
                _root.StateMachine.SendEvent(new ParamEvent<String>("friend"));
                // Avatar choice follows this order: the player first, then bots, then passed
                // friends, and anyone else as a rival.
                if (model.IsBot)
                {
                    _avatarNode.SetBotAvatar(model.BotId);
                }
                else if (model.Passed)
                {
                    _avatarNode.SetState(AvatarHelper.State.MaleFriend);
                }
                else
                {
                    _avatarNode.SetState(AvatarHelper.State.MaleRival);
                }
            }

            // An empty name leaves the text from the previous binding in place.
            if (!String.IsNullOrEmpty(model.Name))
            {
                _name.EditedLine.Text = model.Name.ReversHebrew();
            }

            _level.EditedLine.Text = model.Level.ToCommaSeparatedString();

            // A non-null icon texture is applied after the avatar state has been set.
            if (model.Icon != null)
            {
                _avatarNode.SetTexture(model.Icon);
            }

            if (model.Passed)
            {
                _friendCircle.StateMachine.SendEvent(new ParamEvent<String>("passed"));
            }
            else
            {
                _friendCircle.StateMachine.SendEvent(new ParamEvent<String>("notPassed"));
            }

            _rank.EditedLine.Text = model.Rank.ToString();

            // The helmet is disabled for one day after a life is sent, as computed by
            // LeaderBoardModel.LifeSent.
            if (_model.LifeSent)
            {
                _helmet.StateMachine.SendEvent(new ParamEvent<String>("disabled"));
            }
            else
            {
                _helmet.StateMachine.SendEvent(new ParamEvent<String>("up"));
            }

            // "hide" is sent before the vehicle event, so the container's state machine goes
            // through hidden on every rebind.
            _carAvatar.StateMachine.SendEvent(new ParamEvent<String>("hide"));

            if (model.IsPlayer)
            {
                // The player's car is keyed by vehicle index. Other rows use the won vehicle's id
                // with a "bot" or "player" prefix, so a bot whose won vehicle has id 3 selects
                // "bot3".
                SetCarAvatarState("player" + model.CurrentVehicleIndex, model.CurrentVehicle.MachineGunLevel, model.CurrentVehicle.ShieldLevel);
            }
            else
            {
                var v = (Vehicle) model.VehicleWon;
                var name = (model.IsBot) ? "bot" : "player";
                SetCarAvatarState(name + v.Id, v.MachineGun, v.ShieldLevel);
            }
        }

        public ButtonNode ReturnTargetButton()
        {
            return _target;
		} 

        private void SetCarAvatarState(String vehicleName,Int32 vehicleWonHighScoreMachineGun, Int32 vehicleWonHighScoreShieldLevel)
        {
            // The same name selects both the container state and the child node to configure. A
            // missing child still switches the container state.
            var carAvatarNode = _carAvatar.FindById<Node>(vehicleName);

            _carAvatar.StateMachine.SendEvent(new ParamEvent<String>(vehicleName));
            if (carAvatarNode != null)
            {
                // Restarting drops the armor and weapon states from the previous binding before
                // the new ones are sent. For example, shield 2 and no gun sends only "armor_2".
                carAvatarNode.StateMachine.Restart();
                carAvatarNode.StateMachine.SendEvent(new ParamEvent<String>("armor_" + vehicleWonHighScoreShieldLevel));
                if (vehicleWonHighScoreMachineGun > 0)
                {
                    carAvatarNode.StateMachine.SendEvent(new ParamEvent<String>("weapon"));    
                }
            }
        }

        public IReadOnlyList<Node> Views
        {
            get
            {
                return _views;
            }
        }

        public Pulse.Size ItemSize
        {
            get
            {
                // Measured from the root node's bounding rectangle.
                return _root.BoundingRect.Size;
            }
        }
    }
}
