/*
 * Fires bullets from the vehicle's barrel at a fixed cadence while firing is on. StartFire and
 * StopFire toggle the state. Each Update counts down a delay, computes the muzzle point from the
 * barrel's transform, and creates one or two bullets through the bullet manager. Create must be
 * called first.
 */
using Pulse;
using Pulse.Scene;
using BelviRen.Play.Configs;
using BelviRen.Play.PhysicsSystem;

namespace BelviRen.Play
{
	public class Weapon
	{
		PlayerConfig.WeaponConfig _config;

		bool _firing = false;
		float _delay;
		
		BulletManager _bulletManager;
		int _mainLevel;

		public bool Doubleshot { get; set; }

		PlayerVehicle _vehicle;
		Node _barrel;
		public bool IsFiring { get { return _firing; } set { _firing = value; } }

		public void Create(PlayerVehicle vehicle, Node barrel, BulletManager bulletManager, int level, PlayerConfig.WeaponConfig config)
		{
			_vehicle = vehicle;
			_bulletManager = bulletManager;
			_mainLevel = level;
			_config = config;
			_barrel = barrel;
		}

		public void StartFire()
		{
			_firing = true;
			// Clearing the delay lets the first shot go on the next Update.
			_delay = 0f;
		}

		public void StopFire()
		{
			_firing = false;
		}

		public void Update(GameTime time)
		{
			if (_firing)
			{
				_delay -= (float)time.ElapsedTime.TotalSeconds;
				if (_delay <= 0f)
				{
					var vehicle = _vehicle;
					var halfWidth = _barrel.BoundingRect.Width*0.5f;
					// Top-centre of the barrel's bounds, taken relative to its origin and
					// transformed into world space, then scaled by 0.01 below.
					var point = Matrix2D.Multiply(_barrel.TransformModel.WorldTransform, new Vector2D(halfWidth, -_barrel.BoundingRect.Height) - _barrel.TransformModel.Origin) + _barrel.TransformModel.WorldPosition;

					point.X *= 0.01f;
					point.Y *= 0.01f;

					// Bullets add the vehicle's total speed to their own configured speed, scaled
					// by Physics.DistanceScale.
					var speed = vehicle.TotalSpeed + _config.Speed * Physics.DistanceScale;

					if (Doubleshot)
					{
						GameSounds.PlayFirePower();

						var bullet = _bulletManager.CreateBullet(_mainLevel, _config.Damage);
						var bullet2 = _bulletManager.CreateBullet(_mainLevel, _config.Damage);
						// The two bullets sit on either side of the muzzle. Each is offset by half
						// a bullet's collision width plus half the barrel width in scaled units.
						var offset = new Vector2D(bullet.CollisionSize.X*0.5f + halfWidth  * 0.01f, 0);
						bullet.Shoot(point - offset, _barrel.TransformModel.Angle, speed, 0f);
						bullet2.Shoot(point + offset, _barrel.TransformModel.Angle, speed, 0f);
            
						_bulletManager.AddBullet(bullet);
						_bulletManager.AddBullet(bullet2);
					}
					else
					{
						var bullet = _bulletManager.CreateBullet(_mainLevel, _config.Damage);
						bullet.Shoot(point, _barrel.TransformModel.Angle, speed, 0f);
            
						_bulletManager.AddBullet(bullet);
					}

					// The delay is reset rather than carried over, so at most one volley fires per
					// Update. With Delay 0.2 and frames of 0.05 s, a volley fires every fourth
					// frame.
					_delay = _config.Delay;
				}
			}
		}
	}
}
