/*
 * Base for enemies that aim a weapon at the player and fire on a countdown. Subclasses supply the
 * node, the firing condition and the bullet. CreateNode caches the weapon and barrel children of
 * the subclass node, and Create stores the player and timing values before calling the base
 * Create. Each subclass calls UpdateWeapon once per frame to turn the weapon and fire when the
 * countdown runs out.
 */
using System;
using Pulse;
using Pulse.Scene;
using BelviRen.Play.Bonus;
using BelviRen.Play.Configs;
using BelviRen.Play.PhysicsSystem;

namespace BelviRen.Play.Obstacles
{
    abstract class ShootingEnemyVehicle : SpecialEnemyVehicle
    {
        protected PlayerVehicle _playerVehicle;
        
        float _weaponSpeed;

        float _shootDelay;
        float _currentShootDelay;

        Node _weapon;
        Node _barrel;

        protected abstract bool CanShoot
        {
            get;
        }

        protected abstract Node CreateNodeImpl(NodesFactory nodesFactory);

        protected int BulletDamage
        {
            get
            {
                var enemyParams = (EnemiesConfig.ShootingEnemyParams)_enemyParams;
                return enemyParams.Damage;
            }
        }

        protected override Node CreateNode(NodesFactory nodesFactory)
        {
            var node = CreateNodeImpl(nodesFactory);

            _weapon = node.FindById<Node>("weapon");
            // UpdateWeapon reads both cached nodes every frame, so the subclass node needs a
            // "weapon" child that holds a "placeholder" child.
            _barrel = _weapon.FindById<Node>("placeholder");

            return node;
        }

        protected void Create(Common.Profile profile, NodesFactory nodesFactory, Physics physics, EnemiesConfig enemiesConfig, EnemiesConfig.ShootingEnemyParams enemyParams, PlayerVehicle playerVehicle)
        {
            _playerVehicle = playerVehicle;

            _weaponSpeed = enemyParams.WeaponSpeed;
            _shootDelay = enemyParams.ShootSpeed;
            // The countdown starts full, so the first shot comes one whole delay after creation.
            _currentShootDelay = _shootDelay;

            base.Create(profile, nodesFactory, physics, enemiesConfig, enemyParams);
        }

        protected abstract void Shoot(Vector2D position, float angle);

        protected void UpdateWeapon(GameTime time)
        {
            if (!_playerVehicle.IsAlive)
            {
                return;
            }

            // The barrel's world position is in scene units, and InvScale brings it into the
            // physics units of the player's position.
            var barrelPosition = new Vector2D(_barrel.TransformModel.WorldPosition.X * Physics.InvScale, _barrel.TransformModel.WorldPosition.Y * Physics.InvScale);

            var playerPosition = _playerVehicle.Position;
            var target = playerPosition + new Vector2D(_playerVehicle.CollisionSize.X * 0.5f, 0);
            // While the player's Y is less than the barrel's, the weapon neither turns nor counts
            // down, so nothing is fired.
            if (playerPosition.Y < barrelPosition.Y)
            {
                return;
            }

            Vector2D distance = target - barrelPosition;
            float distanceInvLength = 1 / distance.Length();
            distance.X *= distanceInvLength;
            distance.Y *= distanceInvLength;

            var weaponAngle = MathHelper.ToDegrees((float)Math.Atan2(-distance.X, distance.Y));
            var angleDelta = weaponAngle - _weapon.TransformModel.Angle;
            // The weapon turns at most _weaponSpeed degrees per second and is clamped so it never
            // overshoots. At 90 degrees per second and 0.1 s the step is 9, but a remaining delta
            // of 5 gives a step of 5.
            var speed = _weaponSpeed * Math.Sign(angleDelta) * (float)time.ElapsedTime.TotalSeconds;
            if (Math.Abs(speed) > Math.Abs(angleDelta))
            {
                speed = angleDelta;
            }
            _weapon.TransformModel.Angle += speed;

            if (CanShoot)
            {
                _currentShootDelay -= (float)time.ElapsedTime.TotalSeconds;
                if (_currentShootDelay <= 0f)
                {
                    // The shot goes along the target angle, not the weapon's current angle. The
                    // countdown then restarts at the full delay, dropping any time by which it
                    // went below zero.
                    Shoot(barrelPosition, weaponAngle);
                    _currentShootDelay = _shootDelay;
                }
            }
            
        }

        protected ShootingEnemyVehicle(Type type):
            base(type)
        {
        }
    }
}
