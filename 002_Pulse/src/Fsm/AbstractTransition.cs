/*
 * Base for state-machine transitions that run an optional action when triggered and report
 * Finished or Interrupted. The SourceState setter moves the transition between source states'
 * transitions collections, and the target state is fixed at construction. DoTrigger calls the
 * OnTrigger hook and raises Triggered. With no Action it finishes at once; otherwise DoFinish is
 * hooked to the action's Done event and runs when the action completes. DoInterrupt unhooks and
 * ends a running action so that a later Done no longer reports Finished.
 */
using System;
using System.Threading;
using Pulse.Actions;
using Pulse.Events;

namespace Pulse.Fsm
{
	public abstract class AbstractTransition
	{
		#region Private fields

		private readonly Lazy<ActionActivator> _lazyActivator;
		private readonly AbstractState _targetState;
		private BaseState _sourceState;

		#endregion

		#region Public fields

		public AbstractAction Action;
		public String Id;

		#endregion

		#region Events

		public event Action<Event> Triggered;
		public event Action Finished;
		public event Action Interrupted;

		#endregion

		#region Public properties

		public BaseState SourceState
		{
			get
			{
				return _sourceState;
			}

			set
			{
				if (value != _sourceState)
				{
					if (_sourceState != null)
					{
						_sourceState.transitions.Remove (this);
					}

					if (value != null)
					{
						value.transitions.Add (this);
					}

					_sourceState = value;
				}
			}
		}

		public AbstractState TargetState
		{
			get { return _targetState; }
		}

		#endregion

		#region Constructors

		protected AbstractTransition (AbstractState targetState)
		{
			_lazyActivator = new Lazy<ActionActivator> (delegate
		    {
                // _sourceState is read only when first needed, so a source state must be set
                // before the first trigger that has an Action. The pulse then comes from that
                // source state's hierarchy.
                return new ActionActivator (_sourceState.FramePulse); 
            }, LazyThreadSafetyMode.None);
			_targetState = targetState;
		}

		protected AbstractTransition (AbstractState targetState, BaseState sourceState) : this(targetState)
		{
			SourceState = sourceState;
		}

		#endregion

		#region Public methods

		public virtual void Reset ()
		{
		}

		public void DoTrigger (Event e)
		{
			if (Action != null)
			{
				ActionActivator activator = _lazyActivator.Value;
				activator.Action = Action;

				activator.Start ();
                // Here Finished is raised later, from the action's Done event, while Triggered
                // still fires right after the start.
                activator.Action.Done += this.DoFinish;

                OnTrigger(e);

                if (Triggered != null)
                {
                    Triggered(e);
                }
			}
			else
			{
                OnTrigger(e);

                if (Triggered != null)
                {
                    Triggered(e);
                }

				// Without an action the transition completes within the same call, after
				// Triggered.
				DoFinish ();
			}
		}
		
		public void DoInterrupt()
		{
			if (_lazyActivator.IsValueCreated)
			{
				ActionActivator activator = _lazyActivator.Value;
				
				if (activator.Action != null)
				{
                    // The handler is removed first, so a Done raised by this action afterwards no
                    // longer reaches DoFinish.
                    activator.Action.Done -= DoFinish;
					activator.End();
				}
			}
			
			OnInterrupted();
			
			if (Interrupted != null)
			{
				Interrupted();
			}
		}

        public void DoFinish()
        {
            if (_lazyActivator.IsValueCreated)
            {
                ActionActivator activator = _lazyActivator.Value;
                
                if (activator.Action != null)
                {
                    // Unhooking here limits each Done subscription to one DoFinish call, and the
                    // next DoTrigger subscribes again.
                    activator.Action.Done -= this.DoFinish;
                }
            }

            OnFinished();
            
            if (Finished != null)
            {
                Finished();
            }
        }
		#endregion

		#region Abstract methods

        public abstract bool EventTest(Event e);
        
        protected virtual void OnTrigger(Event e) {}

        protected virtual void OnFinished() {}
		
		protected virtual void OnInterrupted() {}

		#endregion
	}
}
