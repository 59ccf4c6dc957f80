/*
 * Plays a scene animation as the login splash and raises Exit once the animation has reached its
 * final state and the supplied loading task has completed. Create loads the scene and chains its
 * state machine: finishing "connect" moves to "statick", and finishing "statick" marks the
 * animation done. Start then triggers the chain, and Update drives it each frame.
 */
using System;
using System.Threading.Tasks;

using Pulse;
using Pulse.Components;
using Pulse.Content;
using Pulse.Events;
using Pulse.Fsm;
using Pulse.Graphics.Batching;
using Pulse.Scene;

namespace BelviRen
{
    public class AnimatedSplashScreen : ILoginScreen
    {
        private Task _loadingTask;

        private Node _node;
        private Node _stateMachineHolder;

        private bool _hasExited;

        private bool _isFinished;

        public void Create(Game game, IContentManager contentManager, Task loadingTask)
        {
            _loadingTask = loadingTask;

            _node = contentManager.Load<Node>("screenNode.anim.scene", null);
            _stateMachineHolder = _node.FindById<Node>("nodeanim");

            var connectState = _stateMachineHolder.StateMachine.FindStateById<BaseState>("connect");

            connectState.EnterAction.Done += () => { _stateMachineHolder.StateMachine.SendEvent(new ParamEvent<string>("statick")); };

            var staticState = _stateMachineHolder.StateMachine.FindStateById<BaseState>("statick");
            staticState.EnterAction.Done += Hide;

            _node.TransformModel.Position = Vector2D.Zero;

            _node.Initialize();
        }

        public event Action Exit = () => { };

        public bool IsFinished()
        {
            // A null loading task from Create counts as already loaded, so only the animation has
            // to end.
            return _isFinished && _loadingTask == null;
        }

        /// <summary>
        /// Touch input is ignored, so the splash cannot be skipped.
        /// </summary>
        public void SendEvent(AbstractTouchEvent e)
        {

        }

        public void Start()
        {
            _isFinished = false;

            _stateMachineHolder.StateMachine.SendEvent(new ParamEvent<string>("connect"));
        }

        private void Hide()
        {
            _isFinished = true;
        }

        public void Dispose()
        {
            if (_node != null)
            {
                _node.Dispose();
            }
        }

        public void Update(GameTime time)
        {
            if (_node != null)
            {
                _node.Update(time);
            }

            // Clearing the task here is what lets IsFinished report true, since it requires the
            // reference to be null.
            if (_loadingTask != null && _loadingTask.IsCompleted)
            {
                _loadingTask = null;
            }

            if (IsFinished() && !_hasExited)
            {
                Exit();
                // _hasExited is never reset, so Exit fires at most once per instance even if Start
                // is called again.
                _hasExited = true;
            }
        }

        public void Draw(GameTime time, Batcher batcher)
        {
            if (_node != null)
            {
                _node.Draw(time, batcher);
            }
        }
    }
}
