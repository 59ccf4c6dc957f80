/*
 * Builds an enemy vehicle for another player, the rival, from that rival's won vehicle and avatar.
 * Create stores the rival and the avatar node and then hands off to the base Create. CreateNode
 * reads both of them: it builds a player-style node for the rival's vehicle, sets its armor and
 * weapon states, and attaches the avatar. DestroyNode runs in reverse order. It removes the avatar
 * helper first, then returns the vehicle node to the factory using the same vehicle id.
 */
using System;
using Pulse;
using Pulse.Scene;
using Microsoft.Xna.Framework;
using Pulse.Events;
using Box2D.XNA;
using BelviRen.Common;
using BelviRen.Play.Configs;
using BelviRen.Play.PhysicsSystem;
using BelviRen.Play.Rivals;
using BelviRen.Social.Network.Api.Common.Dto;
using ComponentRemoveMode = Pulse.ComponentRemoveMode;

namespace BelviRen.Play.Obstacles
{
    internal class RivalVehicle : SpecialEnemyVehicle
    {
        public RivalVehicle() : base(Type.Rival)
        {
        }

        private GameRival _rival;
        private Node _avatar;
        private AvatarHelper _avatarHelper;

        public GameRival Rival
        {
            get { return _rival; }
        }

        protected override Node CreateNode(NodesFactory nodesFactory)
        {
            var vehicle = Rival.VehicleWon;
            var node = nodesFactory.CreatePlayerNode(vehicle.Id);
            // State events follow the rival's vehicle. A ShieldLevel of 2 sends "armor_2", and the
            // "weapon" state is sent only when MachineGun is positive.
            node.StateMachine.SendEvent(new ParamEvent<string>("show"));
            node.StateMachine.SendEvent(new ParamEvent<string>("armor_" + vehicle.ShieldLevel));
            if (vehicle.MachineGun > 0)
                node.StateMachine.SendEvent(new ParamEvent<string>("weapon"));
            CreateAvatarNode(node);
            return node;
        }

        protected void CreateAvatarNode(Node node)
        {
            var avatar = node.FindById("avatar");
            // The helper wraps the node's "avatar" child together with the avatar node passed into
            // Create, so _avatar must already be set.
            _avatarHelper = new AvatarHelper(avatar, _avatar);


            // Picture priority: the rival's icon texture, then a bot avatar when BotId is
            // positive, and otherwise the default male state.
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
            // The helper is null if CreateNode never ran, so nothing is removed in that case.
            if (_avatarHelper != null)
            {
                _avatarHelper.Parent.RemoveChild(_avatarHelper, ComponentRemoveMode.Dispose);
            }
        }

        protected override void DestroyNode(NodesFactory nodesFactory, Node node)
        {
            // The avatar goes first, while its parent inside the vehicle node still exists.
            DestroyAvatarNode();            
            nodesFactory.DestroyPlayerVehicleNode(node, Rival.VehicleWon.Id);
        }

        public void Create(Profile profile, NodesFactory nodesFactory, Physics physics, EnemiesConfig enemiesConfig,
            EnemiesConfig.SpecialEnemyParams enemyParams, GameRival rival, Node avatarNode)
        {
            _rival = rival;
            _avatar = avatarNode;
            Create(profile, nodesFactory, physics, enemiesConfig, enemyParams);
        }
    }
}
