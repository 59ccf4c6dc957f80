/*
 * Gives special enemies a turret that turns toward the player and fires on a timer. Create stores
 * the player, turn speed and shot delay, then runs the base Create. CreateNode calls the
 * subclass's CreateNodeImpl and caches the "weapon" node and its "placeholder" child, which serves
 * as the muzzle. Subclasses call UpdateWeapon every frame. It rotates the weapon by at most
 * _weaponSpeed degrees per second and counts down the delay. It calls Shoot only while the
 * subclass's CanShoot is true.
 */
using System;
using Pulse;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Play.Configs;
using BelviRen.Play.PhysicsSystem;

namespace BelviRen.Play.Obstacles
{
    internal abstract class ShootingEnemyVehicle : SpecialEnemyVehicle
    {
        protected PlayerVehicle _playerVehicle;
        private float _weaponSpeed;
        private float _shootDelay;
        private float _currentShootDelay;
        private Node _weapon;
        private Node _barrel;


        protected ShootingEnemyVehicle(Type type) : base(type)
        {
        }

        protected abstract bool CanShoot { get; }

        protected int BulletDamage
        {
            get
            {
                // Damage grows in steps with profile level, using integer division. With Damage
                // 10, DamageLevelStep 3, DamageIncrease 5 and Level 7, the result is 10 + (6/3)*5
                // = 20. At level 1, or when either step value is not positive, the base damage is
                // kept.
                EnemiesConfig.ShootingEnemyParams x = (EnemiesConfig.ShootingEnemyParams) _params;
                int result = x.Damage;
                if (x.DamageLevelStep > 0 && x.DamageIncrease > 0)
                    result = result + (_profile.Level - 1)/x.DamageLevelStep*x.DamageIncrease;
                return result;
            }
        }

        protected override Node CreateNode(NodesFactory nodesFactory)
        {
            var node = CreateNodeImpl(nodesFactory);
            _weapon = node.FindById<Node>("weapon");
            // The "placeholder" child is where bullets start, so the weapon node must contain it.
            _barrel = _weapon.FindById<Node>("placeholder");
            return node;
        }

        protected abstract Node CreateNodeImpl(NodesFactory nodesFactory);

        protected void Create(Profile profile, NodesFactory nodesFactory, Physics physics, EnemiesConfig enemiesConfig,
            EnemiesConfig.ShootingEnemyParams enemyParams, PlayerVehicle playerVehicle)
        {
            _playerVehicle = playerVehicle;
            _weaponSpeed = enemyParams.WeaponSpeed;
            _shootDelay = enemyParams.ShootSpeed;
            // The countdown starts full, so the first shot comes one whole delay after spawning.
            _currentShootDelay = _shootDelay;
            Create(profile, nodesFactory, physics, enemiesConfig, enemyParams);
        }

        protected void UpdateWeapon(GameTime time)
        {
            if (!_playerVehicle.IsAlive)
                return;

            // Scene coordinates are multiplied by 0.01 to convert them into physics units,
            // matching the player's body position.
            var barrelPosition = new Vector2D((_barrel.TransformModel.WorldPosition.X*
                                               0.01f), (_barrel.TransformModel.WorldPosition.Y*
                                                                        0.01f));
            var player = _playerVehicle.Position;
            // Body positions mark the box's corner, so adding half the collision width aims at the
            // horizontal centre.
            var playerCenterPosition = player +
                                       new Vector2D(_playerVehicle.CollisionSize.X*0.5f, 0);
            if (player.Y < barrelPosition.Y) // behind
                return;

            var dir = playerCenterPosition - barrelPosition;
            float length = 1/dir.Length();
            dir.X *= length;
            dir.Y *= length;
            // Angle in degrees measured from the +Y axis. Direction (0,1) gives 0, and (1,0) gives
            // atan2(-1,0) = -90.
            float angle = MathHelper.ToDegrees((float) Math.Atan2(-dir.X, dir.Y));
            float weaponAngle = angle - _weapon.TransformModel.Angle;
            // The turn is capped so the weapon never overshoots. With speed 90, a 0.5 s frame and
            // 30 degrees remaining, the step would be 45, so it is clamped to 30.
            float step = _weaponSpeed * Math.Sign(weaponAngle)*(float) time.ElapsedTime.TotalSeconds;
            if (Math.Abs(step) > Math.Abs(weaponAngle))
                step = weaponAngle;
            _weapon.TransformModel.Angle = _weapon.TransformModel.Angle + step;

            // Aiming continues even when firing is not allowed. Shots use the exact target angle,
            // not the weapon's current angle.
            if (CanShoot)
            {
                _currentShootDelay -= (float) time.ElapsedTime.TotalSeconds;
                if (_currentShootDelay <= 0)
                {
                    Shoot(barrelPosition, angle);
                    // The delay is reset to its full value, and any time left over below zero is
                    // discarded.
                    _currentShootDelay = _shootDelay;
                }
            }
        }


        protected abstract void Shoot(Vector2D position, float angle);
    }
}
