/*
 * Builds the level scene and two static physics walls at the road's outer edges, then scrolls the
 * road and forwards fire and splash animation events to their nodes. Create must run first: it
 * instantiates the nodes, runs one zero-time update, reads the lane lines from the nodes "line_0"
 * to "line_4", and derives the wall positions in physics units (node units × 0.01). Update shifts
 * the road tile offset by the distance travelled, and Destroy disposes the node tree.
 */
using System;
using Pulse;
using Pulse.Components;
using Pulse.Events;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Play.PhysicsSystem;
using Box2D.XNA;

namespace BelviRen.Play
{
    public class Background : ICollidable
    {
        /// <summary>
        /// Far end of each wall line: the walls run from y = 0 down to this large negative y, so
        /// they stay in place all along the track.
        /// </summary>
        const float BorderSize = -1000000.0f;
        
        /// <summary>
        /// A lane line's world X position and width, in node units, as read from the scene.
        /// </summary>
        public struct Line
        {
            public float Position;
            public float Width;
        }
        public static readonly int LinesCount = 5;
        readonly Line[] _lines = new Line[LinesCount];
        Node _node;
        TileNode _road;
        Body _left;
        Body _right;
        float _leftBorder;
        float _rightBorder;

        Node _splashNode;
        Node _fireAnimNode;

        public Line GetLine(int index)
        {
            return _lines[index];
        }

        public float Left { get { return _leftBorder; } }
        public float Right { get { return _rightBorder; } }

        public void Create(NodesFactory nodesFactory, Physics physics)
        {
            // create nodes
            _node = nodesFactory.CreateLevelNode();
            _fireAnimNode = nodesFactory.CreateFireNode();
            _splashNode = nodesFactory.CreateLevelSplashNode();
            _splashNode.DrawOrder = int.MaxValue;
            _fireAnimNode.DrawOrder = int.MaxValue;
            _node.AddChild(_splashNode);
            _node.AddChild(_fireAnimNode);
            // Runs before the lines are measured below, so WorldPosition and BoundingRect reflect
            // the freshly built tree.
            _node.Update(new GameTime(TimeSpan.Zero, TimeSpan.Zero));
            _road = _node.FindById<TileNode>("road");
            // get lines
            for (int i = 0; i < LinesCount; ++i)
            {
                // FindById's result is used without a null check, so a scene missing any "line_i"
                // node fails here.
                var n = _node.FindById(string.Format("line_{0}", i));
                _lines[i] = new Line { Position = n.TransformModel.WorldPosition.X, Width = n.BoundingRect.Width };
            }
            // The walls go at the outer edge of the first line and the far edge of the last, in
            // physics units; e.g. line_0 at X = 120 gives a left wall at 1.2, and a last line at X
            // = 480 with width 60 gives a right wall at 5.4.
            _leftBorder = _lines[0].Position * 0.01f;
            _rightBorder = (_lines[LinesCount - 1].Position + _lines[LinesCount - 1].Width) * 0.01f;
            // create physics borders
            var bodyDef = new BodyDef { type = BodyType.Static };
            _left = physics.CreateBody(bodyDef);
            // The user data lets collision handling map hits on either wall back to this object.
            _left.SetUserData(this);
            _right = physics.CreateBody(bodyDef);
            _right.SetUserData(this);
            // One FixtureDef serves both walls: zero friction and 0.4 restitution, so bodies
            // bounce off the walls.
            var borderFixture = new FixtureDef
            {
                shape = physics.CreateLine(new Vector2D(_leftBorder, 0), new Vector2D(_leftBorder, BorderSize)), 
                friction = 0, restitution = 0.4f
            };
            _left.CreateFixture(borderFixture);
            // The shape is swapped only after the left fixture exists, so the right wall reuses
            // the same friction and restitution.
            borderFixture.shape = physics.CreateLine(new Vector2D(_rightBorder, 0), new Vector2D(_rightBorder, BorderSize));
            _right.CreateFixture(borderFixture);
        }

        public void EnableFire(bool enable)
        {
            // The fire node's state machine plays on "anim" and returns to rest on "default".
            string newState = enable ? "anim" : "default";
            _fireAnimNode.StateMachine.SendEvent(new ParamEvent<string>(newState));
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
            // The travelled distance becomes the road tile's vertical offset, which scrolls the
            // road texture.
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

        /// <summary>
        /// The walls need no reaction of their own to collisions.
        /// </summary>
        public void OnCollide(ICollidable other, Vector2D normal)
        {	
        }
    }
}
