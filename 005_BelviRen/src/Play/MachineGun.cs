/*
 * Aims a rotating turret at enemy vehicles and drives a Weapon mounted on its barrel. Create must
 * run first, to find the barrel child and build the Weapon. Each Update keeps the current target
 * or picks the nearest valid one from the obstacle manager. It then turns the turret and barrel
 * toward a led aim point at a capped rate and decides whether the Weapon fires before updating it.
 * StartFire and StopFire switch firing for both this class and the Weapon.
 */
using System;
using Pulse;
using Pulse.Scene;
using BelviRen.Play.Configs;
using BelviRen.Play.Obstacles;

namespace BelviRen.Play
{
	internal class MachineGun
	{
		private Node _node;
		private Weapon _weapon;
		private Node _barrel;

        private ObstaclesManager _obstaclesManager;
        private EnemyVehicle _target;
	    private PlayerConfig.WeaponConfig _weaponConfig;
        private PlayerVehicle _player;

        private bool _isStartFire;
        private const float WeaponSpeed = 180f;

        public void Create(PlayerVehicle player, Node node, BulletManager bulletManager, int level, PlayerConfig.WeaponConfig weaponConfig, ObstaclesManager obstaclesManager)
        {
            _node = node;
            _weaponConfig = weaponConfig;
            _barrel = _node.FindById<Node>("placeholder_3");

            _player = player;

			_weapon = new Weapon();
			_weapon.Create(player, _barrel, bulletManager, level, weaponConfig);

		    _obstaclesManager = obstaclesManager;
		}

        /// <summary>
        /// A target is valid only while it is alive and its box's far edge (Position.Y plus height)
        /// does not exceed the weapon's Y. An enemy at Y 10 with height 2 reaches 12, so it is
        /// rejected for a weapon at Y 11.
        /// </summary>
        private bool CheckTarget(EnemyVehicle vehicle, Vector2D weaponPosition)
        {
            if (!vehicle.IsAlive)
                return false;

            // проверяем, попадает ли враг в конус взгляда оружия, иначе не стреляем по нему
            float top = vehicle.Position.Y + vehicle.CollisionSize.Y;
            if (top > weaponPosition.Y)
                return false;

            return true;
        }
        
		public void Update(GameTime time)
		{
			// The world position is scaled by 0.01 before it is compared with vehicle positions,
			// so (300, 1200) becomes (3, 12).
			Vector2D weaponPosition = new Vector2D(_node.TransformModel.WorldPosition.X * 0.01f, _node.TransformModel.WorldPosition.Y * 0.01f);

            // проверяем, выбранная цель подходит или нет
            if (_target != null && !CheckTarget(_target, weaponPosition))
                _target = null;

            // если цель не выбрана, выбираем ближайшую
            if (_target == null)
            {
                EnemyVehicle target = null;
                float distanceToTarget = float.MaxValue;
                // Distance is measured to each vehicle's Position, not its centre. The first valid
                // vehicle becomes the candidate, and later ones replace it only when strictly
                // closer, so ties keep the earlier slot.
                for (int i = 0; i < _obstaclesManager.Vehicles.Length; i++)
                {
                    var vehicle = _obstaclesManager.Vehicles[i];
                    if (vehicle == null) continue;

                    // проверяем, попадает ли враг в конус взгляда оружия, иначе не стреляем по нему
                    if (!CheckTarget(vehicle, weaponPosition))
                        continue;

                    float lenghtTemp = (vehicle.Position - weaponPosition).Length();
                    if (target == null || distanceToTarget > lenghtTemp)
                    {
                        target = vehicle;
                        distanceToTarget = lenghtTemp;
                    }
                }

                _target = target;
            }

            // если цель выбрана, поворачиваем пушку (упреждение: не просто в точку, а с вычислением т.о. где враг будет через _distanceToTarget/_weaponConfig.Speed сек )
            if (_target != null)
            {
                // ...находим точку цели в центре спрайта
                Vector2D pointTarget = _target.Position + new Vector2D(_target.CollisionSize.X * 0.5f, _target.CollisionSize.Y * 0.5f);
                Vector2D pointPlayer = _player.Position + new Vector2D(_player.CollisionSize.X * 0.5f, _player.CollisionSize.Y * 0.5f);
                // Lead time is the centre-to-centre distance from the player divided by bullet
                // speed, and the aim point moves back along Y by the distance the target covers in
                // that time. Distance 6, speed 30 and target speed 10 give 0.2 s and a 2-unit
                // shift.
                float time2Target = (pointTarget - pointPlayer).Length()/_weaponConfig.Speed;
                Vector2D shiftTarget = new Vector2D(0f, _target.Speed*time2Target);
                pointTarget -= shiftTarget;

                Vector2D direction = (pointTarget - weaponPosition);

                var mult = 1f/direction.Length();
                direction.X *= mult;
                direction.Y *= mult;

                // Atan2(x, -y) gives 0 degrees for a direction toward negative Y and 90 degrees
                // for positive X.
                float degreesNeeded = MathHelper.ToDegrees((float)Math.Atan2(direction.X, -direction.Y));


                float degrees = degreesNeeded - _node.TransformModel.Angle;

                // Turning is limited to 180 degrees per second and clamped so it never passes the
                // goal. At 0.016 s, a 10-degree gap turns 2.88 degrees and a 2-degree gap turns
                // exactly 2; the barrel gets the same step so it stays aligned.
                float degreesToRotate = WeaponSpeed * Math.Sign(degrees) * (float) time.ElapsedTime.TotalSeconds;
                if (Math.Abs(degreesToRotate) > Math.Abs(degrees))
                    degreesToRotate = degrees;
                
                _node.TransformModel.Angle += degreesToRotate;
                _barrel.TransformModel.Angle += degreesToRotate;
            }

		    // Firing is recomputed every frame: it is true only while StartFire is in effect and
		    // at least one Vehicles slot is non-null.
		    _weapon.IsFiring = false;
            foreach (var vehicle in _obstaclesManager.Vehicles)
            {
                if (vehicle != null && _isStartFire)
                {
                    _weapon.IsFiring = true;
                    continue;
                }
            }

			_weapon.Update(time);
		}

		public void StartFire()
		{
			_weapon.StartFire();
            _isStartFire = true;
		}

		public void StopFire()
		{
			_weapon.StopFire();
            _isStartFire = false;
		}
	}
}
