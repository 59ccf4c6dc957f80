/*
 * Plays one explosion animation. Create takes a node from the factory, wraps it in a reference
 * scene object and switches its state machine to the state chosen by Size. Explode centres it on a
 * target node, and Move, Update and Draw act through the wrapper. When the state's enter action
 * finishes, IsFinished turns true, and Destroy then returns the node to the factory.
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
			Drone
		}

		/// <summary>
		/// Indexed by the Size ordinal, so its order and count must match the enum's ten members;
		/// Player maps to "big" and Big to "big_2_exp".
		/// </summary>
		static readonly string[] States = new string[] {"small", "big", "big_2_exp", "enemySmall", "gus_truck", "moneyTruck", "empty", "bigTankExplotion", "enemyJeep", "helicopter"};

		private Node _node;

		private NodesFactory _nodesFactory;

		private Vector2D _diff;
		
		private bool _finished;
		
		private AbstractState _state;

		private ReferenceModelSceneObject _referenceNode;

		public bool IsFinished
		{
			get { return _finished; }
		}

		public float Duration
		{
			get
			{
				// Gives zero when the chosen state's enter action is not an interval action.
				var interval = _state.EnterAction as AbstractIntervalAction;
				return interval != null ? interval.Duration : 0;
			}
		}

		public void Create(NodesFactory nodesFactory, Size size)
		{
			_nodesFactory = nodesFactory;
			_node = nodesFactory.CreateExplosionNode();

			_referenceNode = new ReferenceModelSceneObject(_node.Game, _node.ContentManager);
			_referenceNode.AddChild(_node);

			var state = States[(int) size];

			// The event switches the state machine first; the same id then finds that state so its
			// enter action's Done can set IsFinished.
			_node.StateMachine.SendEvent(new ParamEvent<string>(state));
			_state = _node.StateMachine.FindStateById(state);
            _state.EnterAction.Done += StateMachineOnEntered;
		}

		private void StateMachineOnEntered()
		{
			_finished = true;
		}

		public void Destroy()
		{
			_referenceNode.RemoveAllChildren();
			_referenceNode.Dispose();

            _state.EnterAction.Done -= StateMachineOnEntered;

			_nodesFactory.DestroyExplosionNode(_node);
			_node = null;
		}

		public void Explode(Node node)
		{
			var explode = GetBody(_node);

			var parent = GetBody(node);

            var diff = Vector2D.Zero;

			_node.TransformModel.Angle = (float) RandomGenerator.GetDouble()*360;

			// Offset is half the target body's bounding size, so a 40×20 body at (100, 50) puts
			// the explosion at (120, 60).
			_diff = new Vector2D(parent.BoundingRect.Size.Width*0.5f, parent.BoundingRect.Size.Height*0.5f) + diff;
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

		Node GetBody(Node node)
		{
			// Uses a child with id "body" when one exists, otherwise the node itself.
			var body = node.FindById("body");

			return body ?? node;
		}
	}
}
