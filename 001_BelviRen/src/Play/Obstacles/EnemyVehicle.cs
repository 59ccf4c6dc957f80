/*
 * Drives an enemy car as a scene node plus a dynamic physics body, with hit points taken from its
 * shield level. Create builds the node, hit bar and body in that order. Start sets the car moving
 * at its speed, Stop brakes it, and a vehicle collision gives a short speed burst; bullets, the
 * background and barriers wear down hit points. Kill and OnCollide only set a flag, and the next
 * Update raises Exploded and frees the body and node, after which IsAlive is false.
 */
using System;
using System.Linq;
using Pulse;
using Pulse.Graphics;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Play.Configs;
using BelviRen.Play.PhysicsSystem;
using Box2D.XNA;
using Microsoft.Xna.Framework;

namespace BelviRen.Play.Obstacles
{
    public abstract class EnemyVehicle : Vehicle, ICollidable, IObstacle
    {
        public enum Type
        {
            Enemy,
            ShieldedVan,
            ShootingJeep,
            GasTruck,
            Tank,
            Rival,
            DailyDrone,
            Empty
        }

        /// <summary>
        /// Length in seconds of the speed burst after a vehicle collision.
        /// </summary>
        private const float AccelSpeedTime = 2;

        private readonly Type _type;

        public bool ItWasSideSwipe
        {
            get { return _itWasSideSwipe; }
        }

        public bool HasPrize
        {
            get { return _prize; }
        }

        public override int ShieldLevel
        {
            get { return _shieldLevel; }
        }

        public override float Speed
        {
            get { return _speed; }
        }

        public override Vector2D Size
        {
            get { return _body.Size; }
        }

        public void SetSpeed(float speed)
        {
            _speed = speed;
        }

        public event Action<EnemyVehicle> Exploded;

        protected abstract Node CreateNode(NodesFactory nodesFactory);
        protected abstract void DestroyNode(NodesFactory nodesFactory, Node node);

        protected Node _node;
        protected PhysicsNode _body;
        private int _shieldLevel;
        protected float _speed;

        private float _currentSpeed;
        private float _targetSpeed;
        private float _accelTime;
        private bool _accelerating;

        private NodesFactory _nodesFactory;
        protected Vector2D _position;
        private Vector2D _collisionSize;
        private ProgressBarNode _hitsProgress;
        /// <summary>
        /// Kill stores its argument here, and HasPrize reads it.
        /// </summary>
        private bool _prize = true;

        private EnemiesConfig _enemiesConfig;
        protected EnemiesConfig.EnemyParams _params;

        private bool _started;
        private bool _stopping;
        private bool _itWasSideSwipe;

        protected EnemyVehicle(Type type)
        {
            _type = type;
        }

        public Node Node
		{
			get
			{
                return _node;
			}
		}
		
		public override Vector2D Position
		{
			get
			{
                return _position;
			}
            set
            {
                _position = value;
                _body.Position = value;
            }
		}

        public Vector2D CollisionSize
        {
            get
            {
                return _collisionSize;
            }
        }

        public bool IsAlive
        {
            get
            {
                return _body != null;
            }
        }

        public EnemiesConfig.EnemyParams Params
        {
            get
            {
                return _params;
            }
        }

        public Type EnemyType
        {
            get
            {
                return _type;
            }
        }

        /// <summary>
        /// _enemiesConfig is assigned before SetShieldLevel, which reads EnemyHitPoints from it.
        /// The hit bar starts hidden.
        /// </summary>
        protected void Create(NodesFactory nodesFactory, PhysicsSystem.Physics physics, EnemiesConfig enemiesConfig, EnemiesConfig.EnemyParams enemyParams)
        {
            _nodesFactory = nodesFactory;
            _enemiesConfig = enemiesConfig;
            _params = enemyParams;

            _node = CreateNode(nodesFactory);
            
            SetShieldLevel(enemyParams.ShieldLevel);
            _hitsProgress = _node.FindByType<ProgressBarNode>().FirstOrDefault();
            if (_hitsProgress != null)
            {
                _hitsProgress.Hidden = true;
            }
            _body = new PhysicsNode();
            _body.Create(_node, physics, BodyType.Dynamic, false, this);
            _collisionSize = _body.CollisionSize;
        }

