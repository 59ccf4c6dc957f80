/*
 * A tank that stays in place and fires at the player. It uses the shared special-enemy node with a
 * random car look, and its turret fires tank bullets every shot delay whenever the player is
 * ahead.
 */
using System;
using Pulse;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Play.Configs;
using BelviRen.Play.PhysicsSystem;
using BelviRen.Utils;

namespace BelviRen.Play.Obstacles
{
    internal class SimpleTankEnemyVehicle : ShootingEnemyVehicle
    {
        private BulletManager _bulletManager;

        public SimpleTankEnemyVehicle()
            : base(Type.Tank)
        {
        }

        protected override void DestroyNode(NodesFactory nodesFactory, Node node)
        {
            nodesFactory.DestroySpecialEnemyNode(node);
        }

        protected override bool CanShoot
        {
            get { return true; }
        }

        protected override Node CreateNodeImpl(NodesFactory nodesFactory)
        {
            Node node = nodesFactory.CreateSpecialEnemyNode();
            // The look is picked at random with RandomGenerator.Next(0, 5) and sent as a "car"
            // state event.
            node.StateMachine.SendEvent(new ParamEvent<string>(string.Format("car{0}", RandomGenerator.Next(0, 5))));
            return node;
        }

        protected override void Shoot(Vector2D position, float angle)
        {
            var bullet = _bulletManager.CreateBullet(EnemyBullet.Type.Tank, BulletDamage);
            // Fires the same way as the jeep but uses the tank bullet type and plays the tank
            // sound.
            bullet.Shoot(position, angle, -10, -_playerVehicle.TotalSpeed);
            GameSounds.PlayTank();
            _bulletManager.AddBullet(bullet);
        }

        public void Create(Profile profile, NodesFactory nodesFactory, Physics physics, EnemiesConfig enemiesConfig,
            EnemiesConfig.ShootingEnemyParams enemyParams, PlayerVehicle playerVehicle, BulletManager bulletManager)
        {
            // Like the jeep, it keeps the bullet manager before running the shared shooting-enemy
            // setup.
            _bulletManager = bulletManager;
            Create(profile, nodesFactory, physics, enemiesConfig, enemyParams, playerVehicle);
        }

        public override void Update(GameTime time)
        {
            // The turret is updated before the base update.
            UpdateWeapon(time);
            base.Update(time);
        }
    }
}
