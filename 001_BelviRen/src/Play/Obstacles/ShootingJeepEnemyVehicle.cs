/*
 * Shooting jeep enemy built on the shared special enemy node, which is sent a fixed variant event.
 * It may always shoot, and each shot spawns a jeep bullet with the configured damage, plays the
 * jeep sound and hands the bullet to the bullet manager.
 */
using Pulse;
using BelviRen.Play.PhysicsSystem;
using BelviRen.Play.Configs;
using Pulse.Scene;
using Pulse.Events;

namespace BelviRen.Play.Obstacles
{
    class ShootingJeepEnemyVehicle : ShootingEnemyVehicle
    {
        BulletManager _bulletManager;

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
            var node = nodesFactory.CreateSpecialEnemyNode();
            node.StateMachine.SendEvent(new ParamEvent<string>("car5"));
            return node;
        }

        protected override void Shoot(Vector2D position, float angle)
        {
            var bullet = _bulletManager.CreateBullet(EnemyBullet.Type.Jeep, BulletDamage);
            // The bullet starts at the barrel along the aim angle, and the negated player total
            // speed is passed as its last argument.
            bullet.Shoot(position, angle, -10, -_playerVehicle.TotalSpeed);

            GameSounds.PlayJeep();

            _bulletManager.AddBullet(bullet);
        }

        public void Create(Common.Profile profile, NodesFactory nodesFactory, Physics physics, EnemiesConfig enemiesConfig, EnemiesConfig.ShootingEnemyParams enemyParams, PlayerVehicle playerVehicle, BulletManager bulletManager, int wave)
        {
            // The manager is stored before base.Create, so Shoot has it by the time firing begins.
            _bulletManager = bulletManager;

            base.Create(profile, nodesFactory, physics, enemiesConfig, enemyParams, playerVehicle);
        }


        public override void Update(GameTime time)
        {
            // Aims and possibly fires before the base update runs for this frame.
            UpdateWeapon(time);

            base.Update(time);
        }

        public ShootingJeepEnemyVehicle():
            base(Type.ShootingJeep)
        {
        }
    }
}
