/*
 * Static obstacle made of a barrier node with a physics body, plus a tall tile node drawn next to
 * it, together spanning Height units. Create builds the nodes and the body, and it must run before
 * Position is set, because the setter writes to the body. Explode only raises a flag. The next
 * Update then calls Kill, which spawns a small explosion and releases the nodes and the body,
 * after which IsAlive is false and Update and Draw skip the released parts.
 */
using System;
using Box2D.XNA;
using Microsoft.Xna.Framework;
using Pulse;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Play.PhysicsSystem;

namespace BelviRen.Play.Obstacles
{
    public class Barrier : IObstacle, ICollidable
    {
        private NodesFactory _nodesFactory;
        private PhysicsNode _body;
        private Node _barrier;
        private Node _tile;
        private Vector2D _position;
        private Vector2D _size;
        private Vector2D _tileOffset;
        /// <summary>
        /// Shared by every barrier. Create stretches the tile renderer so that the body plus the
        /// tile add up to this value, and Size reports it as the height.
        /// </summary>
        public static float Height = 1000f;
        private ExplosionManager _explosionManager;
        private bool _explode;
        private bool _itWasSideSwipe;

        public IObstacle[] Pattern { get; set; }
        public bool Avoided { get; set; }

        public Vector2D Size
        {
            get { return _size; }
        }

        public Vector2D CollisionSize
        {
            get { return _body.CollisionSize; }
        }

        public bool IsAlive
        {
            get { return _body != null; }
        }

        public Vector2D Position
        {
            get { return _position; }
            // The body takes the value as is, while the tile node gets it multiplied by 100 and
            // shifted by the offset from Create. For example, (2, 3) puts the tile at (200, 300)
            // plus that offset.
            set
            {
                _position = value;
                _body.Position = value;
                if (_tile != null)
                {
                    _tile.TransformModel.Position = new Vector2D(value.X*100, value.Y*100) + _tileOffset;
                }
            }
        }

        public bool ItWasSideSwipe 
        {
            get { return _itWasSideSwipe; }
        }

        public void Create(NodesFactory nodesFactory, Physics physics, ExplosionManager explosionManager)
        {
            _nodesFactory = nodesFactory;
            _explosionManager = explosionManager;
            _barrier = nodesFactory.CreateBarrierNode();
            _tile = nodesFactory.CreateBarrierTileNode();

            _body = new PhysicsNode();
            _body.Create(_barrier, physics, BodyType.Static, false, this);

            // Expects the tile node's first child to be a TileNode. Its height becomes Height
            // minus the body height and its width is kept, so a body 120 tall gives a tile 880
            // tall.
            var tileNode = ((TileNode)_tile.Children[0]);
            tileNode.TileRenderer.Size = new Size(tileNode.TileRenderer.Size.Width, (int)(Height - _body.Size.Y));
            // Centres the tile horizontally on the body and starts it just past the body's height,
            // so the strip continues from the barrier's end.
            float tileOffsetX = (_body.Size.X - _tile.BoundingRect.Width) * 0.5f;
            _tileOffset = new Vector2D(tileOffsetX, _body.Size.Y);

            _size = new Vector2D(_body.Size.X, Height);
        }

        public void Destroy()
        {
            if (_barrier != null)
            {
                _nodesFactory.DestroyBarrierNode(_barrier);
                _barrier = null;
            }
            if (_tile != null)
            {
                _nodesFactory.DestroyBarrierTileNode(_tile);
                _tile = null;
            }
            if (_body != null)
            {
                _body.Destroy();
                _body = null;
            }
        }

        public void Start()
        {
        }

        public void Update(GameTime time)
        {
            if (_explode)
            {
                Kill();
                _explode = false;
            }
            if (_tile != null)
            {
                _tile.Update(time);
            }
            // Destroy releases _barrier and _body together, so this check also guards the body
            // call.
            if (_barrier != null)
            {
                _body.TransformNode2Body();
                _barrier.Update(time);
            }
        }

        public void Draw(GameTime time, Batcher batcher)
        {
            if (_tile != null)
            {
                _tile.Draw(time, batcher);
            }

            if (_barrier != null)
            {
                _barrier.Draw(time, batcher);
            }
        }

        public void Stop()
        {
        }

        public void Explode()
        {
            _explode = true;
        }

        /// <summary>
        /// The prize argument is not used here. Every kill explodes the barrier node if it is still
        /// present and then releases everything; Destroy checks each part for null, so a second
        /// call does nothing.
        /// </summary>
        public void Kill(bool prize = true)
        {
            if (_barrier != null)
            {
                _explosionManager.Explode(_barrier, Explosion.Size.Small, 0f, EnemyVehicle.Type.Empty);
            }
            Destroy();
        }

        public void OnCollide(ICollidable other, Vector2D normal)
        {
        }

        public void SideSwipe()
        {
            _itWasSideSwipe = true;
        }
    }
}
