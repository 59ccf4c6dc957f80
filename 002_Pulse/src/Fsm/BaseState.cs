using System;
using System.Collections.Generic;
using Pulse.Events;

namespace Pulse.Fsm
{
	/// <summary>
	/// A state with child states and the transitions that leave it. The root of a machine is
	/// started with Start; events sent to an entered state go down to its active children first,
	/// then the transitions of its active children are tested, and the first whose test passes
	/// moves to its target. A transition with an action enters its target (DoEntering) at once
	/// and completes the entry (DoEnter and the target's own children) when the action is done.
	/// </summary>
	public abstract class BaseState : AbstractState, IEventListener
	{
		internal readonly List<AbstractTransition> transitions = new List<AbstractTransition>();

		readonly List<KeyValuePair<AbstractTransition, Action>> _running = new List<KeyValuePair<AbstractTransition, Action>>();
		State _state;

		protected BaseState(int capacity) : base(null, capacity)
		{
		}

		public bool BlockEvents { get; set; }

		public IReadOnlyList<AbstractState> Children
		{
			get { return children.All; }
		}

		public IReadOnlyList<AbstractTransition> Transitions
		{
			get { return transitions; }
		}

		public void AddTransition(AbstractTransition transition)
		{
			transition.SourceState = this;
		}

		/// <summary>
		/// Enters this state and its initial children; does nothing while running.
		/// </summary>
		public void Start()
		{
			if (_state == State.NotRunning)
			{
				_state = State.Running;
				Enter(this, null);
			}
		}

		/// <summary>
		/// Exits everything that is entered, then starts again.
		/// </summary>
		public void Restart()
		{
			if (_state == State.Running)
			{
				Exit(this, null);
				_state = State.NotRunning;
			}
			Start();
		}

		/// <summary>
		/// Ignored while blocked or while this state is not entered.
		/// </summary>
		public void SendEvent(Event e)
		{
			if (!BlockEvents && Status != StateStatus.Exited)
				ProcessEvent(e);
		}

		/// <summary>
		/// The children that are entered now.
		/// </summary>
		protected abstract IEnumerable<AbstractState> ActiveChildren { get; }

		public IEnumerable<AbstractState> GetActiveStates()
		{
			return ActiveChildren;
		}

		/// <summary>
		/// Enters the children a newly entered state starts with.
		/// </summary>
		protected abstract void EnterChildren(Event e);

		protected virtual void ProcessEvent(Event e)
		{
			foreach (var child in new List<AbstractState>(ActiveChildren))
			{
				var state = child as BaseState;
				if (state == null)
					continue;
				state.SendEvent(e);
				foreach (var transition in state.transitions.ToArray())
				{
					if (transition.EventTest(e))
					{
						Fire(transition, e);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Replaces the transition's source with its target among this state's active children.
		/// </summary>
		protected abstract void Replace(AbstractState source, AbstractState target);

		void Fire(AbstractTransition transition, Event e)
		{
			var source = transition.SourceState;
			var target = transition.TargetState;
			Interrupt(source);
			Exit(source, e);
			Replace(source, target);
			target.DoEntering(e);
			Action finished = null;
			finished = () =>
			{
				transition.Finished -= finished;
				_running.RemoveAll(r => r.Key == transition);
				CompleteEnter(target, null);
			};
			_running.Add(new KeyValuePair<AbstractTransition, Action>(transition, finished));
			transition.Finished += finished;
			transition.DoTrigger(e);
		}

		/// <summary>
		/// Stops a transition still running into the given child, so it never completes the entry.
		/// </summary>
		void Interrupt(AbstractState target)
		{
			foreach (var running in _running.ToArray())
			{
				if (running.Key.TargetState == target)
				{
					_running.Remove(running);
					running.Key.Finished -= running.Value;
					running.Key.DoInterrupt();
				}
			}
		}

		static void Enter(AbstractState state, Event e)
		{
			state.DoEntering(e);
			CompleteEnter(state, e);
		}

		/// <summary>
		/// The second half of entering: DoEnter, fresh transitions, the children; an entered final
		/// state reports finish up the chain.
		/// </summary>
		static void CompleteEnter(AbstractState state, Event e)
		{
			state.DoEnter(e);
			var baseState = state as BaseState;
			if (baseState != null)
			{
				foreach (var transition in baseState.transitions)
					transition.Reset();
				baseState.EnterChildren(e);
			}
			else
			{
				state.DoFinish();
			}
		}

		internal static void EnterChild(AbstractState state, Event e)
		{
			Enter(state, e);
		}

		/// <summary>
		/// Exits the entered children first, interrupting a transition still running into one of
		/// them, then the state itself.
		/// </summary>
		static void Exit(AbstractState state, Event e)
		{
			var baseState = state as BaseState;
			if (baseState != null)
			{
				foreach (var child in new List<AbstractState>(baseState.ActiveChildren))
				{
					baseState.Interrupt(child);
					if (child.Status != StateStatus.Exited)
						Exit(child, e);
				}
			}
			state.DoExit(e);
		}

		protected override void OnEntering(Event e)
		{
		}

		protected override void OnEntered(Event e)
		{
		}

		protected override void OnExit(Event e)
		{
		}
	}

	/// <summary>
	/// One child at a time is active: the first child when entered, then whichever a transition
	/// moves to. Finished once the active child is a finished final state.
	/// </summary>
	public class ExclusiveState : BaseState
	{
		AbstractState _active;

		public ExclusiveState() : this(0)
		{
		}

		public ExclusiveState(int capacity) : base(capacity)
		{
		}

		protected override IEnumerable<AbstractState> ActiveChildren
		{
			get
			{
				if (_active != null)
					yield return _active;
			}
		}

		protected override void EnterChildren(Event e)
		{
			_active = children.All.Count > 0 ? children.All[0] : null;
			if (_active != null)
				EnterChild(_active, e);
		}

		protected override void Replace(AbstractState source, AbstractState target)
		{
			_active = target;
		}

		public override bool IsFinished()
		{
			return _active is FinalState && _active.IsFinished();
		}
	}

	/// <summary>
	/// All children are active together. Finished once every child is finished.
	/// </summary>
	public class ParallelState : BaseState
	{
		readonly List<AbstractState> _active = new List<AbstractState>();

		public ParallelState() : this(0)
		{
		}

		public ParallelState(int capacity) : base(capacity)
		{
		}

		protected override IEnumerable<AbstractState> ActiveChildren
		{
			get { return _active; }
		}

		protected override void EnterChildren(Event e)
		{
			_active.Clear();
			_active.AddRange(children.All);
			foreach (var child in _active.ToArray())
				EnterChild(child, e);
		}

		protected override void Replace(AbstractState source, AbstractState target)
		{
			_active[_active.IndexOf(source)] = target;
		}

		public override bool IsFinished()
		{
			if (_active.Count == 0)
				return false;
			foreach (var child in _active)
			{
				if (!child.IsFinished())
					return false;
			}
			return true;
		}
	}

	/// <summary>
	/// A state with no children that counts as finished while it is entered.
	/// </summary>
	public class FinalState : AbstractState
	{
		public FinalState() : base(null)
		{
		}

		public override bool IsFinished()
		{
			return Status == StateStatus.Entered;
		}

		protected override void OnEntering(Event e)
		{
		}

		protected override void OnEntered(Event e)
		{
		}

		protected override void OnExit(Event e)
		{
		}
	}
}
