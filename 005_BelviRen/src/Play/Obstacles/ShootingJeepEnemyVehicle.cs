/*
 * Jeep special enemy. Its turret fires jeep bullets from the shared bullet manager at a fixed
 * interval whenever the player is ahead of it.
 */
using Pulse;
using Pulse.Events;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Play.Configs;
using BelviRen.Play.PhysicsSystem;

namespace BelviRen.Play.Obstacles
{
    internal class ShootingJeepEnemyVehicle : ShootingEnemyVehicle
    {
        private BulletManager _bulletManager;

        public ShootingJeepEnemyVehicle() : base(Type.ShootingJeep)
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
            // Chooses the "car5" look on the shared special-enemy node.
            node.StateMachine.SendEvent(new ParamEvent<string>("car5"));
            return node;
        }

        protected override void Shoot(Vector2D position, float angle)
        {
            var bullet = _bulletManager.CreateBullet(EnemyBullet.Type.Jeep, BulletDamage);
            // Passes the negated player total speed, so the bullet's motion accounts for the
            // player's scrolling speed.
            bullet.Shoot(position, angle, -10, -_playerVehicle.TotalSpeed);
            GameSounds.PlayJeep();
            _bulletManager.AddBullet(bullet);
        }

        public void Create(Profile profile, NodesFactory nodesFactory, Physics physics, EnemiesConfig enemiesConfig,
            EnemiesConfig.ShootingEnemyParams enemyParams, PlayerVehicle playerVehicle, BulletManager bulletManager, int wave)
        {
            // The bullet manager is stored before the base Create, so that it is ready before the
            // first Shoot.
            _bulletManager = bulletManager;
            Create(profile, nodesFactory, physics, enemiesConfig, enemyParams, playerVehicle);
        }

        public override void Update(GameTime time)
        {
            // The turret is updated before the base update for the frame.
            UpdateWeapon(time);
            base.Update(time);
        }
    }
}
