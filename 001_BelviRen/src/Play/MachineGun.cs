/*
 * Drives an auto-aiming turret that tracks the nearest live enemy above it and fires only between
 * StartFire and StopFire. Each Update checks the current target again, picks the closest valid
 * vehicle if there is none, and rotates the node and barrel toward a lead point at a capped turn
 * rate. It then sets Weapon.IsFiring and updates the Weapon. Create must be called before Update.
 */
using System;
using Pulse;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Play.Configs;
using BelviRen.Play.Obstacles;
using Vector2 = Pulse.Vector2D;

namespace BelviRen.Play
{
	internal class MachineGun
	{
		/// <summary>
		/// Sets the turret's maximum turn rate, in degrees per second.
		/// </summary>
		const float WeaponSpeed = 180;

		Node _node;
		Weapon _weapon;
		Node _barrel;
		ObstaclesManager _obstaclesManager;
		EnemyVehicle _target;
		PlayerConfig.WeaponConfig _weaponConfig;
		PlayerVehicle _player;
		bool _isStartFire;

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
		/// A vehicle is a valid target only if it is alive and its bottom edge (Position.Y +
		/// CollisionSize.Y) is not below the weapon's Y.
		/// </summary>
		bool CheckTarget(EnemyVehicle vehicle, Vector2 weaponPosition)
		{
			if (!vehicle.IsAlive)
			{
				return false;
			}

			float bottom = vehicle.Position.Y + vehicle.CollisionSize.Y;
			if (bottom > weaponPosition.Y)
			{
				return false;
			}

			return true;
		}

		public void Update(GameTime time)
		{
			// The node's world position is scaled by 0.01 before it is compared with vehicle
			// positions.
			var weaponPosition = new Vector2(_node.TransformModel.WorldPosition.X * 0.01f, _node.TransformModel.WorldPosition.Y * 0.01f);

			if (_target != null)
			{
				if (!CheckTarget(_target, weaponPosition))
				{
					_target = null;
				}
			}

			// The search is a linear scan for the smallest distance that skips null slots. If no
			// slot passes CheckTarget, _target stays null and the turret does not rotate this
			// frame.
			if (_target == null)
			{
				EnemyVehicle target = null;
				float targetDistance = float.MaxValue;
				for (var i = 0; i < _obstaclesManager.Vehicles.Length; i++)
				{
					var vehicle = _obstaclesManager.Vehicles[i];
					if (vehicle == null)
					{
						continue;
					}

					float distance;
					if (CheckTarget(vehicle, weaponPosition))
					{
						distance = (vehicle.Position - weaponPosition).Length();
						if (target == null || targetDistance > distance)
						{
							target = vehicle;
							targetDistance = distance;
						}
					}
				}

				_target = target;
			}

			if (_target != null)
			{
				var target = _target.Position + new Vector2(_target.CollisionSize.X * 0.5f, _target.CollisionSize.Y * 0.5f);
				var origin = _player.Position + new Vector2(_player.CollisionSize.X * 0.5f, _player.CollisionSize.Y * 0.5f);
				float distance = (target - origin).Length();
				// The aim leads the target by its travel during the bullet's flight. For example,
				// a distance of 10 with Speed 20 gives a flight time of 0.5, and a target speed of
				// 4 moves the aim point 2 units toward negative Y.
				float flyTime = distance / _weaponConfig.Speed;
				var offset = new Vector2(0, _target.Speed * flyTime);
				target = target - offset;
				var toTarget = (target - weaponPosition);
				var invL = 1.0f / toTarget.Length();
				toTarget.X *= invL;
				toTarget.Y *= invL;
				// Atan2(x, -y) measures the angle from the negative-Y direction and is converted
				// to degrees to match TransformModel.Angle.
				var angle = MathHelper.ToDegrees((float)Math.Atan2(toTarget.X, -toTarget.Y));

				var delta = angle - _node.TransformModel.Angle;
				// Each frame the turret turns by 180 degrees per second times the elapsed time, in
				// the direction of delta, clamped to delta so it never overshoots. For example, a
				// frame of 0.016 s allows 2.88 degrees, but a delta of 1 degree turns exactly 1
				// degree.
				var speed = WeaponSpeed * Math.Sign(delta) * (float)time.ElapsedTime.TotalSeconds;
				if (Math.Abs(speed) > Math.Abs(delta))
				{
					speed = delta;
				}

				_node.TransformModel.Angle  += speed;
				_barrel.TransformModel.Angle += speed;
			}

			_weapon.IsFiring = false;

			// Firing needs StartFire to be active and at least one non-null vehicle slot; having a
			// target is not required.
			foreach (var v in _obstaclesManager.Vehicles)
			{
				if (v != null && _isStartFire)
				{
					_weapon.IsFiring = true;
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
