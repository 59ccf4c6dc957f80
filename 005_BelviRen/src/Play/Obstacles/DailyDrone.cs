/*
 * Enemy drone whose movement ignores the physics simulation. It keeps its own position relative to
 * the camera, moves at a fixed speed, and bounces inside a box bounded by the background's left
 * and right edges and by the top half of the camera view. Each frame it copies the result to its
 * body. It dies only by losing hits, which turns IsAlive false, and player bullets count only
 * while it is within the camera width.
 */
using Pulse;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Common;
using BelviRen.Play.Configs;
using BelviRen.Play.PhysicsSystem;

namespace BelviRen.Play.Obstacles
{
    internal class DailyDrone : SpecialEnemyVehicle, ICollidable
    {
        private NodesFactory _nodesFactory;
        private Camera _camera;
        private Background _background;

        private Vector2D _pos;
        private Vector2D _speed;

        public DailyDrone()
            : base(Type.DailyDrone)
        {
        }

        public bool IsAlive
        {
            // Unlike the other enemies, liveness comes from the remaining hits, not from whether
            // the body still exists.
            get { return _hits > 0; }
        }

        public void Create(Profile profile, NodesFactory nodesFactory, Physics physics, Camera camera, Background background, PlayerVehicle playerVehicle, EnemiesConfig enemiesConfig, EnemiesConfig.SpecialEnemyParams enemyParams)
        {
            Create(profile, nodesFactory, physics, enemiesConfig, enemyParams);
            _nodesFactory = nodesFactory;
            _camera = camera;
            _background = background;

            _params = enemyParams;

            _body.Destroy();
            _body = new PhysicsNode();
            // Created after the base Create, which already builds a body, so that body is destroyed
            // first and replaced by this one.
            _body.Create(_node, physics, Box2D.XNA.BodyType.Dynamic, true, this);
            
            // Starts one collision height above the view's top edge, at the view's right edge.
            // Frustum values are in node units, so multiplying by 0.01 converts them to body
            // units.
            _pos.Y = -_body.CollisionSize.Y;
            _pos.X = _camera.Frustum.Width * 0.01f;

            // Body units per second: leftwards and towards +Y at first.
            _speed = new Vector2D(-1, 1.5f);
        }

        protected override Node CreateNode(NodesFactory nodesFactory)
        {
            return nodesFactory.CreateDailyDroneNode();
        }

        /// <summary>
        /// Left empty because Destroy releases the node itself through the factory.
        /// </summary>
        protected override void DestroyNode(NodesFactory nodesFactory, Node node)
        {
        }

        public new void Update(GameTime time)
        {
            var sec = (float) time.ElapsedTime.TotalSeconds;

            // Each axis reflects only while moving towards an edge, so a drone clamped onto an
            // edge does not flip back and forth.
            _pos += _speed*sec;

            if (_pos.X < _background.Left && _speed.X < 0)
            {
                _pos.X = _background.Left;
                _speed.X *= -1;
            }
            var right = _background.Right;
            if (_pos.X + _body.CollisionSize.X > right && _speed.X > 0)
            {
                _pos.X = right - _body.CollisionSize.X;
                _speed.X *= -1;
            }

            if (_pos.Y < 0 && _speed.Y < 0)
            {
                _pos.Y = 0;
                _speed.Y *= -1;
            }
            // The lower bound is half the frustum height. With a height of 800 that is 4 units, so
            // a drone 1 unit tall turns back at _pos.Y = 3.
            var deepY = _camera.Frustum.Height*0.5f*0.01f;
            if (_pos.Y + _body.CollisionSize.Y > deepY && _speed.Y > 0)
            {
                _pos.Y = deepY - _body.CollisionSize.Y;
                _speed.Y *= -1;
            }

            // _pos is relative to the camera's corner. Adding the frustum origin keeps the drone
            // in place on screen while the camera moves.
            var offset = new Vector2D(_camera.Frustum.X*0.01f, _camera.Frustum.Y*0.01f);
            _position = _pos + offset;
            _body.Position = _position;
            _body.TransformNode2Body();
            _node.Update( time);
        }

        public void Draw(GameTime time, Batcher batcher)
        {
            _node.Draw(time, batcher);

        }

        public new void Destroy()
        {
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
                var playerBullet = bullet as PlayerBullet;
                if (bullet is PlayerBullet)
                {
                    // Player bullets lower hits only while the drone's right edge is within one
                    // frustum width of the camera's left. Every bullet is consumed either way.
                    var screenLeft = _camera.Frustum.Width*0.01f;
                    if (_pos.X + _body.CollisionSize.X < screenLeft)
                    {
                        _hits -= playerBullet.Damage;
                    }
                }

                bullet.Hit();
            }
        }


    }


}
