/*
 * One explosion effect. Create takes a node from the factory and wraps it in a
 * ReferenceModelSceneObject used for positioning. It sends the state event for the chosen Size and
 * subscribes to that state's enter action finishing, which sets IsFinished. Explode positions the
 * wrapper next to a target node with a random spin, Move shifts it, and Update and Draw go through
 * the wrapper. Destroy detaches and disposes the wrapper, unsubscribes, and returns the node to
 * the factory.
 */
using Pulse;
using Pulse.Actions.Interval;
using Pulse.Events;
using Pulse.Fsm;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Utils;

namespace BelviRen.Play
{
    public class Explosion
    {
        public enum Size
        {
            Small,
            Player,
            Big,
            EnemySmall,
            GusTrack,
            MoneyTrack,
            Empty,
            Tank,
            Jeep,
            Drone,
        }

        /// <summary>
        /// Indexed by Size, so the entries must stay in enum order; for example, Player maps to
        /// "big" and Big to "big_2_exp".
        /// </summary>
        private static readonly string[] States =
        {
            "small", "big","big_2_exp","enemySmall","gus_truck","moneyTruck","empty","bigTankExplotion","enemyJeep", "helicopter"
        };

        private Node _node;
        private NodesFactory _nodesFactory;

        private Vector2D _diff;
        private bool _finished;

        private AbstractState _state;

        private ReferenceModelSceneObject _referenceNode;

        public Explosion()
        {
        }

        public bool IsFinished
        {
            get { return _finished; }
        }

        public float Duration
        {
            get
            {
                // Returns 0 when the enter action is not an interval action.
                var action = _state.EnterAction as AbstractIntervalAction;
                return action != null ? action.Duration : 0;
            }
        }

        public void Create(NodesFactory nodesFactory, Size size)
        {
            _nodesFactory = nodesFactory;
            _node = nodesFactory.CreateExplosionNode();

            _referenceNode = new ReferenceModelSceneObject(_node.Game, _node.ContentManager);
            _referenceNode.AddChild(_node);

            string stateName = States[(int) size];
            _node.StateMachine.SendEvent(new ParamEvent<string>(stateName));
            // The state must exist: the next line, Duration and Destroy all dereference _state.
            _state = _node.StateMachine.FindStateById(stateName);

            _state.EnterAction.Done += StateMachineOnEntered;
        }

        private void StateMachineOnEntered()
        {
            _finished = true;
        }

        public void Destroy()
        {
            // The node is detached from the wrapper before the wrapper is disposed and before the
            // node goes back to the factory.
            _referenceNode.RemoveAllChildren();
            _referenceNode.Dispose();

            _state.EnterAction.Done -= StateMachineOnEntered;

			_nodesFactory.DestroyExplosionNode(_node);
            _node = null;
        }

        public void Explode(Node node)
        {
            Node body = GetBody(node);
            Vector2D bodycellOffset = new Vector2D(0, 0);

            // Random rotation of up to 360 degrees for variety between explosions.
            _node.TransformModel.Angle = (float) RandomGenerator.GetDouble()*360;
            // Half the body's size: a 40 by 20 body gives _diff (20, 10), added to the target
            // node's position.
            _diff = new Vector2D(body.BoundingRect.Size.Width*0.5f, body.BoundingRect.Size.Height*0.5f) + bodycellOffset;
            _referenceNode.TransformModel.Position = node.TransformModel.Position + _diff;
        }

        public void Move(Vector2D offset)
        {
            _referenceNode.TransformModel.Position += offset;
        }

        public void Update(GameTime time)
        {
            _referenceNode.Update(time);
        }

        public void Draw(GameTime time, Batcher batcher)
        {
            _referenceNode.Draw(time, batcher);
        }

        private Node GetBody(Node node)
        {
            // Falls back to the node itself when it has no child with id "body".
            Node body = node.FindById("body");

            return body ?? node;
        }
    }
}
