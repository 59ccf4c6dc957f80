/*
 * A static physics barrier with a tile node drawn alongside it, so that the obstacle reaches a
 * fixed total height. Create must run first: it builds the barrier and tile nodes, wraps the
 * barrier in a static body and stretches the tile to fill Height minus the body's height. Setting
 * Position moves the body and, scaled by 100, the tile. Kill explodes the barrier and releases
 * everything. Destroy releases only what is still held, so it can safely follow Kill.
 */
using Pulse;
using Pulse.Events;
using Pulse.Graphics.Batching;
using Pulse.Renderers;
using Pulse.Scene;
using BelviRen.Play.PhysicsSystem;

namespace BelviRen.Play.Obstacles
{
    public class Barrier: IObstacle, ICollidable
    {
        private NodesFactory _nodesFactory;
        private PhysicsNode _body;
        private Node _barrier;
        private Node _tile;

        private Vector2D _position;
        private Vector2D _size;
        private Vector2D _tileOffset;
        private ExplosionManager _explosionManager;
        private bool _itWasSideSwipe;
        /// <summary>
        /// Height is static and public, so every Barrier shares it, and Create reads it when it
        /// sizes the tile and sets Size.
        /// </summary>
        public static float Height = 1000f;//units

        public Vector2D Size { get { return _size; } }
        public Vector2D CollisionSize { get { return _body.CollisionSize; } }
        /// <summary>
        /// Kill and Destroy both null the body, so IsAlive turns false after either one.
        /// </summary>
        public bool IsAlive { get { return _body != null; } }

        public Vector2D Position
        {
            get { return _position; }
            set
            {
                _position = value;
                // The body is set without a null check, so Create must have run before Position is
                // assigned.
                _body.Position = value;
                // The tile is placed at 100 times the position plus _tileOffset; for example,
                // position (2, 3) puts the tile at (200, 300) + offset.
                if (_tile != null)
                    _tile.TransformModel.Position = new Vector2D(value.X * 100f, value.Y * 100f) + _tileOffset;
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
            _body.Create(_barrier, physics, Box2D.XNA.BodyType.Static, false, this);
            var tile2 = ((TileNode)_tile.Children[0]);
            // The tile keeps its width, and its height becomes Height minus the body's height,
            // truncated to int; a body 200 tall gives a tile 800 tall, so together they span 1000.
            tile2.TileRenderer.Size = new Size(tile2.TileRenderer.Size.Width, (int)(Barrier.Height - _body.Size.Y));
            // dx centers the tile on the body horizontally: a body 300 wide and a tile 100 wide
            // give dx = 100.
            float dx = (_body.Size.X - _tile.BoundingRect.Width) * 0.5f;
            _tileOffset = new Vector2D(dx, _body.Size.Y);
            // Size reports the full Height instead of the body's height, so callers see the body
            // and the tile as a single obstacle.
            _size = new Vector2D(_body.Size.X, Barrier.Height);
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
            if (_tile != null)
                _tile.Update(time);
            if (_barrier != null)
                _barrier.Update(time);

        }

        public void Draw(GameTime time, Batcher batcher)
        {
            if (_tile != null)
                _tile.Draw(time, batcher);
            if (_barrier != null)
                _barrier.Draw(time, batcher);

        }

        public void Stop()
        {
        }

        public void Kill(bool prize)
        {
            // Kill uses the nodes and the body without null checks, so it expects a live barrier;
            // the prize flag is not read.
            _explosionManager.Explode(_barrier, Explosion.Size.Small);
            _nodesFactory.DestroyBarrierNode(_barrier);
            _nodesFactory.DestroyBarrierTileNode(_tile);
            _tile = null;
            _barrier = null;
            _body.Destroy();
            _body = null;
        }

        public void OnCollide(ICollidable other, Vector2D normal)
        {
        }

        public void SideSwipe()
        {
            // SideSwipe only records the flag that ItWasSideSwipe returns; nothing here clears it.
            _itWasSideSwipe = true;
        }
    }

}
