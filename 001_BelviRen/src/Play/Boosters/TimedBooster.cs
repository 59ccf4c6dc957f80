/*
 * Base for boosters that run on a countdown. Create stores the duration and looks up the ending
 * animation state ("<state>_2", or "empty" for the double-shot types) and its length in seconds.
 * ConnectImpl and Prolong set the remaining time, and UpdateImpl counts it down. The booster
 * enters its ending phase when the remaining time reaches the animation length and finishes at
 * zero. InfinityFlag blocks both the ending phase and IsFinished.
 */
using Pulse;
using Pulse.Actions.Interval;
using Pulse.Events;
using Pulse.Fsm;
using System;

namespace BelviRen.Play.Boosters
{
    abstract class TimedBooster : Booster
    {
        protected enum State
        {
            Normal,
            Deccelerating
        }

        /// <summary>
        /// When set, the booster never enters its ending phase and never reports finished.
        /// </summary>
        protected bool InfinityFlag;
        protected float _duration;
        protected float _deacceleration;
        protected float _time;
        bool _finished;
        protected State _state;
        float _stateTime;
        int _deaccelerationDuration;
        string _deaccelerationStateName;

        protected TimedBooster(Type type)
            : base(type)
        {
        }

        public override bool IsFinished
        {
            get { return _finished && !InfinityFlag; }
        }

        protected void Create(NodesFactory nodesFactory, float duration)
        {
            _duration = duration;
            Create(nodesFactory);
            if (BoosterType != Type.Doubleshot && BoosterType != Type.SuperDoubleshot)
            {
                // e.g. Magnet gives "magnet_2".
                _deaccelerationStateName = States[(int)BoosterType] + "_2";
            }
            else
            {
                _deaccelerationStateName = "empty";
            }
            var deaccelerationState = _node.StateMachine.FindStateById<BaseState>(_deaccelerationStateName);
            // If the state is missing, the ending length stays 0, so the ending phase starts at
            // zero remaining time.
            if (deaccelerationState != null)
            {
                // The action duration is in milliseconds, and integer division truncates, e.g.
                // 1500 gives 1.
                _deaccelerationDuration = ((AbstractIntervalAction)deaccelerationState.EnterAction).Duration / 1000;
            }
        }

        protected override void UpdateImpl(GameTime time)
        {
            _time -= (float)time.ElapsedTime.TotalSeconds;
            UpdateState();
        }

        public override void Prolong()
        {
            // Prolong with no argument restores the full configured duration.
            Prolong(_duration * _durationMultiplier);
        }

        public virtual void Prolong(float duration)
        {
            // Only extends: e.g. with 3 s left, Prolong(10) resets to 10 and replays the normal
            // state, while Prolong(2) is ignored.
            if (_time < duration)
            {
                _time = duration;
                SwithToState(State.Normal);
                _node.StateMachine.SendEvent(new ParamEvent<string>(States[(int)BoosterType]));
            }
        }

        protected override void ConnectImpl()
        {
            base.ConnectImpl();
            Prolong(_duration * _durationMultiplier);
        }

        protected void UpdateState()
        {
            switch (_state)
            {
                case State.Normal:
                    // Compared against whole seconds, so the ending animation starts early enough
                    // to finish by zero.
                    if (_time <= _deaccelerationDuration && !InfinityFlag)
                    {
                        SwithToState(State.Deccelerating);
                        _node.StateMachine.SendEvent(new ParamEvent<string>(_deaccelerationStateName));
                    }
                    break;
                case State.Deccelerating:
                    if (_time <= 0)
                    {
                        // _finished is never cleared, so later Prolong calls restart the animation
                        // but IsFinished stays true unless InfinityFlag is set.
                        _finished = true;
                    }
                    break;
            }
        }

        void SwithToState(State state)
        {
            _state = state;
            _stateTime = 0;
        }
    }
}