        public override void Update(GameTime time)
        {
            // Carries out an explosion flagged by Kill or OnCollide; once the node is gone, the
            // block below is skipped.
            if (_explode)
            {
                Explode();
                _explode = false;
            }

            if (_node != null)
            {
                var elapsed = (float)time.ElapsedTime.TotalSeconds;

                if (_hitsProgress != null)
                {
                    // E.g. 4 total hits with 3 left gives 0.25; the bar stays hidden while the car
                    // is undamaged.
                    var progress = 1f - (float)_hitsCounter / _totalHits;
                    _hitsProgress.Numeric.SetValues(0, progress, 1);
                    _hitsProgress.Hidden = _hitsCounter == _totalHits;
                }

                if (!_stopping)
                {
                    if (_accelerating)
                    {
                        _accelTime += (float)time.ElapsedTime.TotalSeconds;
                        if (_accelTime > AccelSpeedTime)
                        {
                            _accelTime = AccelSpeedTime;
                            _accelerating = false;
                        }
                        // Eases from the target speed back down to _speed: at 0 s, sin(π/2) = 1
                        // gives the target, and at 2 s, sin(π) = 0 gives _speed. With speed 5 and
                        // target 8, one second in gives about 7.1.
                        _currentSpeed = _speed + (float)Math.Sin(Math.PI / 2 + (Math.PI / 2 * _accelTime / AccelSpeedTime)) * (_targetSpeed - _speed);
                    }
                }
                else
                {
                    // Braking removes _speed per second, so the car comes to rest about one second
                    // after Stop, clamped at zero.
                    _currentSpeed -= elapsed * _speed;
                    if (_currentSpeed < 0)
                        _currentSpeed = 0;
                }

                var fspeed = _body.Body.GetLinearVelocity();
                // Damps sideways drift: a 1/60 s frame keeps two thirds of the X velocity, and any
                // frame of 0.05 s or longer zeroes it.
                fspeed.X *= MathUtils.Clamp(1.0f - elapsed * 20, 0 , 1);
                // Negative Y, the same direction as a bullet fired at angle 0.
                fspeed.Y = -_currentSpeed;
                _body.Body.SetLinearVelocity(fspeed);

                // Reads back the body position so Position follows the physics result, then syncs
                // the node to the body.
                _position = _body.Position;
                _body.TransformNode2Body();
                _node.Update(time);
            }
            
            base.Update(time);
        }

        public void Draw(GameTime time, Batcher batcher)
        {
            if (_node != null)
            {
                _node.Draw(time, batcher);
            }
        }

        public void Destroy()
        {      
            DestroyBody();
        }

        /// <summary>
        /// Null checks make repeated calls do nothing, so Destroy after an explosion adds no
        /// further effect.
        /// </summary>
        private void DestroyBody()
        {
            if (_body != null)
            {
                _body.Destroy();
                _body = null;
            }
            
            if(_node != null)
            {
                DestroyNode(_nodesFactory, _node);
                _node = null;
            }
        }

        public void Explode()
        {
            Exploded(this);
            DestroyBody();
        }

        /// <summary>
        /// Only the first call copies _speed; before it, _currentSpeed stays zero unless a speed
        /// burst is running.
        /// </summary>
        public void Start()
        {
            if (!_started)
            {
                
                _currentSpeed = _speed;
                _started = true;
            }
        }

        public void Stop()
        {            
            _stopping = true;
        }

        public void Kill(bool prize = true)
        {
            _prize = prize;
            if (_node != null)
            {
                _explode = true;
            }
        }

        /// <summary>
        /// Player bullets are consumed and subtract their damage, which can push the counter below
        /// zero. Other bullets are consumed unless this is a ShootingEnemyVehicle, so they pass
        /// through such a vehicle.
        /// </summary>
        public virtual void OnBulletCollide(Bullet bullet)
        {
            var pb = bullet as PlayerBullet;
            if (pb != null)
            {
                pb.Hit();
                _hitsCounter -= pb.Damage;
                return;
            }
            
            
            if (!(this is ShootingEnemyVehicle))
            {
                bullet.Hit();
            }
        }

        public void OnCollide(ICollidable other, Vector2D normal)
        {
            var vehicle = other as Vehicle;
            if (vehicle != null)
            {
                // A normal almost along +Y starts a 2-second burst from the other vehicle's speed
                // plus the scaled EnemySpeedIncrease.
                if (normal.Y > 0.9f)
                {
                    var targetSpeed = vehicle.Speed + _enemiesConfig.EnemySpeedIncrease * Physics.DistanceScale;
                    _accelTime = 0;
                    _accelerating = true;
                    _targetSpeed = targetSpeed;
                }
                HandleCollide(vehicle, normal);
            }
            else
            {
                // Hitting the background or a barrier empties the hit points, so the check below
                // flags an explosion.
                var background = other as Background;
                if (background != null)
                {
                    _hitsCounter = 0;
                }
                else
                {
                    var bullet = other as Bullet;
                    if (bullet != null)
                    {
                        OnBulletCollide(bullet);
                    }
                    else
                    {
                        var barrier = other as Barrier;
                        if (barrier != null)
                        {
                            _hitsCounter = 0;
                        }
                    }
                }
            }

            // The explosion is only flagged here; Update carries it out.
            if (_hitsCounter <= 0)
            {
                _explode = true;
            }
        }

        /// <summary>
        /// Levels count from 1 and are capped at the table length: with 3 entries, level 5 reads
        /// index 2. The counter is reset to full.
        /// </summary>
        protected void SetShieldLevel(int level)
        {
            if (level > _enemiesConfig.EnemyHitPoints.Length)
            {
                level = _enemiesConfig.EnemyHitPoints.Length;
            }
            _shieldLevel = level;
            _totalHits = _enemiesConfig.EnemyHitPoints[level - 1];
            _hitsCounter = _totalHits;
        }

        /// <summary>
        /// Only records the flag, which ItWasSideSwipe reads.
        /// </summary>
        public void SideSwipe()
        {
            _itWasSideSwipe = true;
        }
    }
}
