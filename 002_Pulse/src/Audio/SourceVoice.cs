/*
 * Base for a playable voice bound to one PCM format, running a small state machine. The allowed
 * moves are Stopped to Played, Played to Paused, Paused back to Played, and Played or Paused to
 * Stopped. Each public call takes the voice's lock and checks the state. Only on an allowed move
 * does it update the state and call the subclass hook, so repeated or out-of-order calls do
 * nothing.
 */
using System;

namespace Pulse.Audio
{
	public abstract class SourceVoice : AudioVoice
	{
		protected readonly object LockObject = new object();
		private SourceVoiceState _state;

		public readonly PcmFormat Format;

		public event Action BufferEnd;

		protected SourceVoice(AudioDevice device, PcmFormat format)
			: base(device)
		{
			Format = format;
			_state = SourceVoiceState.Stopped;
		}

		public SourceVoiceState State
		{
			get
			{
				return _state;
			}
		}

		/// <summary>
		/// Enqueueing isn't state-checked; a buffer can be queued in any state.
		/// </summary>
		public void EnqueBuffer(AudioBuffer buffer)
		{
			lock (LockObject)
			{
				DoEnqueBuffer(buffer);
			}
		}

		public void Play()
		{
			lock (LockObject)
			{
				if (State == SourceVoiceState.Stopped)
				{
					_state = SourceVoiceState.Played;
					DoPlay();
				}
			}
		}

		public void Pause()
		{
			lock (LockObject)
			{
				if (State == SourceVoiceState.Played)
				{
					_state = SourceVoiceState.Paused;
					DoPause();
				}
			}
		}

		public void Resume()
		{
			lock (LockObject)
			{
				if (State == SourceVoiceState.Paused)
				{
					_state = SourceVoiceState.Played;
					DoResume();
				}
			}
		}

		public void Stop()
		{
			lock (LockObject)
			{
				if (State == SourceVoiceState.Played || State == SourceVoiceState.Paused)
				{
					_state = SourceVoiceState.Stopped;
					DoStop();
				}
			}
		}

		/// <summary>
		/// Subclasses call this when a queued buffer finishes. The handler is copied first so an
		/// unsubscribe between the check and the call can't leave it null.
		/// </summary>
		protected void DoBufferEnd()
		{
			Action handler = BufferEnd;
			if (handler != null)
			{
				handler();
			}
		}

		protected abstract void DoEnqueBuffer(AudioBuffer buffer);

		protected abstract void DoPlay();

		protected abstract void DoPause();

		protected abstract void DoResume();

		protected abstract void DoStop();
	}
}
