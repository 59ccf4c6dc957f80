/*
 * Tank that aims and fires every frame on the shared countdown. Each shot spawns a tank bullet,
 * plays the tank sound and registers the bullet with the manager. It uses Type.Tank, the same type
 * as TankEnemyVehicle.
 */
using Pulse;
using BelviRen.Play.PhysicsSystem;
using BelviRen.Play.Configs;
using Pulse.Scene;
using Pulse.Events;
using BelviRen.Utils;
namespace BelviRen.Play.Obstacles
{
    class SimpleTankEnemyVehicle : ShootingEnemyVehicle
    {
        BulletManager _bulletManager;

        protected override void DestroyNode(NodesFactory nodesFactory, Node node)
        {
            nodesFactory.DestroySpecialEnemyNode(node);
        }

        protected override bool CanShoot
        {
            // Always true, so firing is limited only by the countdown and the player-position
            // check in UpdateWeapon.
            get { return true; }
        }

        protected override Node CreateNodeImpl(NodesFactory nodesFactory)
        {
            var node = nodesFactory.CreateSpecialEnemyNode();
            // Each tank picks its node variant at random: the index from RandomGenerator.Next(0,
            // 5) is formatted into the event string.
            node.StateMachine.SendEvent(new ParamEvent<string>(string.Format("car{0}", RandomGenerator.Next (0, 5))));
            return node;
        }

        protected override void Shoot(Vector2D position, float angle)
        {
            var bullet = _bulletManager.CreateBullet(EnemyBullet.Type.Tank, BulletDamage);
            bullet.Shoot(position, angle, -10, -_playerVehicle.TotalSpeed);

            GameSounds.PlayTank(); 

            _bulletManager.AddBullet(bullet);
        }

        public void Create(Common.Profile profile, NodesFactory nodesFactory, Physics physics, EnemiesConfig enemiesConfig, EnemiesConfig.ShootingEnemyParams enemyParams, PlayerVehicle playerVehicle, BulletManager bulletManager)
        {
            _bulletManager = bulletManager;

            base.Create(profile, nodesFactory, physics, enemiesConfig, enemyParams, playerVehicle);
        }


        public override void Update(GameTime time)
        {
            UpdateWeapon(time);

            base.Update(time);
        }

        public SimpleTankEnemyVehicle():
            base(Type.Tank)
        {
        }
    }
}
