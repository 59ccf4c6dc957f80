/*
 * Plays an intro video as a scene node and reports through a task how it ended. Play builds the
 * node from the menu factory, hooks its skip button and looks up the "anim" state. The host must
 * then call Update and Draw each frame and pass input in through SendEvent. Update treats the
 * video as finished once that state's enter action is done or once IsPlaying is false. It then
 * disposes the node and resolves the task with true, so a skip only clears IsPlaying and the next
 * Update does the cleanup.
 */
using System;
using System.Threading.Tasks;
using BelviRen.Menu;
using Pulse;
using Pulse.Events;
using Pulse.Fsm;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using System.Linq;

namespace BelviRen.Common.Portable
{
    public class IntroVideoScreen : IIntroVideoScreen, IDisposable
    {
        private readonly MenuNodesFactory _menuNodesFactory;
        private Node _videoNode;
        private ButtonNode _skipButton;
        private AbstractState _videoAnimState;
        /// <summary>
        /// Resolved once per Play: false when the factory is missing or there is no video, true
        /// after the video ends or is skipped; TrySetResult turns later calls into no-ops.
        /// </summary>
        private TaskCompletionSource<bool> _videoTaskSource;

        public IntroVideoScreen(MenuNodesFactory menuNodesFactory)
        {
            _menuNodesFactory = menuNodesFactory;
        }

        public bool IsPlaying { get; set; }

        public Task<bool> Play()
        {
            if (_menuNodesFactory == null)
            {
                return Task.FromResult(false);
            }

            _videoTaskSource = new TaskCompletionSource<bool>();
            _videoNode = _menuNodesFactory.CreateIntroVideoNode();
            _skipButton = _videoNode.FindById<ButtonNode>("skipBtn");
            _skipButton.Clicked += Skip;

            _videoAnimState = _videoNode.StateMachine.FindStateById("anim");
            _videoNode.Initialize();

            // Only the first VideoFrameNode is checked; a null description disposes the nodes at
            // once and answers false.
            var videoNode = _videoNode.FindByType<VideoFrameNode>().First();
            if (videoNode.VideoDescription == null)
            {
                CleanNodes();
                _videoTaskSource.TrySetResult(false);
            }
            else
            {
                IsPlaying = true;
            }
            return _videoTaskSource.Task;
        }

        private void Skip()
        {
            IsPlaying = false;
            _videoTaskSource.TrySetResult(true);
        }

        public void Update(GameTime time)
        {
            if (IsVideoFinished())
            {
                IsPlaying = false;
                CleanNodes();
                _videoTaskSource.TrySetResult(true);
            }
            if (_videoNode != null)
            {
                _videoNode.Update(time);
            }
        }

        private bool IsVideoFinished()
        {
            // Evaluated as (state found and its enter action done and node present) || !IsPlaying,
            // so this returns true whenever IsPlaying is false.
            return _videoAnimState != null
                && _videoAnimState.EnterAction.IsDone
                && _videoNode != null || !IsPlaying;
        }

        public void Draw(GameTime time, Batcher batcher)
        {
            if (_videoNode != null)
            {
                _videoNode.Draw(time, batcher);
            }
        }

        public void SendEvent(Event e)
        {
            if (_skipButton != null && !_skipButton.Hidden)
            {
                _skipButton.SendEvent(e);
            }
        }

        public void Dispose()
        {
            CleanNodes();
        }

        private void CleanNodes()
        {
            if (_videoNode != null)
            {
                _videoNode.Dispose();
                _videoNode = null;
            }
            _videoAnimState = null;
        }
    }
}
