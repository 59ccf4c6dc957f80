/*
 * Base node of a hierarchical state machine. Each state holds child states and a parent link, and
 * the ParentState setter keeps the parent's children collection in step. DoEntering, DoEnter and
 * DoExit each start or stop an optional action through one lazily created ActionActivator. Each
 * then calls the matching subclass hook, updates Status and raises its event. DoFinish raises
 * Finished when IsFinished holds and then walks up the parent chain, so every ancestor re-checks
 * its own completion.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Pulse.Actions;
using Pulse.Components;
using Pulse.Events;

namespace Pulse.Fsm
{
	public abstract class AbstractState
	{
		#region Private Fields
		
		private readonly Lazy<ActionActivator> _lazyActivator;

		private IFramePulse _framePulse;
		
		private BaseState _parentState;
		
		private StateStatus _stateStatus;
		
		#endregion

		#region Public Fields

		// Actions.
		public AbstractAction EnteringAction;
		
		public AbstractAction EnterAction;

		// Aux.
		public string Id;

		#endregion
		
		#region Protected Fields

		protected readonly ComponentCollection<AbstractState> children;
		
		#endregion

		#region Events
		
		public event Action Entering;
	
		public event Action Entered;

		public event Action Exited;
		
		public event Action Finished;
		
		#endregion
		
		#region Public Properties

		public IFramePulse FramePulse
		{
			get
			{
				IFramePulse framePulse = _framePulse;
				// The loop checks this state first and then each ancestor, stopping at the first
				// non-null pulse. When no state in the chain has one set, the result is null.
				for (AbstractState state = this; framePulse == null && state != null; framePulse = state._framePulse, state = state.ParentState){}
				return framePulse;
			}

			set { _framePulse = value; }
		}

		public BaseState ParentState
		{
			get
			{
				return _parentState;
			}

			set
			{
				// Moving to a new parent first removes this state from the old parent's children
				// with Deinitialize mode and then adds it to the new parent. Assigning null
				// detaches the state.
				if (value != _parentState)
				{
					if (_parentState != null)
					{
						_parentState.children.Remove(this, ComponentRemoveMode.Deinitialize);
					}

					if (value != null)
					{
						value.children.Add(this); 
					}

					_parentState = value;
				}
			}
		}

        public StateStatus Status { get { return _stateStatus; } }
    	#endregion
		
		#region Constructors
		
		protected AbstractState (BaseState parent, int capacity = 0)
		{
			ParentState = parent;
			
			// The activator is built on first use with whatever FramePulse resolves to at that
			// moment. LazyThreadSafetyMode.None takes no lock, so the first use must not race
			// across threads.
			_lazyActivator = new Lazy<ActionActivator> (delegate{
				return new ActionActivator(FramePulse);
			}, LazyThreadSafetyMode.None);
            
            children = new ComponentCollection<AbstractState> (capacity);
		}
		#endregion
		
		#region Public Methods
		
		#region Find state methods
		
		public AbstractState FindStateById(string id)
		{
			if (Id == id)
			{
				return this;
			}

			AbstractState found = null;

			// The search is depth-first and pre-order, and it returns the first state whose Id
			// equals id.
			IReadOnlyList<AbstractState> all = children.All;
			for (int i = 0, j = all.Count; i < j; i++)
			{
				found = all[i].FindStateById(id);
				if (found != null) break;
			}
			
			return found;
		}

		public T FindStateById<T>(string id) where T:class
		{
			return FindStateById(id) as T;
		}

		public List<T> FindAllStatesById<T>(string id) where T:class
		{
			var result = new List<T>();
			FindAllStatesById(id, result);
			return result;
		}
		
		public void FindAllStatesById<T>(string id, ICollection<T> collection) where T:class
		{
			// Unlike FindStateById, this collects every match in depth-first order, including this
			// state, and skips matches that are not of type T.
			if (Id == id && this is T)
			{
				collection.Add(this as T);
			}
			IReadOnlyList<AbstractState> all = children.All;
			for (int i = 0, j = all.Count; i < j; i++)
			{
				AbstractState found = all[i];
				found.FindAllStatesById(id, collection);
			}
		}
		
		#endregion
		
		public void DoEntering(Event e)
		{
			if (EnteringAction != null)
			{
				ActionActivator activator = _lazyActivator.Value;
				// Both actions share one activator, so EnterAction later takes over the Action
				// slot that EnteringAction held.
				activator.Action = EnteringAction; 
				activator.Start();

			}

            OnEntering(e);
			
			// Status changes only after OnEntering returns, so the hook still sees the previous
			// status.
			_stateStatus = StateStatus.Entering;
			
			if (Entering != null)
			{
				Entering();
			}
		}
		
		public void DoEnter(Event e)
		{
			if (EnterAction != null)
			{
                ActionActivator activator = _lazyActivator.Value;
                activator.Action = EnterAction; 
                activator.Start(); 
			}

            OnEntered(e);
			
			_stateStatus = StateStatus.Entered;
			
			if (Entered != null)
			{
				Entered();
			}
		}
		
		public void DoExit(Event e)
		{
			// If no action has ever run, the activator was never created and there is nothing to
			// stop. Otherwise only an action that is not yet done is ended.
			if (_lazyActivator.IsValueCreated)
			{
				ActionActivator activator = _lazyActivator.Value;
				
				if (activator.Action != null && !activator.Action.IsDone)
				{
					activator.End(); 
				}
			}
			
			OnExit(e);
			
			_stateStatus = StateStatus.Exited;
			
			if (Exited != null)
			{
				Exited();
			}
		}
		
		public void DoFinish()
		{
			if (this.IsFinished() && Finished != null)
			{
				Finished();
			}
			
			// Propagation happens whether or not this state finished, so each ancestor
			// re-evaluates its IsFinished.
			if (ParentState != null)
			{
				ParentState.DoFinish();
			}
		}
		
		public abstract bool IsFinished();

        protected abstract void OnEntering(Event e);

        protected abstract void OnEntered(Event e);

        protected abstract void OnExit(Event e);
		#endregion
	}
}
