/*
 * Base for boosters that last a set number of seconds. Create records the duration and reads how
 * long the node's deceleration state's enter action runs. ConnectImpl, and later Prolong, set the
 * remaining time, and each UpdateImpl counts it down and calls UpdateState. When the remaining
 * time falls to that animation length, the node is told to enter the deceleration state; at zero
 * the booster finishes. InfinityFlag blocks both the deceleration switch and IsFinished.
 */
using System;
using Pulse;
using Pulse.Actions.Interval;
using Pulse.Events;

namespace BelviRen.Play.Boosters
{
    abstract class TimedBooster : Booster
    {
        protected enum State
        {
            Normal,
            Deccelerating
        }

        protected bool InfinityFlag = false;

        protected float _duration; //seconds
        protected float _deacceleration; //seconds

        protected float _time;
        private bool _finished;

        protected State _state;
        private float _stateTime;
        /// <summary>
        /// Whole seconds: the enter action's Duration divided by 1000 using integer division, so
        /// 2500 becomes 2. It stays 0 when the state is not found.
        /// </summary>
        private int _deaccelerationDuration;

        private string _deaccelerationStateName;

        protected TimedBooster(Type type) : base(type)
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
            // Doubleshot and FirePower use the state name "empty"; every other type appends "_2"
            // to its entry in States.
            if (BoosterType != Type.Doubleshot && BoosterType != Type.FirePower)
            {
                _deaccelerationStateName = States[(int) BoosterType] + "_2";
            }
            else
            {
                _deaccelerationStateName = "empty";
            }

            // If no state has this id, _deaccelerationDuration stays 0 and deceleration starts
            // only when the time reaches 0.
            if (_node.StateMachine.FindStateById<Pulse.Fsm.BaseState>(_deaccelerationStateName) != null)
            {
                _deaccelerationDuration = ((AbstractIntervalAction)_node.StateMachine.FindStateById<Pulse.Fsm.BaseState>(_deaccelerationStateName).EnterAction).Duration/1000;
            }
        }

        protected override void UpdateImpl(GameTime time)
        {
            // _time holds the remaining seconds and may go below zero.
            _time -= (float)time.ElapsedTime.TotalSeconds;
            UpdateState();
        }

        public override void Prolong()
        {
            Prolong(_duration*_durationMultiplier);
        }

        public virtual void Prolong(float duration)
        {
            // Only ever lengthens the booster: a duration shorter than what is left is ignored.
            // Otherwise the timer is reset, the state returns to Normal and the node gets the
            // booster's main state event again.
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
            Prolong(_duration*_durationMultiplier);
        }

        protected void UpdateState()
        {
            switch (_state)
            {
                case State.Normal:
                    // For example, with a 2-second deceleration animation the switch happens once
                    // about 2 seconds remain, so the animation ends as the time runs out.
                    if (_time <= _deaccelerationDuration && !InfinityFlag)
                    {
                        SwithToState(State.Deccelerating);
                        _node.StateMachine.SendEvent(new ParamEvent<string>(_deaccelerationStateName));
                    }
                    break;
                case State.Deccelerating:
                    if (_time <= 0)
                    {
                        _finished = true;
                    }
                    break;
            }
        }

        private void SwithToState(State state)
        {
            _state = state;
            _stateTime = 0;
        }
    }
}
