/*
 * Base for enemies driven by a Box2D dynamic body. Subclasses supply the node through CreateNode
 * and DestroyNode and call Create to build the node, the hit points and the body. Each Update
 * recomputes the vertical speed (a boost after a player collision along +Y, or slowing after
 * Stop), damps sideways drift, and syncs the node with the body. Collisions only change hits and
 * set a flag. The explosion happens in the next Update, which raises Exploded and releases the
 * body and the node, leaving IsAlive false.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Pulse;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Play.Configs;
using BelviRen.Play.PhysicsSystem;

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

        private readonly Type _type;

        protected Node _node;
        protected PhysicsNode _body;

        private int _shieldLevel;

        /// <summary>
        /// Base vertical speed. _currentSpeed is what gets applied to the body, and _targetSpeed is
        /// the peak of a boost.
        /// </summary>
        protected float _speed;
        private float _currentSpeed;
        private float _targetSpeed;
        private float _accelTime;
        private bool _accelerating;
        /// <summary>
        /// Seconds a boost takes to ease from its peak back to the base speed.
        /// </summary>
        private const float AccelSpeedTime = 2f;

        private NodesFactory _nodesFactory;

        protected Vector2D _position;
        private Vector2D _collisionSize;

        private ProgressBarNode _hitsProgress;
        private EnemiesConfig _enemiesConfig;

        protected EnemiesConfig.EnemyParams _params;
        private bool _started;
        private bool _stopping;
        private bool _itWasSideSwipe;

        protected abstract Node CreateNode(NodesFactory nodesFactory);
        protected abstract void DestroyNode(NodesFactory nodesFactory, Node node);

        protected EnemyVehicle(Type type)
        {
            _type = type;
        }

        #region Interface

        public event Action<EnemyVehicle> Exploded;

        public IObstacle[] Pattern { get; set; }
        public bool Avoided { get; set; }

        public bool ItWasSideSwipe 
        {
            get { return _itWasSideSwipe; }
        }

        #endregion

        /// <summary>
        /// Stays true unless Kill is called with false.
        /// </summary>
        private bool _prize = true;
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

        public Node Node
        {
            get { return _node; }
        }

        public override Vector2D Position
        {
            get { return _position; }
            set
            {
                _position = value;
                _body.Position = value;
            }
        }

        public Vector2D CollisionSize
        {
            get { return _collisionSize; }
        }

        public bool IsAlive
        {
            get { return _body != null; }
        }

        public EnemiesConfig.EnemyParams Params
        {
            get { return _params; }
        }

        public Type EnemyType
        {
            get { return _type; }
        }

        protected void Create(NodesFactory nodesFactory, Physics physics, EnemiesConfig enemiesConfig, EnemiesConfig.EnemyParams enemyParams)
        {
            _nodesFactory = nodesFactory;
            _enemiesConfig = enemiesConfig;
            _params = enemyParams;

            // The progress bar is searched for inside this node, and SetShieldLevel needs
            // _enemiesConfig, assigned above.
            _node = CreateNode(nodesFactory);

            SetShieldLevel(enemyParams.ShieldLevel);

            _hitsProgress = _node.FindByType<ProgressBarNode>().FirstOrDefault();
            if (_hitsProgress != null)
            {
                // Hidden until the enemy takes damage. Update shows it once hits drop below the
                // total.
                _hitsProgress.Hidden = true;
            }

            _body = new PhysicsNode();
            _body.Create(_node, physics, Box2D.XNA.BodyType.Dynamic, false, this);

            // Cached once, so CollisionSize keeps working after the body is released.
            _collisionSize = _body.CollisionSize;
        }

        public override void Update(GameTime time)
        {
            // Collisions and Kill only set the flag, so the body is released here in Update rather
            // than inside a collision callback.
            if (_explode)
            {
                Explode();
                _explode = false;
            }

            if (_node != null)
            {
                var secondsInFrame = (float)time.ElapsedTime.TotalSeconds;
                if (_hitsProgress != null)
                {
                    // The cast avoids integer division: 2 of 8 hits left gives 0.75.
                    var damageFraction = 1 - (float) _hits/_totalHits;
                    _hitsProgress.Numeric.SetValues(0, damageFraction, 1);
                    _hitsProgress.Hidden = _hits == _totalHits;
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
                        // Eases from _targetSpeed back to _speed. The sine falls from sin(π/2) = 1
                        // at time 0 to sin(π) = 0 at AccelSpeedTime. With speed 10 and target 16,
                        // after 1 second sin(3π/4) ≈ 0.707 gives about 14.2, and after 2 seconds
                        // the boost ends at 10.
                        _currentSpeed = _speed + (float)(Math.Sin(Math.PI / 2.0 + (Math.PI / 2.0) * _accelTime / AccelSpeedTime)) * (_targetSpeed - _speed);
                    }
                }
                else
                {
                    // Loses the base speed every second, so from full speed it stops after about
                    // one second and then stays at zero.
                    _currentSpeed -= secondsInFrame*_speed;
                    if (_currentSpeed < 0)
                    {
                        _currentSpeed = 0;
                    }
                }
                var velocity = _body.Body.GetLinearVelocity();
                // Sideways velocity is multiplied by 1 − 20·dt each frame. At 60 frames per second
                // about two thirds remains, and a frame of 0.05 s or longer removes it entirely.
                velocity.X *= Box2D.XNA.MathUtils.Clamp(1 - secondsInFrame*20, 0, 1);
                // Vertical velocity is overwritten every frame, so collisions cannot change it.
                // Enemies move towards −Y at _currentSpeed, which stays 0 until Start.
                velocity.Y = -_currentSpeed;
                _body.Body.SetLinearVelocity(velocity);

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

        private void DestroyBody()
        {
            if (_body != null)
            {
                _body.Destroy();
                _body = null;
            }
            if (_node != null)
            {
                DestroyNode(_nodesFactory, _node);
                _node = null;
            }
        }

        public void Explode()
        {
            // Raised before the body and the node are released, so handlers can still read Node
            // and Position.
            Exploded(this);
            DestroyBody();
        }

        public void Start()
        {
            if (!_started)
            {
                // Guarded so that a second Start does not reset a boost or a stop in progress.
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
            // Only flags the explosion, and does nothing once the node is gone.
            if (_node != null)
            {
                _explode = true;
            }
        }

        public virtual void OnBulletCollide(Bullet bullet)
        {
            var playerBullet = bullet as PlayerBullet;
            if (playerBullet != null)
            {
                playerBullet.Hit();
                _hits -= playerBullet.Damage;
            }
            else
            {
                // Non-player bullets are consumed by other enemies but pass through shooting
                // enemies untouched.
                if (!(this is ShootingEnemyVehicle))
                {
                    bullet.Hit();
                }
            }
        }

        public void OnCollide(ICollidable other, Vector2D normal)
        {
            var playerVehicle = other as Vehicle;
            if (playerVehicle != null)
            {

                // A normal almost along +Y starts a boost to the player's speed plus the
                // configured increase. It restarts the ease even if a boost is already running.
                if (normal.Y > 0.9f)
                {
                    // speed the enemy up so it rams again
                    var enemySpeedAdd = playerVehicle.Speed + _enemiesConfig.EnemySpeedIncrease*Physics.DistanceScale;
                    _accelTime = 0;
                    _accelerating = true;
                    _targetSpeed = enemySpeedAdd;

                    
                    
                }

                HandleCollide(playerVehicle, normal);
            }
            else
            {
                var background = other as Background;
                if (background != null)
                {
                    // Hitting the background or a barrier empties hits, so the check below flags
                    // the explosion.
                    _hits = 0;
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
                            _hits = 0;
                        }
                    }
                }
            }

            if (_hits <= 0)
            {
                _explode = true;
            }
        }

        protected void SetShieldLevel(int level)
        {
            // Levels above the table length are clamped to the last entry: with 3 entries, level 5
            // uses EnemyHitPoints[2]. Level 1 reads entry 0. Hits restart at the full total.
            if (level > _enemiesConfig.EnemyHitPoints.Length)
            {
                level = _enemiesConfig.EnemyHitPoints.Length;
            }
            _shieldLevel = level;
            _totalHits = _enemiesConfig.EnemyHitPoints[level - 1];
            _hits = _totalHits;
        }

        public void SideSwipe()
        {
            _itWasSideSwipe = true;
        }
    }
}
