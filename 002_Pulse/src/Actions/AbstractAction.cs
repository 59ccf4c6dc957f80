using System;
using Pulse.Actions.Interval;

namespace Pulse.Actions
{
  /// <summary>
  /// Something that runs over frames: Begin starts it, each Step advances it by a time in
  /// milliseconds until it reports done, and End finishes it at once. Done fires once per run,
  /// whether the action ran out or was ended.
  /// </summary>
  public abstract class AbstractAction
  {
    bool _isDone;
    float _elapsedTime;

    public event Action Done;

    public bool IsDone
    {
      get { return _isDone; }
    }

    public virtual void Begin()
    {
      _isDone = false;
      _elapsedTime = 0;
      OnBegin();
    }

    /// <summary>
    /// Returns true once the action is done; a done action ignores further steps.
    /// </summary>
    public bool Step(float delta)
    {
      if (!_isDone)
      {
        _elapsedTime += delta;
        if (Update(_elapsedTime, delta))
          Finish();
      }
      return _isDone;
    }

    /// <summary>
    /// Finishes an unfinished action: OnEnd brings it to its final state, then Done fires.
    /// </summary>
    public void End()
    {
      if (!_isDone)
      {
        OnEnd();
        Finish();
      }
    }

    /// <summary>
    /// Wraps the action as an interval action of the action's own length, so it can stand among
    /// interval actions.
    /// </summary>
    public IntervalAction AsInterval()
    {
      return new IntervalAction(this);
    }

    void Finish()
    {
      _isDone = true;
      if (Done != null)
        Done();
    }

    protected virtual void OnBegin()
    {
    }

    /// <summary>
    /// Advances the action by the time of this step, lastupdatetime; elapsedtime is the time
    /// since the action began. Returns true when it has run out.
    /// </summary>
    protected abstract bool Update(float elapsedtime, float lastupdatetime);

    protected virtual void OnEnd()
    {
    }
  }
}
