/*
 * Runs the player's car during a race. Create reads the selected car's config and the profile's
 * upgrades to build its weapons, hit points and speed curve, then makes a physics body and a
 * sensor-only anchor body. HandleInput only records touches, and Update consumes them. Each Update
 * derives forward speed from the distance travelled, turns collected drag input into a horizontal
 * velocity kept inside the background, and moves the car ahead of or back toward the anchor
 * depending on whether a finger is down. OnCollide subtracts hit points under rules that differ
 * for armored cars, and the Explode event is deferred to the next Update. Active boosters are kept
 * in a list that is updated, drawn and pruned each frame, and Create must run before any other
 * member is used.
 */
using Pulse.Graphics.Batching;
using Pulse.Events;
using Pulse;
using BelviRen.Play.PhysicsSystem;
using BelviRen.Play.Obstacles;

using BelviRen.Common;
using BelviRen.Common.Portable.Play.PhysicsSystem;
using Pulse.Scene;
using BelviRen.Play.Boosters;
using System.Linq;
using BelviRen.Utils;
using BelviRen.Play.Configs;
using BelviRen.Challenge;
using static BelviRen.Challenge.Mission;
using System;
using System.Collections.Generic;
using Vector2 = Microsoft.Xna.Framework.Vector2;

namespace BelviRen.Play
{
    public class PlayerVehicle : Vehicle, ICollidable, IMeasurable
    {
        /// <summary>
        /// Raised with the number of hit points lost in one collision; the empty default handler
        /// lets it be invoked with no subscribers.
        /// </summary>
        public event Action<int> DamageTaken = (a) => { };
        /// <summary>
        /// Raised with true when the first fire effect starts and false when the last one ends,
        /// driven by EnableFire's counter.
        /// </summary>
        public event Action<bool> FireEnabled = (a) => { };
        /// <summary>
        /// Raised from Update one frame after OnCollide or Kill sets the pending-explosion flag.
        /// </summary>
        public event Action Explode;
        /// <summary>
        /// Raised when an enemy collision's normal has a Y below -0.9.
        /// </summary>
        public event Action BumpsEnemy;

        /// <summary>
        /// Lets an armored car take its first obstacle or missile hit for free. Barriers and
        /// missiles share it, and nothing sets it back to true, not even ReSpawn.
        /// </summary>
        bool _isFirstObstacleCollision = true;
        /// <summary>
        /// Holds the active boosters in no fixed order, because ProcessBoosters removes a finished
        /// one by moving the last entry into its slot.
        /// </summary>
        readonly List<Booster> _boosters = new List<Booster>();
        /// <summary>
        /// Counts how many callers currently have the fire effect enabled; see EnableFire.
        /// </summary>
        int _firedBoosterCounter;

        /// <summary>
        /// Distance travelled since the last ResetStartDistance. Update feeds it into the speed
        /// ramp, so a reset restarts acceleration from the base speed.
        /// </summary>
        public float Distance
        {
            get
            {
                return DitanceInternal - _startDistance;
            }
        }

        /// <summary>
        /// Forward progress is along negative Y, because Update drives the car with a Y velocity of
        /// -_totalSpeed. Dividing by DistanceScale converts physics units to distance: Y = -50 with
        /// a scale of 0.1 gives 500.
        /// </summary>
        private float DitanceInternal
        {
            get
            {
                return -Position.Y / Physics.DistanceScale;
            }
        }

        Node _node;
        PhysicsNode _body;
        Box2D.XNA.Body _anchorBody;

        Profile _profile;

        /// <summary>
        /// X position to snap to at the start of the next Update, set when a glancing barrier hit
        /// pushes an unarmored car aside. It is only used while _updatePosition is true.
        /// </summary>
        float _scheduledPosition = 0f;
        bool _updatePosition = false;
        float _x; // X savings
        float _dx; // Horizontal displacement

        float _speed; // The speed of own machine
        float _totalSpeed; // The speed

        Background _background;

        Vector2D _position;


        public Node Node
        {
            get { return _node; }
        }

