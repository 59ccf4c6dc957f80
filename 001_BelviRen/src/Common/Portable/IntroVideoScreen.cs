/*
 * Plays an intro video built from a menu node tree and reports how it ended through a task. Play
 * builds the node, hooks the "skipBtn" button and looks up the "anim" state. Its task ends false
 * when there is no factory or no video description, and true otherwise. Each frame the host calls
 * Update, which disposes the nodes and completes the task once the animation's enter action is
 * done or playback has stopped; Draw and SendEvent forward to the node and to the visible skip
 * button.
 */
using System.Linq;
using System.Threading.Tasks;
using Pulse;
using Pulse.Events;
using Pulse.Fsm;
using Pulse.Graphics.Batching;
using Pulse.Scene;
using BelviRen.Menu;
using BelviRen.Social.Network.Api.Common.Dto;

namespace BelviRen.Common.Portable
{
	public class IntroVideoScreen : IIntroVideoScreen
	{
		private readonly MenuNodesFactory _menuNodesFactory;
		private Node _videoNode;
		private ButtonNode _skipButton;
		private AbstractState _videoAnimState;
		private TaskCompletionSource<bool> _videoTaskSource;
		public bool IsPlaying { get; set; }

		public IntroVideoScreen(MenuNodesFactory menuNodesFactory)
		{
			_menuNodesFactory = menuNodesFactory;
		}

		public Task<bool> Play()
		{
			// With no factory nothing can be built, so an already-completed false task is
			// returned.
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

			var videoNode = _videoNode.FindByType<VideoFrameNode>().First();
			// A video frame with no description disposes the nodes at once and ends the task
			// false, leaving IsPlaying false.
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
			// Skip only ends the task; the nodes are disposed on the next Update, because
			// IsPlaying is now false.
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

			_videoNode?.Update(time);
		}

		private bool IsVideoFinished()
		{
			// Because && binds tighter than ||, this is true when playback has stopped, or when
			// the anim state's enter action is done while the node still exists.
			return _videoAnimState != null && _videoAnimState.EnterAction.IsDone && _videoNode != null || !IsPlaying;
		}

		public void Draw(GameTime time, Batcher batcher)
		{
			_videoNode?.Draw(time, batcher);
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
