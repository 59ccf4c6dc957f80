/*
 * Drives the player's car in a race: it turns touch input into firing and steering, moves a
 * Box2D-backed body forward at a level-dependent speed, runs timed boosters, and turns collisions
 * into damage and kill reports. Create must run first. It reads the selected car's config and
 * profile upgrades, builds the weapons, computes the acceleration parameters, and makes two
 * bodies: the visible PhysicsNode and a sensor anchor body. HandleInput only buffers state (touch
 * X, drag delta, direction offset), and each Update consumes it to set both bodies' velocity and
 * clamp the car's drift ahead of the anchor. OnCollide lowers hit points and sets an explode flag
 * that the next Update acts on by raising Explode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Box2D.XNA;
using Pulse;
using Pulse.Components;
using Pulse.Events;
using Pulse.Graphics.Batching;
using Pulse.Graphics.Drawable;
using Pulse.Math;
using Pulse.Scene;
using BelviRen.Challenge;
using BelviRen.Common;
using BelviRen.Common.Portable.Play.PhysicsSystem;
using BelviRen.Play.Boosters;
using BelviRen.Play.Configs;
using BelviRen.Play.Obstacles;
using BelviRen.Play.PhysicsSystem;

namespace BelviRen.Play
{
		public class PlayerVehicle : Vehicle, ICollidable, IMeasurable
		{
			/// <summary>
			/// Counts nested EnableFire(true) calls; the fire visuals show when it goes from 0 to 1
			/// and hide when it returns to 0.
			/// </summary>
			private int _firedBoosterCounter;
			/// <summary>
			/// Active boosters. ProcessBoosters removes finished ones by swapping in the last
			/// element, so the list order is not stable.
			/// </summary>
			private readonly List<Booster> _boosters = new List<Booster>();
			private Action _explodeHandler;
			private Action _bumpsEnemy;
			/// <summary>
			/// These two handlers are invoked without a null check, so they start as empty lambdas.
			/// </summary>
			private Action<int> _damageTaken = param0 => { };
			private Action<bool> _enableFire = param0 => { };
			private Direction _direction;

			/// <summary>
			/// Each accessor reads the handler, builds the combined delegate and swaps it in only
			/// if the field still holds what was read; otherwise it retries with the newer value,
			/// so concurrent subscribers are not lost. The other three events repeat this pattern.
			/// </summary>
			public event Action Explode
			{
				add
				{
					Action currentHandler = _explodeHandler;
					Action comparand;
					do
					{
						comparand = currentHandler;
						var newHandler = (Action)Delegate.Combine(comparand, value);
						currentHandler = System.Threading.Interlocked.CompareExchange(ref _explodeHandler, newHandler, comparand);
					}
					while (currentHandler != comparand);
				}
				remove
				{
					Action currentHandler = _explodeHandler;
					Action comparand;
					do
					{
						comparand = currentHandler;
						var newHandler = (Action)Delegate.Remove(comparand, value);
						currentHandler = System.Threading.Interlocked.CompareExchange(ref _explodeHandler, newHandler, comparand);
					}
					while (currentHandler != comparand);
				}
			}

			public event Action BumpsEnemy
			{
				add
				{
					Action currentHandler = _bumpsEnemy;
					Action comparand;
					do
					{
						comparand = currentHandler;
						var newHandler = (Action)Delegate.Combine(comparand, value);
						currentHandler = System.Threading.Interlocked.CompareExchange(ref _bumpsEnemy, newHandler, comparand);
					}
					while (currentHandler != comparand);
				}
				remove
				{
					Action currentHandler = _bumpsEnemy;
					Action comparand;
					do
					{
						comparand = currentHandler;
						var newHandler = (Action)Delegate.Remove(comparand, value);
						currentHandler = System.Threading.Interlocked.CompareExchange(ref _bumpsEnemy, newHandler, comparand);
					}
					while (currentHandler != comparand);
				}
			}

			public event Action<int> DamageTaken
			{
				add
				{
					Action<int> currentHandler = _damageTaken;
					Action<int> comparand;
					do
					{
						comparand = currentHandler;
						var newHandler = (Action<int>)Delegate.Combine(comparand, value);
						currentHandler = System.Threading.Interlocked.CompareExchange(ref _damageTaken, newHandler, comparand);
					}
					while (currentHandler != comparand);
				}
				remove
				{
					Action<int> currentHandler = _damageTaken;
					Action<int> comparand;
					do
					{
						comparand = currentHandler;
						var newHandler = (Action<int>)Delegate.Remove(comparand, value);
						currentHandler = System.Threading.Interlocked.CompareExchange(ref _damageTaken, newHandler, comparand);
					}
					while (currentHandler != comparand);
				}
			}

			public event Action<bool> FireEnabled
			{
				add
				{
					Action<bool> currentHandler = _enableFire;
					Action<bool> comparand;
					do
					{
						comparand = currentHandler;
						var newHandler = (Action<bool>)Delegate.Combine(comparand, value);
						currentHandler = System.Threading.Interlocked.CompareExchange(ref _enableFire, newHandler, comparand);
					}
					while (currentHandler != comparand);
				}
				remove
				{
					Action<bool> currentHandler = _enableFire;
					Action<bool> comparand;
					do
					{
						comparand = currentHandler;
						var newHandler = (Action<bool>)Delegate.Remove(comparand, value);
						currentHandler = System.Threading.Interlocked.CompareExchange(ref _enableFire, newHandler, comparand);
					}
					while (currentHandler != comparand);
				}
			}

			/// <summary>
			/// World Y decreases as the car moves forward, so -Y / DistanceScale grows with
			/// progress. With a DistanceScale of 100, Y = -500 and a start of 2, Distance is 5 - 2
			/// = 3.
			/// </summary>
			public float Distance
			{
				get { return DitanceInternal - _startDistance; }
			}
			private float DitanceInternal
			{
				get { return -Position.Y / Physics.DistanceScale; }
			}

			public Node Node
			{
				get { return _node; }
			}

			public override int ShieldLevel
			{
				// Uses the same level-to-index arithmetic that CreateWeapons uses to pick the hit
				// points, so this is an index into HitPoints rather than a raw level.
				get { return GetWeaponArrayIndex(_vehicleParams.ShieldLevel, _initalCarParams.ShieldInitialLevel, _playerConfig.HitPoints.Length); }
			}

			public override float Speed
			{
				get { return _speed; }
			}

			public float TotalSpeed
			{
				get { return _totalSpeed; }
			}

			public Vector2D AnchorPosition
			{
				get { return _anchorPosition; }
			}

			public override Vector2D Position
			{
				get { return _position; }
				// Teleports the body and the anchor to the same point, so any drift offset between
				// them is reset.
				set
				{
					_position = value;
					_body.Position = value;
					_anchorPosition = value;
					_anchorBody.Position = new Microsoft.Xna.Framework.Vector2(value.X, value.Y);
				}
			}

			public override Vector2D Size
			{
				get { return _body.Size; }
			}

			public Vector2D CollisionSize
			{
				get { return _body.CollisionSize; }
			}

			public bool IsAlive
			{
				get { return _hitPoints > 0; }
			}

            public Box2D.XNA.Body Body
            {
                get { return _body.Body; }
            }

			public Weapon Weapon
			{
				get { return _weapon; }
			}

			private Node _node;
			private PhysicsNode _body;
			private Body _anchorBody;
			private Pulse.Vector2D _position;
			private Profile _profile;
			private Pulse.Vector2D _anchorPosition;

			/// <summary>
			/// A barrier sidestep X is stored here by OnCollide and applied at the start of the
			/// next Update, not inside the collision handler.
			/// </summary>
			private float _scheduledPosition;
			private bool _updatePosition;

			/// <summary>
			/// _x is the last touch X; _dx accumulates drag deltas until Update reads and clears
			/// it.
			/// </summary>
			private float _x;
			private float _dx;

			private float _speed;
			private float _totalSpeed;

			private Background _background;
			private Explosion _explosion;

			private BulletManager _bulletManager;
			private Weapon _weapon;
			private Weapon _leftWeapon;
			private Weapon _rightWeapon;
			private MachineGun _machineGun;

			/// <summary>
			/// _distanceStep is the distance before acceleration starts and also the unit that
			/// Update's t counts in; _increaseSpeed is the speed added per such unit.
			/// </summary>
			private float _distanceStep;
			private float _increaseSpeed;

			/// <summary>
			/// Its sign picks the drift direction: negative moves ahead of the anchor and positive
			/// moves back. Update keeps adding the step to it, so it never returns to zero on its
			/// own.
			/// </summary>
			private float _directionOffset;
			private Profile.VehicleParams _vehicleParams;
			private PlayerConfig _playerConfig;
			private float _startDistance;
			private ChallengeSystem _challengeSystem;
			private Physics _physics;
			/// <summary>
			/// Added on top of the capped base speed; the sum is then capped by speedLimit in
			/// Update.
			/// </summary>
			public float AdditionalSpeed { get; set; }
			private PlayerConfig.InitialCarParams _initalCarParams;
			private int _accelerationDistance;
			private ObstaclesManager _obstaclesManager;
			private RaceStats _raceStats;

			public float StartDistance
			{
				get { return _startDistance; }
			}

			public PlayerConfig.InitialCarParams InitalCarParams
			{
				get { return _initalCarParams; }
			}

			/// <summary>
			/// Fields must be assigned before CreateWeapons and CalculateInitialSpeedParams,
			/// because both read _profile, _playerConfig and the car params.
			/// </summary>
			public void Create(Node node, NodesFactory nodesFactory, Physics physics, GameConfig gameConfig, PlayerConfig playerConfig, Profile profile, Background background, BulletManager bulletManager, ObstaclesManager obstaclesManager, ChallengeSystem challengeSystem, RaceStats raceStats)
			{
				_obstaclesManager = obstaclesManager;
				_profile = profile;
				_initalCarParams = playerConfig.Cars[profile.SelectedVehicle];
				_vehicleParams = profile.VehiclesParams[profile.SelectedVehicle];
				_physics = physics;
				_node = node;
				_challengeSystem = challengeSystem;
				_bulletManager = bulletManager;
				_playerConfig = playerConfig;
				_background = background;
				_raceStats = raceStats;
				CreateWeapons();

				CalculateInitialSpeedParams();

				_body = new PhysicsNode();
				_body.Create(_node, physics, BodyType.Dynamic, false, this);

				// The anchor never sleeps, cannot rotate and uses bullet (continuous) collision.
				// Its sensor fixture matches the car's collision box, so it tracks position
				// without pushing anything.
				var anchorBodyDef = new BodyDef
				{
					type = BodyType.Dynamic,
					allowSleep = false,
					fixedRotation = true,
					bullet = true
				};
				_anchorBody = physics.CreateBody(anchorBodyDef);

                var anchorFixtureDef = new FixtureDef
                {
                    shape = physics.CreateBox(_body.CollisionSize),
                    density = 0,
                    friction = 0,
                    restitution = 0,
                    isSensor = true
                };


                _anchorBody.CreateFixture(anchorFixtureDef);
				_anchorBody.SetLinearDamping(0);
				_anchorBody.ResetMassData();
			}

			private void CalculateInitialSpeedParams()
			{
				// Worked example: Initial 100, Decrease 10, FromLevel 2, LevelStep 3, Level 8
				// gives distanceLevel (8-2)/3 = 2 and a step of 100 - 20 = 80, with a floor of 1.
				// The result is then scaled by the car multiplier and DistanceScale.
				var distanceLevel = (_profile.Level - _playerConfig.AccelerationDistance.FromLevel)/_playerConfig.AccelerationDistance.LevelStep;

				if (distanceLevel < 0)
				{
					distanceLevel = 0;
				}

				_distanceStep = _playerConfig.AccelerationDistance.Initial - _playerConfig.AccelerationDistance.Decrease*distanceLevel;
				if (_distanceStep < 1)
				{
					_distanceStep = 1;
				}
				_distanceStep *= _initalCarParams.AccelerationDistanceMultiplier;
                _distanceStep *= Physics.DistanceScale; // meter line

                var speedLevel = (_profile.Level - _playerConfig.Acceleration.FromLevel) / _playerConfig.Acceleration.LevelStep;
				if (speedLevel < 0)
				{
					speedLevel = 0;
                }

                // Grows with level, unlike the distance step, which shrinks with level; levels
                // below FromLevel were clamped to level 0 above.
                _increaseSpeed = _playerConfig.Acceleration.Initial + _playerConfig.Acceleration.Increase * speedLevel;
                _increaseSpeed *= _initalCarParams.AccelerationMultiplier;
				_increaseSpeed *= Physics.DistanceScale; // meter line
			}

		private void CreateWeapons()
		{
			// The main weapon is always created. Armor, the machine gun and the side guns are
			// created only when their upgrade level is above 0; with no armor, hit points are not
			// set here.
			var weaponArrayLength = _playerConfig.Weapon.Length;
			var hitPointsArrayLength = _playerConfig.HitPoints.Length;

			var weaponLevel = _vehicleParams.WeaponLevel;
			var initialWeaponLevel = _initalCarParams.WeaponInitialLevel;
			var weaponIndex = GetWeaponArrayIndex(weaponLevel, initialWeaponLevel, weaponArrayLength);

			_weapon = new Weapon();
			_weapon.Create(this, _node.FindById<Node>("placeholder_0"), _bulletManager, _vehicleParams.WeaponLevel, _playerConfig.Weapon[weaponIndex]);

            // armor
            if (_vehicleParams.ShieldLevel > 0)
			{
				var shieldLevel = _vehicleParams.ShieldLevel;
				var shieldInitialLevel = _initalCarParams.ShieldInitialLevel;
				var hitPointsIndex = GetWeaponArrayIndex(shieldLevel, shieldInitialLevel, hitPointsArrayLength);
				// Switches the node's visuals to the armor state named after the raw shield level,
				// for example "armor_2".
				_node.StateMachine.SendEvent(new ParamEvent<string>(string.Format("armor_{0}", shieldLevel)));
				_totalHits = _playerConfig.HitPoints[hitPointsIndex];
				_hitPoints = _totalHits;
			}

			// gun
			if (_vehicleParams.MachineGunLevel > 0)
			{
				var machineGunLevel = _vehicleParams.MachineGunLevel;
				var machineGunInitialLevel = _initalCarParams.MachineGunInitialLevel;
				var machineGunIndex = GetWeaponArrayIndex(machineGunLevel, machineGunInitialLevel, weaponArrayLength);
				var config = _playerConfig.Weapon[machineGunIndex];
				_node.StateMachine.SendEvent(new ParamEvent<string>("weapon"));
				_machineGun = new MachineGun(); ;
				_machineGun.Create(this, _node.FindById<Node>("weapon"), _bulletManager, _vehicleParams.MachineGunLevel, config, _obstaclesManager);
			}

			// left and right gun
			if (_vehicleParams.SideGunsLevel > 0)
			{
				var sideGunsLevel = _vehicleParams.SideGunsLevel;
				var sideGunsInitialLevel = _initalCarParams.SideGunsInitialLevel;
				var weaponAdditionIndex = GetWeaponArrayIndex(sideGunsLevel, sideGunsInitialLevel, weaponArrayLength);
				_leftWeapon = new Weapon();
				// Both side guns share one config index and differ only in their mount node.
				_leftWeapon.Create(this, _node.FindById<Node>("placeholder_1"), _bulletManager, _vehicleParams.SideGunsLevel, _playerConfig.Weapon[weaponAdditionIndex]);
				_rightWeapon = new Weapon();
				_rightWeapon.Create(this, _node.FindById<Node>("placeholder_2"), _bulletManager, _vehicleParams.SideGunsLevel, _playerConfig.Weapon[weaponAdditionIndex]);
			}
		}

		/// <summary>
		/// Converts the 1-based upgrade level and initial level to 0-based, sums them and clamps to
		/// the last index. Example: level 3 and initial 2 give 2 + 1 = 3, which an array of length
		/// 3 clamps to 2; a level of 0 adds nothing.
		/// </summary>
		private int GetWeaponArrayIndex(int level, int initialLevel, int arrayLength)
		{
			if (level > 0)
			{
				level--;
			}
			if (initialLevel > 0)
			{
				initialLevel--;
			}

			var weaponLevel = level + initialLevel;
			if (weaponLevel >= arrayLength)
			{
				weaponLevel = arrayLength - 1;
			}
			return weaponLevel;
		}

		public void AddHits(int hits)
		{
			// Positive or negative hits change hit points but keep them within 0 to _totalHits.
			_hitPoints = MathHelper.Clamp(_hitPoints + hits, 0, _totalHits);
		}

		public override void Update(GameTime time)
		{
			// The flag set by OnCollide or Kill is acted on here, so Explode subscribers run
			// during the update rather than inside the collision callback.
			if (_explode)
			{
				ExplodeVehicle();
				_explode = false;
			}
			
			if (_node != null)
			{
				if (_updatePosition)
				{
					_body.Position = new Vector2D(_scheduledPosition, _body.Position.Y);
					_updatePosition = false;
				}

				var dt = (float)time.ElapsedTime.TotalSeconds;

				// 1. Speed
				var distance = Distance;
				// t counts how many _distanceStep lengths the car is past the first one, and it is
				// not floored, so speed ramps smoothly. Example: step 1000, distance 3000 gives t
				// = 2, so speed = 2 × _increaseSpeed + base.
				var t = (distance - _distanceStep) / _distanceStep;
				if (distance > _distanceStep)
				{
					// The base speed is InitialSpeed plus InitialSpeedIncrease per whole
					// InitialSpeedLevelStep of profile level, converted by DistanceScale.
					_speed = t * _increaseSpeed + (_initalCarParams.InitialSpeed + _playerConfig.InitialSpeedIncrease * (int)(_profile.Level / _playerConfig.InitialSpeedLevelStep)) * Physics.DistanceScale;
                }
				else
				{
					_speed = (_initalCarParams.InitialSpeed + _playerConfig.InitialSpeedIncrease * (int)(_profile.Level / _playerConfig.InitialSpeedLevelStep)) * Physics.DistanceScale;
				}

				var currentCarMaxSpeed = _initalCarParams.MaxSpeed * Physics.DistanceScale;
				// A positive NitroMaxSpeed replaces the usual limit. Example: MaxSpeed 10,
				// AdditionalSpeed 3 and no nitro cap the base at 10 and the total at 13.
				var speedLimit = _initalCarParams.NitroMaxSpeed > 0 ? _initalCarParams.NitroMaxSpeed * Physics.DistanceScale : currentCarMaxSpeed + AdditionalSpeed;
				if (_speed > currentCarMaxSpeed)
				{
					_speed = currentCarMaxSpeed;
				}

				_totalSpeed = _speed + AdditionalSpeed;
				if (_totalSpeed > speedLimit)
				{
					_totalSpeed = speedLimit;
				}

				// dx
				float dx = _dx*0.01f;
				_dx = 0;

				//vehicle can't go out of screen
				if (_body.Position.X + _body.CollisionSize.X + dx > _background.Right)
				{
					dx = _background.Right - (_body.Position.X + _body.CollisionSize.X);
				}
				else if (_body.Position.X + dx < _background.Left)
				{
					dx = _background.Left - (_body.Position.X);
				}

				// A velocity of dx / dt covers exactly dx in this frame, and -_totalSpeed moves
				// forward. Both bodies get the same velocity so they advance together.
				_body.Body.SetLinearVelocity(new Microsoft.Xna.Framework.Vector2(dx / dt, -_totalSpeed));
				_anchorBody.SetLinearVelocity(new Microsoft.Xna.Framework.Vector2(dx / dt, -_totalSpeed));

				_body.TransformNode2Body();
				// Saves the anchor's Y, then snaps its X to the car so only the forward offset can
				// differ.
				_anchorPosition = new Vector2D(_anchorBody.Position.X, _anchorBody.Position.Y);
				_anchorBody.Position = new Microsoft.Xna.Framework.Vector2(_body.Body.Position.X, _anchorPosition.Y);

				// Each frame the car moves one tap step toward the sign of _directionOffset. It is
				// then clamped between the anchor's Y (never behind it) and
				// PlayerVehicleOnTapDistance × 0.01 ahead of it.
				var dy = 0f;
				if (Math.Abs(_directionOffset) > 0f)
				{
					dy = _directionOffset < 0 ? -_playerConfig.PlayerVehicleOnTapStep : _playerConfig.PlayerVehicleOnTapStep;
				}

				_body.Position = new Vector2D(_body.Position.X, _body.Position.Y + dy * 0.01f);
				if (_body.Position.Y > _anchorPosition.Y)
				{
					_body.Position = new Vector2D(_body.Position.X, _anchorPosition.Y);
				}
				if (_body.Position.Y < _anchorPosition.Y - _playerConfig.PlayerVehicleOnTapDistance * 0.01f)
				{
					_body.Position = new Vector2D(_body.Position.X, _anchorPosition.Y - _playerConfig.PlayerVehicleOnTapDistance * 0.01f);
				}

				_position = _body.Position;

				_directionOffset += dy;

				// The side guns and machine gun are null when the car does not have them.
				_node.Update(time);
				_weapon.Update(time);
				if (_leftWeapon != null)
				{
					_leftWeapon.Update(time);
				}
				if (_rightWeapon != null)
				{
					_rightWeapon.Update(time);
				}
				if (_machineGun != null)
				{
					_machineGun.Update(time);
				}
			}
			// Boosters and the explosion still update after Destroy has cleared the node.
			ProcessBoosters(time);
			if (_explosion != null)
			{
				_explosion.Update(time);
			}

			base.Update(time);
		}

		/// <summary>
		/// Removal swaps the last booster into the freed slot without advancing the index, so the
		/// swapped-in booster is still updated this pass. Booster types ordered after Nitro, except
		/// StartX2, count as gas-station boosters; the flag is set before Update, so a booster
		/// finishing this frame still counts.
		/// </summary>
		private void ProcessBoosters(GameTime time)
		{
			var anyGasStationBooster = false;
			for (var index = 0; index < _boosters.Count;)
			{
				var booster = _boosters[index];
				if (booster.BoosterType > Booster.Type.Nitro && booster.BoosterType != Booster.Type.StartX2)
				{
					anyGasStationBooster = true;
				}

				booster.Update(time);
				if (booster.IsFinished)
				{
					booster.Destroy();
					_challengeSystem.BoosterEnded(booster.BoosterType);
					_boosters[index] = _boosters[_boosters.Count - 1];
					_boosters.RemoveAt(_boosters.Count - 1);
				}
				else
				{
					index++;
				}
			}
			_raceStats.AnyGasStationBooster = anyGasStationBooster;
		}

		public void Draw(GameTime time, Batcher batcher)
		{
			// Boosters are drawn before the car node.
			foreach (var booster in _boosters)
			{
				booster.Draw(time, batcher);
			}

			if (_node != null)
			{
				_node.Draw(time, batcher);
			}
		}

		public void HandleInput(AbstractTouchEvent touch)
		{
			// Touching down records X, starts all guns and moves the car ahead of the anchor. When
			// shooting is disabled by the debug flag, neither firing nor the forward drift
			// happens.
			if (touch is TouchEvent)
			{
				var touchEvent = (TouchEvent)touch;
				_x = touchEvent.Touch.Location.X;
				if (!DebugParams.Instance.DisableShooting)
				{
					_weapon.StartFire();
					if (_leftWeapon != null)
					{
						_leftWeapon.StartFire();
					}
					if (_rightWeapon != null)
					{
						_rightWeapon.StartFire();
					}
					if (_machineGun != null)
					{
						_machineGun.StartFire();
					}
					_directionOffset = -_playerConfig.PlayerVehicleOnTapStep;
				}
			}
			else if (touch is MoveEvent)
			{
				var moveEvent = (MoveEvent)touch;
				// Sideways drag is amplified by 1.5 and kept until the next Update consumes it.
				// Moves arriving between updates add up, so no delta is lost.
				_dx += (moveEvent.MoveTouch.Location.X - _x)*1.5f;
				_x = moveEvent.MoveTouch.Location.X;
			}
			else if (touch is UpEvent || touch is CancelTouchEvent)
			{
				// Lifting or cancelling stops all guns and turns the drift back toward the anchor.
				_weapon.StopFire();
				if (_leftWeapon != null)
				{
					_leftWeapon.StopFire();
				}
				if (_rightWeapon != null)
				{
					_rightWeapon.StopFire();
				}
				if (_machineGun != null)
				{
					_machineGun.StopFire();
				}
				_directionOffset = _playerConfig.PlayerVehicleOnTapStep;
			}
		}

		/// <summary>
		/// Each part is nulled after it is destroyed, so a second call skips it.
		/// </summary>
		public void Destroy()
		{
			DestroyBoosters();
			DestroyBody();
		}

		private void DestroyBody()
		{
			if (_body != null)
			{
				_body.Destroy();
				_body = null;
			}

			if (_anchorBody != null)
			{
				// The anchor body belongs to the physics world, so it is destroyed through
				// _physics rather than through a node.
				_physics.DestroyBody(_anchorBody);
				_anchorBody = null;
			}

			if (_node != null)
			{
				_node.Dispose();
				_node = null;
			}
		}

		public bool HasBooster(Booster.Type type)
		{
			return FindBooster(type) != null;
		}

		/// <summary>
		/// Returns the first booster of that type or null.
		/// </summary>
		public Booster FindBooster(Booster.Type type)
		{
			for (var index = 0; index < _boosters.Count; index++)
			{
				var booster = _boosters[index];
				if (booster.BoosterType == type)
				{
					return booster;
				}
			}
			return null;
		}

		public List<Booster> FindBooster(List<Booster.Type> types)
		{
			return _boosters.FindAll(b => types.Contains(b.BoosterType));
		}

		/// <summary>
		/// Before applying, removes the first active booster of each type in ReplaceList, then adds
		/// this booster and reports that it started.
		/// </summary>
		public void ApplyBooster(Booster booster)
		{
			if (booster.ReplaceList != null)
			{
				foreach (var b in booster.ReplaceList)
				{
					var found = FindBooster(b);
					if (found != null)
					{
						DestroyBooster(found);
					}
				}
			}
			booster.Apply(this);
			_boosters.Add(booster);
			_challengeSystem.BoosterStarted(booster.BoosterType);
		}

		private void DestroyBoosters(bool respawn=false)
		{
			List<Booster> respawnBoosters;
			if (respawn)
			{
				// On respawn only boosters marked Respawn are removed. Both branches iterate a
				// copy, because DestroyBooster changes _boosters.
				respawnBoosters = _boosters.Where(booster => booster.Respawn).ToList();
			}
			else
			{
				respawnBoosters = _boosters.ToList();
			}
			foreach (var booster in respawnBoosters)
			{
				DestroyBooster(booster);
			}
		}

		private void DestroyBooster(Booster booster)
		{
			// Unlike ProcessBoosters, this keeps the order of the remaining boosters.
			_boosters.Remove(booster);
			booster.Destroy();
			_challengeSystem.BoosterEnded(booster.BoosterType);
		}

		private void ExplodeVehicle()
		{
			_explodeHandler();
        }

        public void OnCollide(ICollidable other, Vector2D normal)
        {
            // hp is the value before this collision; the drop is reported as damage below.
            int hp = _hitPoints;
            var who = Mission.Who.Enemy;

            // any boosters (nitro) invincibility
            if (HasBooster(Booster.Type.Nitro) || HasBooster(Booster.Type.SuperNitro))
            {
                return;
            }

            var shapeVehicleCollider = other as EnemyVehicle;
            if (shapeVehicleCollider != null)
            {
                HandleCollide(shapeVehicleCollider, normal);

                // A normal mostly along -Y counts as a bump into the enemy. A mostly sideways
                // normal counts as a side swipe, at most once per enemy.
                if (normal.Y < -0.9f)
                {
                    _challengeSystem.BumpsEnemy();
                    _bumpsEnemy();
                }
                else if (Math.Abs(normal.X) > 0.9f && !shapeVehicleCollider.ItWasSideSwipe)
                {
                    shapeVehicleCollider.SideSwipe();
                    _challengeSystem.SideSwipeEnemy();
                }
            }
            else if (other is Barrier)
            {
                var barrier = (Barrier)other;
                // The overlap width is divided by the car's width. Example: car width 1 at X 4.2
                // against a barrier of width 2 at X 5 gives overlap 5.2 - 5 = 0.2, which is at
                // most 0.33, so the car is moved to 5 - 1 - 0.03 = 3.96 and loses 1 hit. With 0.8
                // overlap the car dies.
                if (normal.Y < -0.9f)
                {
                    var barrierSize = barrier.CollisionSize.X;
                    var bodySize = _body.CollisionSize.X;
                    var objectPosition = barrier.Position.X;
                    var den = Math.Max(objectPosition, _position.X);
                    var pts = Math.Min(_position.X + bodySize, objectPosition + barrierSize);
                    var inter = pts - den;
                    var halfInter = inter / bodySize;
                    if (halfInter <= 0.33f)
                    {
                        if (_position.X < objectPosition)
                        {
                            _scheduledPosition = objectPosition - bodySize - 0.03f;
                        }
                        else
                        {
                            _scheduledPosition = objectPosition + barrierSize + 0.03f;
                        }
                        _updatePosition = true;
                        _hitPoints--;
                    }
                    else
                    {
                        _hitPoints = 0;
                    }
                }
                else
                {
                    // A glancing barrier hit always costs one hit point, but only the first swipe
                    // of a barrier is reported.
                    if (!barrier.ItWasSideSwipe)
                    {
                        barrier.SideSwipe();
                        _challengeSystem.SideSwipeObstacle();
                    }
                    _hitPoints--;
                }
                // Only barrier kills are attributed to Obstacle; bullet kills keep the default
                // Enemy.
                if (_hitPoints <= 0)
                {
                    who = Mission.Who.Obstacle;
                }
            }
            else if(other is EnemyBullet)
            {
                var bullet = (EnemyBullet)other;
                _hitPoints -= bullet.Damage;
                bullet.Hit();
            }
            else if (other is Missile)
            {
                who = Mission.Who.Rocket;
                _hitPoints = 0;
            }

            // God mode restores full hit points before the damage check, so no damage is reported.
            if (DebugParams.Instance.GodMode)
            {
                _hitPoints = _totalHits;
            }

            if (_hitPoints < hp)
            {
                var delta = hp - _hitPoints;
                _challengeSystem.DamageTaken(delta);
                _damageTaken(delta);
            }

            // The explosion itself is deferred to the next Update through the flag.
            if (_hitPoints <= 0)
            {
                _challengeSystem.KilledBy(who);
                _explode = true;
            }
        }
        

		public void Kill()
		{
			// Unlike OnCollide, this reports no killer and no damage.
			_hitPoints = 0;
			_explode = true;
		}

		public void ReSpawn()
		{
			// Restores full hit points and drops only boosters marked Respawn; the rest keep
			// running.
			_hitPoints = _totalHits;
			DestroyBoosters(true);
		}

		public void ResetStartDistance()
		{
			// Distance measures from this point on.
			_startDistance = DitanceInternal;
		}

		public void EnableFire(bool enable)
		{
			// Nested enables and disables are counted, so the fire visuals hide only when every
			// enable has been matched by a disable.
			if (enable)
			{
				if (_firedBoosterCounter == 0)
				{
					_node.StateMachine.SendEvent(new ParamEvent<string>("fireShow"));
					_enableFire(true);
				}
				_firedBoosterCounter++;
			}
			else
			{
				_firedBoosterCounter--;
				if (_firedBoosterCounter == 0)
				{
					_node.StateMachine.SendEvent(new ParamEvent<string>("fireHide"));
					_enableFire(false);
				}
			}
		}
	}
}
