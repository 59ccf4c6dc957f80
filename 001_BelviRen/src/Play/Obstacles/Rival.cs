/*
 * Builds enemy cars whose shield grows with the player's level, and cars driven by a rival.
 * SpecialEnemyVehicle runs the base Create and then recalculates the shield from the profile
 * level. RivalVehicle styles a player car node after the rival's won vehicle and attaches an
 * avatar. RivalVehicle.Create must store the rival and avatar node before calling the base Create,
 * because CreateNode reads them.
 */
using System;
using Pulse;
using Pulse.Events;
using Pulse.Logic;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Play.Configs;
using BelviRen.Play.PhysicsSystem;
using BelviRen.Play.Rivals;
using Microsoft.Xna.Framework;

namespace BelviRen.Play.Obstacles
{
    internal abstract class SpecialEnemyVehicle : EnemyVehicle
    {
        public virtual EnemiesConfig.SpecialEnemyParams SpecialParams { get; private set; }

        private EnemiesConfig.SpecialEnemyParams _params;
        private EnemiesConfig _enemiesConfig;
        private Profile _profile;

        protected SpecialEnemyVehicle(Type type) : base(type)
        {
        }

        public void Create(Profile profile, NodesFactory nodesFactory, PhysicsSystem.Physics physics, EnemiesConfig enemiesConfig, EnemiesConfig.SpecialEnemyParams enemyParams)
        {
            Create(nodesFactory, physics, enemiesConfig, enemyParams);
            _profile = profile;
            _enemiesConfig = enemiesConfig;
            _params = enemyParams;
            SpecialParams = enemyParams;
            // Replaces the shield set by the base Create, which used the unscaled ShieldLevel.
            SetShieldLevel(CalcShiledLevel());
        }

        private int CalcShiledLevel()
        {
            var result = _params.ShieldLevel;
            if (_params.LevelStep > 0 && _params.Increase > 0)
            {
                // Integer division: level 12 with LevelStep 5 and Increase 1 adds 2.
                result += _profile.Level / _params.LevelStep * _params.Increase;
            }
            return result;
        }
    }

    internal class RivalVehicle : SpecialEnemyVehicle
    {
        public GameRival Rival
        {
            get { return _rival; }
        }

        private GameRival _rival;
        private Node _avatar;

        private AvatarHelper _avatarHelper;

        public RivalVehicle() : base(Type.Rival)
        {
        }

        protected override Node CreateNode(NodesFactory nodesFactory)
        {
            var vehicle = Rival.VehicleWon;
            var node = nodesFactory.CreatePlayerNode(vehicle.Id);
            node.StateMachine.SendEvent(new ParamEvent<string>("show"));
            // E.g. a shield level of 2 sends "armor_2".
            node.StateMachine.SendEvent(new ParamEvent<string>("armor_" + vehicle.ShieldLevel));
            if (vehicle.MachineGun > 0)
            {
                node.StateMachine.SendEvent(new ParamEvent<string>("weapon"));
            }
            CreateAvatarNode(node);
            return node;
        }

        /// <summary>
        /// Picks the avatar look in priority order: the rival's icon texture first, then a bot
        /// avatar when BotId is positive, otherwise a default state.
        /// </summary>
        protected void CreateAvatarNode(Node node)
        {
            var avatarNode = node.FindById("avatar");
            _avatarHelper = new AvatarHelper(avatarNode, _avatar);
            if (_rival.Icon != null)
            {
                _avatarHelper.SetTexture(_rival.Icon);
            }
            else if (_rival.BotId > 0)
            {
                _avatarHelper.SetBotAvatar(_rival.BotId);
            }
            else
            {
                _avatarHelper.SetState(AvatarHelper.State.MaleNotPassed);
            }
        }

        protected void DestroyAvatarNode()
        {
            // Removes the helper from its parent in destroy mode; does nothing if no avatar was
            // created.
            if (_avatarHelper != null)  _avatarHelper.Parent.RemoveChild(_avatarHelper, ComponentRemoveMode.Destroy);
        }

        protected override void DestroyNode(NodesFactory nodesFactory, Node node)
        {
            DestroyAvatarNode();
            // Passes back the same vehicle id that CreatePlayerNode received.
            nodesFactory.DestroyPlayerVehicleNode(node, Rival.VehicleWon.Id);
        }

	    public void Create(Profile profile, NodesFactory nodesFactory, PhysicsSystem.Physics physics, EnemiesConfig enemiesConfig, EnemiesConfig.SpecialEnemyParams enemyParams, GameRival rival, Node avatarNode)
	    {
	        _rival = rival;
	        _avatar = avatarNode;
	        Create(profile, nodesFactory, physics, enemiesConfig, enemyParams);
	    }
    }
}