        /// <summary>
        /// Returns an index into HitPoints built from the shield upgrade and the car's initial
        /// shield level, not the upgrade level itself.
        /// </summary>
        public override int ShieldLevel
        {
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

        /// <summary>
        /// Position of the sensor-only anchor body, which moves at the car's velocity and marks the
        /// rearmost Y the car may sit at. The setter adds the body's collision offset; the getter
        /// returns the anchor body's position as it is.
        /// </summary>
        public Vector2D AnchorPosition
        {
            get { return new Vector2D(_anchorBody.Position.X, _anchorBody.Position.Y); }
            set { _anchorBody.Position = new Vector2(value.X, value.Y) + _body.CollisionOffset.ToBox2DVector(); }
        }

        /// <summary>
        /// Moves the cached position, the main body and the anchor together, so the car starts
        /// level with its anchor.
        /// </summary>
        public override Vector2D Position
        {
            get { return _position; }
            set
            {
                _position = value;
                _body.Position = value;
                AnchorPosition = value;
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
            get { return _hits > 0; }
        }

        public Box2D.XNA.Body Body
        {
            get { return _body.Body; }
        }

        BulletManager _bulletManager;
        Weapon _weapon;
        Weapon _leftWeapon;
        Weapon _rightWeapon;
        MachineGun _machineGun;

        public Weapon Weapon
        {
            get { return _weapon; }
        }

        /// <summary>
        /// _distanceStep and _increaseSpeed are fixed once by CalculateInitialSpeedParams. They
        /// hold the distance before acceleration begins and the extra speed added per further step
        /// of that distance.
        /// </summary>
        float _distanceStep;
        float _increaseSpeed;
        /// <summary>
        /// Set to minus the tap step on touch and plus it on release. Update keeps adding a step of
        /// the same sign, so it never returns to zero and only its sign matters.
        /// </summary>
        float _directionOffset;
        Common.Profile.VehicleParams _vehicleParams;
        PlayerConfig _playerConfig;
        /// <summary>
        /// Value of DitanceInternal when ResetStartDistance last ran; it is zero until then.
        /// </summary>
        float _startDistance;

        ChallengeSystem _challengeSystem;
        Physics _physics;
        /// <summary>
        /// Added on top of the ramped speed. It can lift TotalSpeed above MaxSpeed, up to the nitro
        /// cap.
        /// </summary>
        public float AdditionalSpeed { get; set; }

        public float StartDistance
        {
            get
            {
                return _startDistance;
            }
        }

        public PlayerConfig.InitialCarParams InitalCarParams
        {
            get
            {
                return _initalCarParams;
            }
        }

        PlayerConfig.InitialCarParams _initalCarParams;

        ObstaclesManager _obstaclesManager;

        RaceStats _raceStats;

        /// <summary>
        /// True when the selected car has ObstacleHitPoints configured. Such a car destroys the
        /// barriers and missiles it hits and loses a set number of hit points instead of dying
        /// outright.
        /// </summary>
        public bool IsNotKilledByObstacles
        {
            get;
            private set;
        }

        /// <summary>
        /// Must be called once before Update, Draw or input handling. The car config and upgrade
        /// levels are picked by the profile's selected vehicle. Weapons and speed params are built
        /// before the physics bodies, since they need only the node and the configs.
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

            IsNotKilledByObstacles = _initalCarParams.ObstacleHitPoints != null;

            CreateWeapons();
            CalculateInitialSpeedParams();

            // The main body carries the car's collision shape and is created for the node.
            _body = new PhysicsNode();
            _body.Create(_node, physics, Box2D.XNA.BodyType.Dynamic, false, this);

            // The anchor is a second dynamic body with the same box, added as a zero-density
            // sensor so it overlaps things without pushing them. Bullet mode and disabled sleeping
            // keep it simulated every step while Update gives it the car's velocity.
            var bodyDef = new Box2D.XNA.BodyDef()
            {
                type = Box2D.XNA.BodyType.Dynamic,
                allowSleep = false,
                fixedRotation = true,
                bullet = true
            };

            _anchorBody = physics.CreateBody(bodyDef);

            var anchorBoxShape = new Box2D.XNA.FixtureDef()
            {
                shape = physics.CreateBox(_body.CollisionSize),
                density = 0,
                friction = 0,
                restitution = 0,
                isSensor = true
            };

            _anchorBody.CreateFixture(anchorBoxShape);
            _anchorBody.SetLinearDamping(0);
            // Mass is recomputed after adding the zero-density fixture.
            _anchorBody.ResetMassData();
        }

        /// <summary>
        /// Both parameters scale by level bands: band = (profile level - FromLevel) / LevelStep,
        /// using integer division and floored at 0. With profile level 12, FromLevel 2 and
        /// LevelStep 5 the band is 2. The ramp distance is then Initial - 2 * Decrease and the
        /// speed step Initial + 2 * Increase.
        /// </summary>
        private void CalculateInitialSpeedParams()
        {
            int level = (_profile.Level - _playerConfig.AccelerationDistance.FromLevel) / _playerConfig.AccelerationDistance.LevelStep;
            if (level < 0)
            {
                level = 0;
            }

            _distanceStep = (_playerConfig.AccelerationDistance.Initial - _playerConfig.AccelerationDistance.Decrease * level);
            // The distance is kept at 1 or more before the car multiplier and scale are applied,
            // so high levels cannot make it zero or negative; Update divides by it.
            if (_distanceStep < 1)
            {
                _distanceStep = 1;
            }

            _distanceStep *= _initalCarParams.AccelerationDistanceMultiplier;

            _distanceStep *= Physics.DistanceScale;

            level = (_profile.Level - _playerConfig.Acceleration.FromLevel) / _playerConfig.Acceleration.LevelStep;
            if (level < 0)
            {
                level = 0;
            }
            _increaseSpeed = _playerConfig.Acceleration.Initial + _playerConfig.Acceleration.Increase * level;

            _increaseSpeed *= _initalCarParams.AccelerationMultiplier;
            _increaseSpeed *= Physics.DistanceScale;
        }

        /// <summary>
        /// The main weapon is always created; the shield, machine gun and side guns only when their
        /// upgrade level is above zero. Each picks its config row with GetWeaponArrayIndex. The
        /// shield and machine gun also send a state machine event to the node.
        /// </summary>
        private void CreateWeapons()
        {
            var weaponArrayLength = _playerConfig.Weapon.Length;
            var hitPointsArrayLength = _playerConfig.HitPoints.Length;

            var weaponLevel = _vehicleParams.WeaponLevel;
            var weaponInitialLevel = _initalCarParams.WeaponInitialLevel;
            var resultWeaponLevel = GetWeaponArrayIndex(weaponLevel, weaponInitialLevel, weaponArrayLength);

            // основное оружие
            _weapon = new Weapon();
            // The weapon gets the raw upgrade level and, separately, the config row chosen from
            // the upgrade and initial levels.
            _weapon.Create(this, _node.FindById<Node>("placeholder_0"), _bulletManager, _vehicleParams.WeaponLevel, _playerConfig.Weapon[resultWeaponLevel]);

            if (_vehicleParams.ShieldLevel > 0)
            { // Щит

                var shieldLevel = _vehicleParams.ShieldLevel;
                var shieldInitialLevel = _initalCarParams.ShieldInitialLevel;
                var resultHitPoints = GetWeaponArrayIndex(shieldLevel, shieldInitialLevel, hitPointsArrayLength);

                // The armor event name uses the raw upgrade level, while hit points come from the
                // combined index.
                _node.StateMachine.SendEvent(new ParamEvent<string>("armor_" + shieldLevel));
                // Full hit points are set here only when a shield is fitted.
                _totalHits = _playerConfig.HitPoints[resultHitPoints];
                _hits = _totalHits;
            }

            if (_vehicleParams.MachineGunLevel > 0)
            { // Пулемет

                var machineGunLevel = _vehicleParams.MachineGunLevel;
                var machineGunInitialLevel = _initalCarParams.MachineGunInitialLevel;
                var resultMachineGunLevel = GetWeaponArrayIndex(machineGunLevel, machineGunInitialLevel, weaponArrayLength);

                var machineGunParams = _playerConfig.Weapon[resultMachineGunLevel];

                _node.StateMachine.SendEvent(new ParamEvent<string>("weapon"));
                _machineGun = new MachineGun();
                // The machine gun reads its config from the same Weapon array as the main gun and
                // also receives the obstacles manager.
                _machineGun.Create(this, _node.FindById<Node>("weapon"), _bulletManager, _vehicleParams.MachineGunLevel, machineGunParams, _obstaclesManager);
            }

            if (_vehicleParams.SideGunsLevel > 0)
            { // Доп пушки

                var sideGunLevel = _vehicleParams.SideGunsLevel;
                var sideGunInitialLevel = _initalCarParams.SideGunsInitialLevel;
                var resultSideGunLevel = GetWeaponArrayIndex(sideGunLevel, sideGunInitialLevel, weaponArrayLength);

                // Both side guns share one config row and are mounted on the second and third
                // placeholders.
                _leftWeapon = new Weapon();
                _leftWeapon.Create(this, _node.FindById<Node>("placeholder_1"), _bulletManager, _vehicleParams.SideGunsLevel, _playerConfig.Weapon[resultSideGunLevel]);

                _rightWeapon = new Weapon();
                _rightWeapon.Create(this, _node.FindById<Node>("placeholder_2"), _bulletManager, _vehicleParams.SideGunsLevel, _playerConfig.Weapon[resultSideGunLevel]);
            }
        }

        /// <summary>
        /// Both levels are treated as 1-based, with 0 left as 0, then summed and capped at the last
        /// array index. Upgrade 3 with initial level 2 gives 2 + 1 = 3; with an array of length 3
        /// that is capped to 2.
        /// </summary>
        int GetWeaponArrayIndex(int level, int initialLevel, int arrayLength)
        {
            if (level > 0)
            {
                level--;
            }

            if (initialLevel > 0)
            {
                initialLevel--;
            }

            var resultLevel = level + initialLevel;

            if (resultLevel >= arrayLength)
            {
                resultLevel = arrayLength - 1;
            }

            return resultLevel;
        }

        public void AddHits(int hits)
        {
            // Clamped between 0 and the total, so healing cannot exceed full hit points and a
            // negative amount cannot go below zero.
            _hits = MathHelper.Clamp(_hits + hits, 0, _totalHits);
        }

        public override void Update(GameTime time)
        {
            // An explosion requested by OnCollide or Kill is raised here rather than inside those
            // calls, and the flag is cleared so it fires once.
            if (_explode)
            {
                ExplodeVehicle();
                _explode = false;
            }

            if (_node != null)
            { // Обновление текущего положения

                // A sideways push scheduled by a glancing barrier hit is applied before this
                // frame's movement.
                if (_updatePosition)
                {
                    _body.Position = new Vector2D(_scheduledPosition, _body.Position.Y);
                    _updatePosition = false;
                }

                float elapsedTime = (float)time.ElapsedTime.TotalSeconds;

                float distance = Distance;
                // Counts how many ramp distances the car has gone past the first one. It is only
                // used once the distance exceeds _distanceStep, so it is positive there.
                float psersentageDistination = (distance - _distanceStep) / _distanceStep;

                // Below the ramp distance the car runs at its base speed: the car's initial speed
                // plus a bonus for every InitialSpeedLevelStep profile levels. Past it the speed
                // grows linearly; at three times the ramp distance the fraction is 2, adding 2 *
                // _increaseSpeed.
                if (distance > _distanceStep)
                {
                    _speed = psersentageDistination * _increaseSpeed + (_initalCarParams.InitialSpeed + _playerConfig.InitialSpeedIncrease * (int)(_profile.Level / _playerConfig.InitialSpeedLevelStep)) * Physics.DistanceScale;
                }
                else
                {
                    _speed = (_initalCarParams.InitialSpeed + _playerConfig.InitialSpeedIncrease * (int)(_profile.Level / _playerConfig.InitialSpeedLevelStep)) * Physics.DistanceScale;
                }

                var carMaxSpeed = _initalCarParams.MaxSpeed * Physics.DistanceScale;
                // When the car has no nitro cap, the cap becomes MaxSpeed plus AdditionalSpeed.
                // The clamped speed plus AdditionalSpeed can never exceed that, so only a positive
                // NitroMaxSpeed limits boosted speed.
                var carMaxNitroSpeed = _initalCarParams.NitroMaxSpeed > 0 ? _initalCarParams.NitroMaxSpeed * Physics.DistanceScale : carMaxSpeed + AdditionalSpeed;

                // пределы средней скорости
                if (_speed > carMaxSpeed)
                {
                    _speed = carMaxSpeed;
                }

                _totalSpeed = _speed + AdditionalSpeed;

                // пределы фактической скорости
                if (_totalSpeed > carMaxNitroSpeed)
                {
                    _totalSpeed = carMaxNitroSpeed;
                }

                // Drag input collected since the last frame is scaled to physics units and
                // cleared, so each move is applied once.
                float bufXD = _dx * 0.01f;
                _dx = 0;

                // The step is shortened so the body's right edge stops at the background's right
                // side, or its left edge at the left side. With Right 10, X 8.5, width 1 and a
                // step of 1, the step becomes 0.5.
                if (_body.Position.X + _body.CollisionSize.X + bufXD > _background.Right)
                {
                    bufXD = _background.Right - (_body.Position.X + _body.CollisionSize.X);
                } else if (_body.Position.X + bufXD < _background.Left)
                {
                    bufXD = _background.Left - (_body.Position.X);
                }

                // Dividing by the frame time turns the displacement into a velocity. Both bodies
                // get the same velocity so the anchor keeps pace with the car.
                _body.Body.SetLinearVelocity(new Vector2(bufXD / elapsedTime, -_totalSpeed));
                _anchorBody.SetLinearVelocity(new Vector2(bufXD / elapsedTime, -_totalSpeed));

                _body.TransformNode2Body();

                // The anchor follows the car sideways but keeps its own Y, so it stays the
                // reference line for the tap offset.
                _anchorBody.Position = new Vector2(_body.Body.Position.X, AnchorPosition.Y);


                // While a finger is down the car creeps forward, toward negative Y, by the tap
                // step each frame, and after release it creeps back. It stays between the anchor
                // and PlayerVehicleOnTapDistance ahead of it, with both config values scaled by
                // 0.01.
                float directionOffsetValue = 0;

                if (Math.Abs(_directionOffset) > 0)
                {
                    directionOffsetValue = _directionOffset < 0 ? -_playerConfig.PlayerVehicleOnTapStep : _playerConfig.PlayerVehicleOnTapStep;
                }

                _body.RawPosition = new Vector2D(_body.Position.X, _body.Position.Y + directionOffsetValue * 0.01f);

                // A larger Y is behind the anchor, so this stops the car from falling back past
                // it.
                if (_body.RawPosition.Y > AnchorPosition.Y)
                {
                    _body.RawPosition = new Vector2D(_body.Position.X, AnchorPosition.Y);
                }

                // With a tap distance of 50, the car can be at most 0.5 ahead of the anchor.
                if (_body.RawPosition.Y < AnchorPosition.Y - _playerConfig.PlayerVehicleOnTapDistance * 0.01f)
                {
                    _body.RawPosition = new Vector2D(_body.Position.X, AnchorPosition.Y - _playerConfig.PlayerVehicleOnTapDistance * 0.01f);
                }

                // Caches the final position for Position and for the overlap maths in OnCollide.
                _position = _body.Position;

                _directionOffset += directionOffsetValue;

                _node.Update(time);

                // The main weapon always exists; the others only if CreateWeapons fitted them.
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

            // Boosters are processed even when the node is null.
            ProcessBoosters(time);

            base.Update(time);
        }

        /// <summary>
        /// Boosters are updated in place. A finished one is destroyed, reported to the challenge
        /// system and replaced by the last entry; i is not advanced, so the moved booster is still
        /// processed in the same pass.
        /// </summary>
        void ProcessBoosters(GameTime time)
        {
            // The gas station flag is recomputed from scratch each frame. It includes a booster
            // that finishes during this frame, since the type is checked before Update.
            bool anyGasStationBooster = false;

            int i = 0;
            while (i < _boosters.Count)
            {
                var booster = _boosters[i];

                // Types ordered after X2, except StartX2, count as gas station boosters.
                // This depends on the declaration order of Booster.Type.
                if ((int)booster.BoosterType > (int)Booster.Type.X2 && booster.BoosterType != Booster.Type.StartX2)
                {
                    anyGasStationBooster = true;
                }

                booster.Update(time);

                if (booster.IsFinished)
                {
                    booster.Destroy();
                    _challengeSystem.BoosterEnded(booster.BoosterType);
                    _boosters[i] = _boosters[_boosters.Count - 1];
                    _boosters.RemoveAt(_boosters.Count - 1);
                }
                else
                {
                    i++;
                }
            }

            _raceStats.AnyGasStationBooster = anyGasStationBooster;
        }

        /// <summary>
        /// Boosters are drawn before the car's node.
        /// </summary>
        public void Draw(GameTime time, Batcher batcher)
        {
            foreach (var booster in _boosters)
            {
                booster.Draw(time, batcher);
            }

            if (_node != null)
            {
                _node.Draw(time, batcher);
            }
        }

        /// <summary>
        /// Only records input; movement and the forward creep are applied in the next Update.
        /// </summary>
        public void HandleInput(AbstractTouchEvent touch)
        {
            var ev = touch as TouchEvent;
            if (ev != null)
            { // Сенсор
                _x = ev.Touch.Location.X;

                // With shooting disabled for debugging, a touch also does not start the forward
                // creep, though its X is still recorded for drag deltas.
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
            { // Перемещение
                var me = (MoveEvent)touch;
                // The drag is scaled by 1.5 and added up until Update uses it; _x is moved on so
                // each move gives only the new delta.
                _dx += (me.MoveTouch.Location.X - _x) * 1.5f;
                _x = me.MoveTouch.Location.X;
            }
            else if (touch is UpEvent || touch is CancelTouchEvent)
            {
               // Lifting or cancelling stops all guns and makes the car creep back toward the
               // anchor; this branch does not check the debug shooting flag.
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
        /// Boosters are destroyed first so each one reports its end to the challenge system; then
        /// the bodies and node are released.
        /// </summary>
        public void Destroy()
        {
            DestroyBoosters();
            DestroyBody();
        }

        void DestroyBody()
        {
            // Each part is nulled after release, so a second call skips whatever is already gone.
            if (_body != null)
            {
                _body.Destroy();
                _body = null;
            }

            if (_anchorBody != null)
            {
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

        public Booster FindBooster(Booster.Type type)
        {
            // Returns the first active booster of the type, or null.
            for (int i = 0; i < _boosters.Count; i++)
            {
                var booster = _boosters[i];
                if (booster.BoosterType == type)
                {
                    return booster;
                }
            }

            return null;
        }

        public bool HasBlockingBooster(Booster.Type boosterType)
        {
            // A booster type is blocked while its super version is active, and Nitro is also
            // blocked by another Nitro already running.
            if (boosterType == Booster.Type.Nitro)
            {
                return HasBooster(Booster.Type.Nitro) || HasBooster(boosterType.GetSuperBooster());
            }
            else
            {
                return HasBooster(boosterType.GetSuperBooster());
            }
        }

        public List<Booster> FindBooster(List<Booster.Type> types)
        {
            // Returns every active booster whose type is in the list, not just the first.
            return _boosters.FindAll((Booster b) => types.Contains(b.BoosterType));
        }

        public void ApplyBooster(Booster booster)
        {
            // A simple booster is ignored while its super version runs. Otherwise each type in the
            // new booster's replace list loses one active instance, the first found, before the
            // new booster is applied, added and reported. Types not in that list may stack.
            if (booster.BoosterType.IsSimpleBooster() && this.HasBooster(booster.BoosterType.GetSuperBooster()))
            {
                return;
            }

            var replaceList = booster.ReplaceList;
            if (replaceList != null)
            {
                foreach (var type in replaceList)
                {
                    var old = FindBooster(type);
                    if (old != null)
                    {
                        DestroyBooster(old);
                    }
                }
            }

            booster.Apply(this);
            _boosters.Add(booster);
            _challengeSystem.BoosterStarted(booster.BoosterType);
        }

        void DestroyBoosters(bool respawn = false)
        {
            // The booster list is copied first because DestroyBooster removes from _boosters while
            // the loop runs. With respawn true, only boosters flagged Respawn are removed.
            List<Booster> list;
            if (respawn)
            {
                list = _boosters.Where((booster) => booster.Respawn).ToList();
            }
            else
            {
                list = _boosters.ToList();
            }

            foreach (var booster in list)
            {
                DestroyBooster(booster);
            }
        }

        void DestroyBooster(Booster booster)
        {
            _boosters.Remove(booster);
            booster.Destroy();
            _challengeSystem.BoosterEnded(booster.BoosterType);
        }

        private void ExplodeVehicle()
        {
            Explode();
        }
        public void OnCollide(ICollidable other, Vector2D normal)
        {
            // Nitro and SuperNitro make the car ignore every collision, including enemies, bullets
            // and missiles. Damage is measured as the drop from startHits. who records the killer
            // for the challenge system and stays Enemy unless a barrier or missile leaves hits at
            // zero or below.
            var startHits = _hits;
            var who = Who.Enemy;

            if (HasBooster(Booster.Type.Nitro) || HasBooster(Booster.Type.SuperNitro))
            {
                return;
            }

            var en = other as EnemyVehicle;
            if (en != null)
            {
                HandleCollide(en, normal);

                // A normal with Y below -0.9 counts as a bump; one with an absolute X above 0.9
                // counts as a side swipe, recorded once per enemy.
                if (normal.Y < -0.9f)
                {
                    _challengeSystem.BumpsEnemy();
                    BumpsEnemy();
                } else if (Math.Abs(normal.X) > 0.9f && !en.ItWasSideSwipe)
                {
                    en.SideSwipe();
                    _challengeSystem.SideSwipeEnemy();
                }
            }
            else if (other is Barrier)
            {
                var barrier = (Barrier)other;

                // A normal with Y below -0.9 means the car met the barrier end-on, and the damage
                // depends on how much of the car's width overlaps it.
                if (normal.Y < -0.9f)
                {
                    // мы сбоку от препятствия или сверху

                    float buff = barrier.CollisionSize.X;
                    float own = _body.CollisionSize.X;

                    float xOne = barrier.Position.X;
                    float xIntArea = Math.Max(xOne, _position.X);
                    float xTwo = xOne + buff;
                    float xTwoOwn = _position.X + own;
                    float xIntArea2 = Math.Min(xTwoOwn, xTwo);
                    float bufferWith = xIntArea2 - xIntArea; // ширина пересечения
                    // Example: a car of width 1 at X 2.8 meets a barrier at X 2 with width 1.5.
                    // The overlap runs from 2.8 to 3.5, so res is 0.7 and the hit counts as full.
                    float res = bufferWith / own; // берем % пересечения

                    // An armored car destroys the barrier. Its first obstacle hit is free, a
                    // glancing hit of at most a third of its width costs 1, and a fuller hit costs
                    // ObstacleHitPoints.
                    if (IsNotKilledByObstacles)
                    {
                        if (barrier.IsAlive)
                        {
                            barrier.Explode();
                        }

                        if (_isFirstObstacleCollision)
                        {
                            _isFirstObstacleCollision = false;
                        }
                        else if (res <= 0.33f)
                        {
                            _hits -= 1;

                        }
                        else
                        {
                            _hits -= _initalCarParams.ObstacleHitPoints.Value;
                        }
                    }
                    else
                    {
                        // An unarmored car survives only a glancing hit: it loses 1 hit point and
                        // is scheduled to move just clear of the barrier, 0.03 past the edge on
                        // the side it came from. A fuller hit sets hits to 0.
                        if (res <= 0.33f)
                        {
                            if (_position.X < xOne)
                            {
                                _scheduledPosition = xOne - own - 0.03f;
                            }
                            else
                            {
                                _scheduledPosition = xOne + buff + 0.03f;
                            }

                            _updatePosition = true;
                            _hits -= 1;
                        }
                        else
                        {
                            _hits = 0;
                        }
                    }


                }
                else
                {
                    // On side contact the swipe is counted once per barrier and an armored car
                    // still destroys the barrier. The hit costs 1 unless it is an armored car's
                    // first obstacle hit.
                    if (!barrier.ItWasSideSwipe)
                    {
                        barrier.SideSwipe();
                        _challengeSystem.SideSwipeObstacle();
                    }

                    if (IsNotKilledByObstacles && barrier.IsAlive)
                    {
                        barrier.Explode();
                    }

                    if (IsNotKilledByObstacles && _isFirstObstacleCollision)
                    {
                        _isFirstObstacleCollision = false;
                    }
                    else
                    {
                        // сбоку обычно не много
                        _hits -= 1;
                    }
                }

                if (_hits <= 0)
                {
                    who = Who.Obstacle;
                }
            }
            else if (other is EnemyBullet)
            {
                // Bullet damage applies to every car, armored or not, and the kill stays credited
                // to Enemy.
                var bullet = (EnemyBullet)other;
                _hits -= bullet.Damage;
                bullet.Hit();

            }
            else if (other is Missile)
            {
                var missile = other as Missile;

                // An armored car destroys the missile and loses ObstacleHitPoints unless this is
                // its first obstacle hit; any other car is killed outright.
                if (IsNotKilledByObstacles)
                {
                    if (_isFirstObstacleCollision)
                    {
                        _isFirstObstacleCollision = false;
                    }
                    else
                    {
                        _hits -= _initalCarParams.ObstacleHitPoints.Value;
                    }

                    if (missile != null && missile.IsAlive)
                    {
                        missile.Kill(true);
                    }
                }
                else
                {
                    _hits = 0;
                }

                if (_hits <= 0)
                {
                    who = Who.Rocket;
                }
            }


            // God mode restores full hit points before damage is measured, so no damage or death
            // is reported.
            if (DebugParams.Instance.GodMode)
            {
                _hits = _totalHits;
            }

            // Damage events fire only on a real drop, never for healing or zero damage.
            if (_hits < startHits)
            {
                var damage = startHits - _hits;
                _challengeSystem.DamageTaken(damage);
                DamageTaken(damage);
            }

            // Death only sets the flag; Explode is raised on the next Update.
            if (_hits <= 0)
            {
                _challengeSystem.KilledBy(who);
                _explode = true;
            }
        }

        /// <summary>
        /// Сделать псевдо смерть (для системы челленджей)
        /// </summary>
        public void Kill()
        {
            // Sets the death flag without reporting damage or a killer to the challenge system and
            // without raising DamageTaken.
            _hits = 0;
            _explode = true;
        }

        /// <summary>
        /// Restores full hit points and removes only boosters flagged Respawn; the free first
        /// obstacle hit and the start distance stay as they are.
        /// </summary>
        public void ReSpawn()
        {
            _hits = _totalHits;
            DestroyBoosters(true);
        }

        /// <summary>
        /// Makes Distance read zero at the current position, which also restarts the speed ramp in
        /// Update.
        /// </summary>
        public void ResetStartDistance()
        {
            _startDistance = DitanceInternal;
        }

        /// <summary>
        /// Reference-counted: the fireShow event and FireEnabled(true) happen only on the first
        /// enable, and fireHide with FireEnabled(false) only when the count returns to zero.
        /// Overlapping users must therefore pair each enable with a disable.
        /// </summary>
        public void EnableFire(bool enable)
        {
            if (enable)
            {
                if (_firedBoosterCounter == 0)
                {
                    _node.StateMachine.SendEvent(new ParamEvent<string>("fireShow"));

                    FireEnabled(true);
                }

                _firedBoosterCounter++;
            }
            else
            {
                _firedBoosterCounter--;

                if (_firedBoosterCounter == 0)
                {
                    _node.StateMachine.SendEvent(new ParamEvent<string>("fireHide"));
                    FireEnabled(false);
                }
            }
        }
    }
}
