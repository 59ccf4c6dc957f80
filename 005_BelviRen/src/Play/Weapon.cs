/*
 * Fires bullets from a barrel node at a fixed delay while firing is on. Update spawns one bullet,
 * or a side-by-side pair, at the top centre of the barrel in world space scaled by 0.01. The
 * bullets move at the vehicle's speed plus the weapon's and are handed to the bullet manager.
 */
using Pulse;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Play.Configs;
using BelviRen.Play.PhysicsSystem;

namespace BelviRen.Play
{
	public class Weapon
	{
		private PlayerConfig.WeaponConfig _config;
		private bool _firing;
		private float _delay;
		private BulletManager _bulletManager;
		private int _mainLevel;
		private PlayerVehicle _vehicle;
        private Node _barrel;
	    
		public Weapon()
		{
			
		}

        public bool Doubleshot { get; set; }
	    

	    public bool IsFiring
		{
			get
			{
				return _firing;
			}
			set
			{
				// Setting this directly does not reset the delay, unlike StartFire.
				_firing = value;
			}
		}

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
			// A zero delay makes the next Update fire at once.
			_delay = 0;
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
				if (_delay <= 0)
				{
                    
                    var vehicle = _vehicle;
				    var barrelWidth = _barrel.BoundingRect.Width*0.5f;
				    // The local point at the top centre of the barrel's bounds, relative to its
				    // origin, is transformed to world space.
				    var localPosition = new Vector2D(barrelWidth, -_barrel.BoundingRect.Height) - _barrel.TransformModel.Origin;
				    var position = Matrix2D.Multiply(_barrel.TransformModel.WorldTransform, localPosition) + _barrel.TransformModel.WorldPosition;
					position.X *= 0.01f;
					position.Y *= 0.01f;
					float speed = vehicle.TotalSpeed + _config.Speed * Physics.DistanceScale;


					if (Doubleshot)
					{
						GameSounds.PlayFirePower();
						Bullet bullet = _bulletManager.CreateBullet(_mainLevel, _config.Damage);
						Bullet bullet2 = _bulletManager.CreateBullet(_mainLevel, _config.Damage);
						// Each bullet is shifted sideways by half a bullet width plus half the
						// barrel width scaled by 0.01, so the pair sits either side of the shot
						// point.
						var offset = new Vector2D(bullet.CollisionSize.X * 0.5f + barrelWidth*0.01f, 0);
                        bullet.Shoot(position - offset, _barrel.TransformModel.Angle, speed, 0);
                        bullet2.Shoot(position + offset, _barrel.TransformModel.Angle, speed, 0);
						_bulletManager.AddBullet(bullet);
						_bulletManager.AddBullet(bullet2);
					}
					else
					{
						Bullet bullet = _bulletManager.CreateBullet(_mainLevel, _config.Damage);
                        bullet.Shoot(position, _barrel.TransformModel.Angle, speed, 0);
						_bulletManager.AddBullet(bullet);
					}

					// Leftover negative time is dropped, so at most one volley fires per Update.
					_delay = _config.Delay;
				}
			}
		}
	}
}
