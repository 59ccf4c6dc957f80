/*
 * Builds the scrolling road scene for a level and the physics walls that keep the player between
 * its outer lanes. Create must run first. It loads the level node, attaches the fire and
 * damage-splash animation nodes, reads each lane's position and width, and turns the outer lane
 * edges into two static wall bodies. After that, Update scrolls the road tiles by the distance
 * travelled, the event methods switch the animation nodes' states, and Destroy disposes the scene
 * node.
 */
using System;
using Box2D.XNA;
using Pulse;
using Pulse.Components;
using Pulse.Events;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Play.PhysicsSystem;
using Vector2 = Microsoft.Xna.Framework.Vector2;

namespace BelviRen.Play
{
    public class Background : ICollidable
    {
        /// <summary>
        /// Lane geometry in scene pixels, read from the line_N nodes: the lane's world X and its
        /// bounding width.
        /// </summary>
        public struct Line
        {
            public float Position;
            public float Width;
        }

        /// <summary>
        ///     Количество полос на дороге
        /// </summary>
        public static readonly int LinesCount = 5;

        /// <summary>
        /// Far end of each wall segment; the walls run from y 0 to this value, a million units in
        /// the negative direction.
        /// </summary>
        private const float BorderSize = -1e6f;

        private Node _node;

        private TileNode _road;

        private Body _left;
        private Body _right;

        private float _leftBorder;
        private float _rightBorder;

        private Node _splashNode;
        private Node _fireAnimNode;
        private readonly Line[] _lines = new Line[LinesCount];

        public Background()
        {
        }

        public Line GetLine(int index)
        {
            return _lines[index];
        }

        public float Left
        {
            get { return _leftBorder; }
        }

        public float Right
        {
            get { return _rightBorder; }
        }

        public void Create(NodesFactory nodesFactory, Physics physics)
        {
            _node = nodesFactory.CreateLevelNode();
            _fireAnimNode = nodesFactory.CreateFireNode();
            _splashNode = nodesFactory.CreateLevelSplashNode();
            _splashNode.DrawOrder = int.MaxValue;
            _fireAnimNode.DrawOrder = int.MaxValue;
            _node.AddChild(_splashNode);
            _node.AddChild(_fireAnimNode);
            // One update with zero elapsed time runs before the lane nodes' world positions and
            // bounds are read below.
            _node.Update(new GameTime(TimeSpan.Zero, TimeSpan.Zero));

            _road = (TileNode) _node.FindById<Node>("road");

            for (int i = 0; i < LinesCount; ++i)
            {
                Node line = _node.FindById(string.Format("line_{0}", i));

                _lines[i] = new Line
                {
                    Position = line.TransformModel.WorldPosition.X,
                    Width = line.BoundingRect.Width
                };
            }

            // Dividing by 100 converts scene pixels to physics units. Example: line_0 at X 120 and
            // line_4 at X 600 with width 100 give borders 1.2 and 7.0.
            _leftBorder = _lines[0].Position * (1.0f/100.0f);
            _rightBorder = (_lines[LinesCount - 1].Position + _lines[LinesCount - 1].Width) * (1.0f / 100.0f);

            var wallDef = new BodyDef
            {
                type = BodyType.Static
            };

            _left = physics.CreateBody(wallDef);
            // Both walls carry this object as user data, so wall contacts reach OnCollide, which
            // ignores them.
            _left.SetUserData(this);
            _right = physics.CreateBody(wallDef);
            _right.SetUserData(this);

            var wallFixture = new FixtureDef
            {
                shape = physics.CreateLine(new Vector2D(_leftBorder, 0.0f), new Vector2D(_leftBorder, BorderSize)),

                friction = 0.0f,
                restitution = 0.4f
            };

            _left.CreateFixture(wallFixture);

            // The same FixtureDef is reused for the right wall once the left fixture exists, with
            // only the shape swapped, so both walls share zero friction and 0.4 restitution.
            wallFixture.shape = physics.CreateLine(new Vector2D(_rightBorder, 0.0f), new Vector2D(_rightBorder, BorderSize));

            _right.CreateFixture(wallFixture);
        }

        public void EnableFire(bool enable)
        {
            var param = enable ? "anim" : "default";
            _fireAnimNode.StateMachine.SendEvent(new ParamEvent<string>(param));
        }

        public void OnDamage()
        {
            _splashNode.StateMachine.SendEvent(new ParamEvent<string>("anim"));
        }

        public void StopDamageAnimation()
        {
            _splashNode.StateMachine.SendEvent(new ParamEvent<string>("default"));
        }

        public void Update(GameTime time, float distance)
        {
            // Moving the tile offset by the distance travelled scrolls the road texture.
            _road.TileRenderer.Offset = new Vector2D(0, distance);
            _node.Update(time);
        }

        public void DrawScreenSpace(GameTime time, Batcher batcher)
        {
            _node.Draw(time, batcher);
        }

        public void Destroy()
        {
            _node.Dispose();
        }

        public void OnCollide(ICollidable other, Vector2D normal)
        {
            return;
        }
    }
}
