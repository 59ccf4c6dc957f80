/*
 * Base for voices. It keeps the last volume set, starting at 1, and forwards each change to the
 * subclass. On explicit dispose it raises Disposed, which AudioDevice uses to drop its voices.
 */
using System;

namespace Pulse.Audio
{
	public abstract class AudioVoice : AudioObject
	{
		private float _volume;

		protected AudioVoice(AudioDevice device)
			: base(device)
		{
			_volume = 1f;
		}

		public event Action<AudioVoice> Disposed;

		public float Volume
		{
			get
			{
				return _volume;
			}
			set
			{
				_volume = value;
				SetVolume(_volume);
			}
		}

		protected abstract void SetVolume(float volume);

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The handler is copied first so an unsubscribe between the check and the call
				// can't leave it null.
				Action<AudioVoice> handler = Disposed;
				if (handler != null)
				{
					handler(this);
				}
			}
		}
	}
}
