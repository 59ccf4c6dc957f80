/*
 * Plays an animated splash scene and raises Exit once the animation has reached its final state
 * and a given loading task has completed. Create loads the scene and chains its states: entering
 * "connect" leads on to "statick", and when the enter action of "statick" finishes, the animation
 * counts as done. Start then triggers "connect". Update must run each frame to advance the scene,
 * drop the finished loading task and fire Exit, which it raises only once.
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
    public class AnimatedSplashScreen : ILoginScreen, IDisposable
    {
        public event Action Exit = () => { };
        public event Action Connect = () => { };

        private Task _loadingTask;
        private Node _node;
        private Node _stateMachineHolder;

        private bool _hasExited;
        private bool _isFinished;

        public AnimatedSplashScreen()
        {
        }
        public void Create(Game game, IContentManager contentManager, Task loadingTask)
        {
            _loadingTask = loadingTask;
            _node = contentManager.Load<Node>("screenNode.anim.scene");
            _stateMachineHolder = _node.FindById<Node>("nodeanim");

            var connecting = _stateMachineHolder.StateMachine.FindStateById<BaseState>("connect");
            connecting.EnterAction.Done += () => _stateMachineHolder.StateMachine.SendEvent(new ParamEvent<string>("statick"));

            BaseState state1 = _stateMachineHolder.StateMachine.FindStateById<BaseState>("statick");
            state1.EnterAction.Done += Hide;
            _node.TransformModel.Position = Vector2D.Zero;
            _node.Initialize();
        }

        public bool IsFinished()
        {
            // A null loading task counts as done, so with no task only the animation decides.
            return _isFinished && _loadingTask == null;
        }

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

            if (_loadingTask != null && _loadingTask.IsCompleted) 
            {
                // Clearing the finished task is what lets IsFinished return true.
                _loadingTask = null;
            }

            if (IsFinished() && !_hasExited)
            {
                Exit();
                // Setting _hasExited keeps Exit from being raised again on later frames.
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
