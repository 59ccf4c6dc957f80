/*
 * Pools source voices per PCM format under a cap and pauses or resumes all of them together.
 * AllocateSourceVoice reuses an idle voice from that format's queue or asks the subclass to create
 * one. FreeAudioVoice puts the voice back in its queue. A voice's Disposed event drops it from the
 * device's lists. _curSourcesCount counts voices that are handed out, not pooled ones. The pool
 * methods and Pause/Resume take LockObject around the lists, the map and that count.
 */
using System.Collections.Generic;

namespace Pulse.Audio
{
	/// <summary>
	/// Two formats are equal when channels, bit depth and sample rate all match, so voices of the
	/// same layout share one pool queue.
	/// </summary>
	internal class PcmFormatComparer : IEqualityComparer<PcmFormat>
	{
		public PcmFormatComparer()
		{
		}

		public bool Equals(PcmFormat x, PcmFormat y)
		{
			return x.Channels == y.Channels &&
				   x.Bits == y.Bits &&
				   x.SampleRate == y.SampleRate;
		}

		public int GetHashCode(PcmFormat obj)
		{
			// Equal formats always hash alike; (2 channels, 16 bits) and (16, 2) at the same rate
			// also collide, which only slows the lookup.
			return obj.Channels ^ obj.Bits ^ obj.SampleRate;
		}
	}

	public abstract class AudioDevice : Disposable
	{
		private static readonly PcmFormatComparer PcmFormatComparer = new PcmFormatComparer();
		/// <summary>
		/// Upper limit on voices handed out at the same time, not on voices created.
		/// </summary>
		private readonly int _maxVoicesCount;
		private readonly Dictionary<PcmFormat, Queue<SourceVoice>> _audioVoicesMap;

		private int _curSourcesCount;
		protected readonly List<SourceVoice> AllAudioVoices;
		/// <summary>
		/// Voices that were playing when Pause ran; Resume restarts only these, then empties the
		/// list.
		/// </summary>
		protected readonly List<SourceVoice> VoiceForResume;
		protected readonly object LockObject;

		public MasteringVoice MasteringVoice { get; protected set; }

		protected AudioDevice(int maxVoicesCount)
		{
			LockObject = new object();
			_maxVoicesCount = maxVoicesCount;
			_audioVoicesMap = new Dictionary<PcmFormat, Queue<SourceVoice>>(PcmFormatComparer);
			AllAudioVoices = new List<SourceVoice>();
			VoiceForResume = new List<SourceVoice>();
		}

		/// <summary>
		/// Only playing voices are recorded, so Resume won't start voices that were stopped or
		/// paused by their owner. A second Pause adds nothing, since those voices are now Paused.
		/// </summary>
		public void Pause()
		{
			lock (LockObject)
			{
				for (int i = 0; i < AllAudioVoices.Count; i++)
				{
					SourceVoice voice = AllAudioVoices[i];
					if (voice.State == SourceVoiceState.Played)
					{
						VoiceForResume.Add(voice);
					}

					voice.Pause();
				}
			}
		}

		public void Resume()
		{
			lock (LockObject)
			{
				for (int i = 0; i < VoiceForResume.Count; i++)
				{
					VoiceForResume[i].Resume();
				}

				VoiceForResume.Clear();
			}
		}

		/// <summary>
		/// Returns null when the cap is reached or the subclass can't create a voice. A new voice
		/// is subscribed to Disposed and tracked; a pooled one is reused as is. Both paths raise
		/// the handed-out count.
		/// </summary>
		public SourceVoice AllocateSourceVoice(PcmFormat format)
		{
			lock (LockObject)
			{
				if (_curSourcesCount < _maxVoicesCount)
				{
					Queue<SourceVoice> queue;
					// The queue is made on the first request for a format, and FreeAudioVoice
					// relies on finding it there.
					if (!_audioVoicesMap.TryGetValue(format, out queue))
					{
						queue = new Queue<SourceVoice>();
						_audioVoicesMap.Add(format, queue);
					}

					SourceVoice voice;
					if (queue.Count == 0)
					{
						voice = CreateSourceVoice(format);
						if (voice != null)
						{
							voice.Disposed += OnVoiceDisposed;
							AllAudioVoices.Add(voice);
						}
						else
						{
							return null;
						}
					}
					else
					{
						voice = queue.Dequeue();
					}

					_curSourcesCount++;
					return voice;
				}
			}
			return null;
		}

		protected abstract SourceVoice CreateSourceVoice(PcmFormat format);

		/// <summary>
		/// Returns the voice to its format's queue and lowers the handed-out count. The voice isn't
		/// stopped here.
		/// </summary>
		public void FreeAudioVoice(SourceVoice voice)
		{
			lock (LockObject)
			{
				// A voice disposed while handed out was already dropped and uncounted.
				if (!AllAudioVoices.Contains(voice))
				{
					return;
				}

				Queue<SourceVoice> queue;
				if (_audioVoicesMap.TryGetValue(voice.Format, out queue))
				{
					queue.Enqueue(voice);
					_curSourcesCount--;
				}
			}
		}

		public abstract AudioBuffer CreateAudioBuffer(byte[] buffer);

		/// <summary>
		/// Each voice is unsubscribed before disposal so OnVoiceDisposed doesn't remove it from
		/// AllAudioVoices while this loop indexes that list.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				for (int i = 0; i < AllAudioVoices.Count; i++)
				{
					AllAudioVoices[i].Disposed -= OnVoiceDisposed;
					AllAudioVoices[i].Dispose();
				}

				if (MasteringVoice != null)
				{
					MasteringVoice.Dispose();
				}
			}
		}

		/// <summary>
		/// If the disposed voice was idle in its queue, the queue is rebuilt without it and the
		/// count stays. If it was handed out, the count drops instead. Voices no longer tracked are
		/// ignored.
		/// </summary>
		private void OnVoiceDisposed(AudioVoice voice)
		{
			voice.Disposed -= OnVoiceDisposed;
			lock (LockObject)
			{
				SourceVoice source = (SourceVoice)voice;
				if (!AllAudioVoices.Remove(source))
				{
					return;
				}

				Queue<SourceVoice> queue;
				if (_audioVoicesMap.TryGetValue(source.Format, out queue) && queue.Contains(source))
				{
					// A single pass through the queue re-enqueues every other voice, so their
					// order is kept.
					int count = queue.Count;
					for (int i = 0; i < count; i++)
					{
						SourceVoice pooled = queue.Dequeue();
						if (pooled != source)
						{
							queue.Enqueue(pooled);
						}
					}
				}
				else
				{
					_curSourcesCount--;
				}
			}
		}
	}
}
