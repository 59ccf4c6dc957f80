/*
 * Runs an AbstractAction from a frame pulse. Start calls Begin and subscribes a handler to
 * FramePulsate. Each pulse then calls Step with the frame time until Step returns true or Stop
 * unsubscribes. Setting Action stops whatever is running first.
 */
using System;

namespace Pulse.Actions
{
  public class ActionActivator
  {
    private readonly IFramePulse _pulse;
    private AbstractAction _action;
    private bool _started;
    private bool _firstUpdate;
    
    private WeakEventHandler<IFramePulse,ActionActivator,float> _eventHandler;

    public ActionActivator(IFramePulse pulse) : this(pulse, null)
    {
    }

    public ActionActivator(IFramePulse pulse, AbstractAction action)
    {
      _pulse = pulse;
      _action = action;
    }

    public AbstractAction Action
    {
      get { return _action; }
      set
      {
        Stop();
        _action = value;
      }
    }

    public void Start()
    {
      if (!_started && _action != null)
      {
        _action.Begin();
        // The handler is built by WeakEventHandler.Make with two callbacks: one forwards each
        // pulse to OnUpdate, the other detaches the handler from FramePulsate.
        _eventHandler = WeakEventHandler.Make<IFramePulse, ActionActivator, float> (_pulse, this,
          (s, t) => s.OnUpdate (t),
          (s,e) => s.FramePulsate -= e);

        _pulse.FramePulsate += _eventHandler;
        _firstUpdate = true;
        _started = true;
      }
    }

    public bool Started { get { return _started; } }

    public bool Pause {
      get;
      set;
    }

    public void Stop()
    {
      if (_started)
      {
        _pulse.FramePulsate -= _eventHandler;
        _started = false;
      }
    }

    /// <summary>
    /// End calls _action.End without a null check, so an action must be set before calling it.
    /// </summary>
    public void End()
    {
      _action.End();
      Stop();
    }
    
    protected void OnUpdate(float frameTime)
    {
      if (_started && !Pause)
      {
        float delta = 0;
        // The first pulse after Start steps with zero, so that pulse's frame time is never applied
        // to the action.
        if (_firstUpdate)
        {
          _firstUpdate = false;
        }
        else
        {
          delta = frameTime;
        }

        // A true result ends the run. Stop only unsubscribes; it does not call End.
        if (_action.Step(delta))
        {
          Stop();
        }
      }
    }
  }
}
