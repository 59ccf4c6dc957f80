/*
 * A special enemy drone that bounces inside a box tied to the camera and loses hits when player
 * bullets strike it. Create runs the base setup, then replaces the base body with a dynamic one
 * around the same node, places the drone just above the top of the view at the frustum's right
 * edge, and sets hits from the shield level. Each Update moves a camera-relative position at
 * constant velocity and reflects it off the background's left and right edges and the top and
 * vertical middle of the frustum. It then adds the frustum origin to get the world position and
 * moves the body there. IsAlive turns false once hits reach zero.
 */
using System;
using MetroLog;
using Pulse;
using Pulse.Graphics;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using Pulse.Text;
using BelviRen.Play.Configs;
using BelviRen.Play.PhysicsSystem;

namespace BelviRen.Play.Obstacles
{
    class DailyDrone : SpecialEnemyVehicle, ICollidable
    {
        private NodesFactory _nodesFactory;
        private Physics _physics;
        private PlayerVehicle _playerVehicle;
        private Camera _camera;
        private Background _background;


        private Vector2D _pos;
        private Vector2D _speed;
        /// <summary>
        /// _hits starts at ShieldLevel and drops by one for each player bullet that counts. IsAlive
        /// is true only while _hits is positive, so a ShieldLevel of zero or less makes the drone
        /// dead from the start.
        /// </summary>
        private int _hits;

        public Vector2D CollisionSize { get { return _body.CollisionSize; } }
        public bool IsAlive { get { return _hits > 0; } }

        public DailyDrone()
            : base(EnemyVehicle.Type.DailyDrone)
        {
        }

        public void Create(Profile profile, NodesFactory nodesFactory, Physics physics, Camera camera, Background background, PlayerVehicle playerVehicle, EnemiesConfig enemiesConfig, EnemiesConfig.SpecialEnemyParams enemyParams)
        {
            Create(profile, nodesFactory, physics, enemiesConfig, enemyParams);
            _nodesFactory = nodesFactory;
            _physics = physics;
            _camera = camera;
            _background = background;
            _playerVehicle = playerVehicle;
            _powerupConfig = enemyParams;
            // The body built by the base Create is destroyed and replaced with a dynamic body
            // around the same node.
            _body.Destroy();
            _body = new PhysicsNode();
            _body.Create(_node, physics, Box2D.XNA.BodyType.Dynamic, true, this);

            // The start is camera-relative: the drone's bottom edge sits at the top of the box,
            // and its left edge at the frustum width scaled by 0.01.
            _pos.Y = -_body.CollisionSize.Y;
            _pos.X = _camera.Frustum.Width * 0.01f;
            // The velocity is per second: leftward at 1 and toward the lower bound at 1.5.
            _speed = new Vector2D(-1.0f, 1.5f);
            _hits = enemyParams.ShieldLevel;
        }

        protected override Node CreateNode(NodesFactory nodesFactory)
        {
            return nodesFactory.CreateDailyDroneNode();
        }

        protected override void DestroyNode(NodesFactory nodesFactory, Node node)
        {
        }

        public void Update(GameTime time)
        {
            float timeStep = (float)time.ElapsedTime.TotalSeconds;
            // This is a plain Euler step; at 60 fps (about 0.0167 s) the drone moves by about
            // (-0.017, 0.025).
            _pos += _speed * timeStep;

            //left border
            if (_pos.X < _background.Left && _speed.X < 0)
            {
                _pos.X = _background.Left;
                _speed.X *= -1;
            }

            //right border
            var right = _background.Right;
            if (_pos.X + _body.CollisionSize.X > right && _speed.X > 0)
            {
                _pos.X = right - _body.CollisionSize.X;
                _speed.X *= -1;
            }

            //top border
            if (_pos.Y < 0 && _speed.Y < 0)
            {
                _pos.Y = 0;
                _speed.Y *= -1;
            }

            //bottom border
            var bottom = _camera.Frustum.Height * 0.5f * 0.01f;
            if (_pos.Y + _body.CollisionSize.Y > bottom && _speed.Y > 0)
            {
                _pos.Y = bottom - _body.CollisionSize.Y;
                _speed.Y *= -1;
            }

            // Adding the frustum origin, scaled by 0.01, keeps the drone's path fixed relative to
            // the camera as the camera moves.
            var cameraDelta = new Vector2D(_camera.Frustum.X * 0.01f, (_camera.Frustum.Y) * 0.01f);
            _position = _pos + cameraDelta;

            _body.Position = _position;
            _body.TransformNode2Body();

            _node.Update(time);
        }

        public void Draw(GameTime time, Batcher batcher)
        {
            _node.Draw(time, batcher);
        }

        public void Destroy()
        {
            // The node is freed here directly, because the DestroyNode override does nothing.
            _nodesFactory.DestroyDailyDroneNode(_node);
            _body.Destroy();
        }

        public void Stop()
        {
        }

        public void Kill(bool prize)
        {
        }

        public void OnCollide(ICollidable other, Vector2D normal)
        {
            var bullet = other as Bullet;
            if (bullet != null)
            {
                // A player bullet costs a hit only if the drone's right edge is left of the
                // frustum's right edge. Every bullet of any kind is then told that it hit.
                if (bullet is PlayerBullet)
                {
                    var x = _camera.Frustum.Width * 0.01f;
                    if (_pos.X + _body.CollisionSize.X < x)
                    {
                        _hits--;
                    }
                }
                bullet.Hit();
            }
        }
    }
}
